// Test helpers: a run of the game on a fresh data folder, driven by the host's own commands.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Play : IDisposable
    {
        public GameHost Game { get; }
        public string Data { get; }

        /// <summary>Starts the game on a new data folder (or the given one), and runs it until the landing screen is up.</summary>
        public Play(string data = null, bool boot = true)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
            Game = new GameHost(Data);
            if (boot) Run("wait 4");
        }

        /// <summary>Runs host commands, one a line; fails on a command the game refuses.</summary>
        public string Run(string commands)
        {
            var output = string.Concat(commands.Split('\n').Select(c => Game.Run(c)));
            Assert.DoesNotContain("not found", output);
            Assert.DoesNotContain("not interactable", output);
            return output;
        }

        public string Screen => Game.Screen();

        /// <summary>From the landing screen to the map by its Start button, past the help it shows on launch.</summary>
        public Play ToMap()
        {
            Run("click startButton\nwait 3\nclick DialogHelp(Clone)/exitButton\nwait 1");
            return this;
        }

        public static T Find<T>(string name) where T : Component =>
            GameHost.FindAll(name).Select(g => g.GetComponent<T>()).First(c => c != null);

        public string ProfileFolder => Directory.GetDirectories(Data).Single();

        public void Dispose() => Game.Quit();
    }
}
