using System.Collections.Generic;
using System.Linq;
using Galnefen.Example;
using UnityEngine;

namespace Galnefen.Tests
{
    /// <summary>Runs typed commands through the example's host, as a player would type them.</summary>
    static class Session
    {
        public static void Run(params string[] lines)
        {
            foreach (string line in lines) Host.Execute(line);
        }

        /// <summary>Opens the settings menu from the main menu and waits for it to finish opening.</summary>
        public static SettingsMenuController OpenSettings()
        {
            Run("down", "down", "confirm", "wait 0.5");
            return Find<SettingsMenuController>();
        }

        public static BaseSettings State => (BaseSettings)GameSettings.I.state;

        /// <summary>The messages logged with the given type from now on.</summary>
        public static List<string> Logs(LogType kind)
        {
            var logs = new List<string>();
            Application.logMessageReceived += (text, stack, type) => { if (type == kind) logs.Add(text); };
            return logs;
        }

        public static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault();

        public static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);
    }
}
