// The start: does the host's part for src/ on the stand-in engine in stubs/.
using System;
using UnityEngine;

namespace Galnefen.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                if (words[0] == "wait")
                {
                    int frames = (int)(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) * 60f);
                    for (int i = 0; i < frames; i++) Engine.Frame(1f / 60f);
                }
            }
            return 0;
        }
    }
}
