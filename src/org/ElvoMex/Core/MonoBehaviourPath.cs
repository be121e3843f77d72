/*
 * Unity behaviour base that advances CPath sequences each frame. It updates the main Path plus the
 * extra paths from CreateNewPath, and drops those extras once they stop playing. Model reads
 * Settings.Model on each access.
 */
using System.Collections.Generic;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public class MonoBehaviourPath : MonoBehaviour
    {
        private readonly List<CPath> _paths = new List<CPath>();

        protected CPath Path { get; set; } = new CPath();

        protected DynamicModel Model => Settings.Model;

        protected CPath CreateNewPath(bool loop = false)
        {
            var path = new CPath { Loop = loop };
            _paths.Add(path);
            return path;
        }

        protected void UpdatePaths(float deltaTime)
        {
            Path?.DoUpdate(deltaTime);
            // Iterating a copy lets path actions add paths without breaking the loop.
            foreach (var path in _paths.ToArray())
            {
                path.DoUpdate(deltaTime);
            }
            _paths.RemoveAll(path => !path.IsPlaying);
        }

        protected virtual void Update()
        {
            UpdatePaths(Time.deltaTime);
        }
    }
}
