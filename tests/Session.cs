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

        public static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault();

        public static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);
    }
}
