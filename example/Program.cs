// The start: does the host's part for src/ on the stand-in engine in stubs/. It builds the main
// menu scene and the menu prefabs, runs frames at about 60 a second and reads one command a line.
using System;

namespace Galnefen.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.realTime = true;
            Scenes.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!Host.Execute(line)) break;
            }
            return 0;
        }
    }
}
