using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The engine stand-in is one process-wide frame loop, so tests that run it share one
    /// collection and start from a reset engine with a fresh data folder.
    /// </summary>
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
            EngineLoop.Reset();
            // A request still in flight when the last test ended is never answered: a new process starts with none.
            typeof(APIRequester).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // Nor holds the player's record of a Mora event.
            typeof(EventMoraManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // Nor has it found its assets folder, nor read a ban list from one.
            typeof(Config).GetField("_PersistentAssetsDirectory", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            ((System.Collections.Generic.List<string>)typeof(Config).GetField("banRule", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
            FilterHelper.Instance.InitDictionary(new string[0]);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
