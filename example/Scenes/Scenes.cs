using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example.Scenes
{
    // Registers every static class of this namespace named <Scene>Scene that has a public static Build().
    public static class Scenes
    {
        public static void RegisterAll()
        {
            foreach (var type in typeof(Scenes).Assembly.GetTypes().Where(t => t.Namespace == typeof(Scenes).Namespace && t.Name.EndsWith("Scene")))
            {
                var build = type.GetMethod("Build", BindingFlags.Public | BindingFlags.Static);
                if (build != null)
                {
                    Host.RegisterScene(type.Name.Substring(0, type.Name.Length - "Scene".Length), (Action)Delegate.CreateDelegate(typeof(Action), build));
                }
            }
        }
    }
}
