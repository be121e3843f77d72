/*
 * Unity entry point for the test bots. On start it loads TestBotSettings.json, opens the shared
 * log file and creates the configured number of devices, each with a fresh random token. Every
 * frame it updates all devices with the frame delta, and on destroy it disposes them and the
 * logger. Subclasses supply the device and player factories.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Tools;
using SolreTec.RocketGameWL;
using UnityEngine;

namespace SolreTec.TestBots
{
    public abstract class TestBotMain : MonoBehaviourTool
    {
        private readonly List<TestBotDevice> _devices = new List<TestBotDevice>();
        private FastLogger _logger;

        public TestBotMain()
        {
            AddStart(StartThis);
            AddUpdate(UpdateThis);
            AddDestroy(DestroyThis);
        }

        protected abstract TestBotPlayer CreatePlayer(int place, DynamicModel model, ITestBotGameClient gameClient, FastLogger logger);

        protected abstract TestBotDevice CreateDevice(ByteString token, int index, int accountId, FastLogger logger, Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory);

        private void StartThis()
        {
            Startup.LoadSettings("TestBotSettings.json");
            _logger = new FastLogger(TestCfg.Settings.LogFile);
            for (var index = 1; index <= TestCfg.Settings.Devices; index++)
            {
                var token = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
                // When Settings.Web is set, the web rocket device is used instead of CreateDevice.
                // The device index doubles as its account id.
                _devices.Add(TestCfg.Settings.Web
                    ? new TestBotDeviceRocketWeb(token, index, index, _logger, CreatePlayer)
                    : CreateDevice(token, index, index, _logger, CreatePlayer));
            }
        }

        private void UpdateThis()
        {
            _devices.ForEach(device => device.UpdateThis(Time.deltaTime));
        }

        private void DestroyThis()
        {
            _devices.ForEach(device => device.Dispose());
            _devices.Clear();
            _logger?.Dispose();
        }
    }
}
