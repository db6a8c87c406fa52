// The start: it plays Unity's part. It sets the save folder, registers one builder per scene build
// index, loads the scene asked for, then runs frames on typed commands, one a line, until quit or
// the end of input. What the game says goes to standard output, one line each.
using System;
using System.IO;
using Stubs;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int scene = 0;
            string save = "save";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save")
                    save = args[++i];
                else if (args[i] == "--seed")
                    UnityEngine.Random.InitState(int.Parse(args[++i]));
                else
                    scene = int.Parse(args[i]);
            }
            Directory.CreateDirectory(save);
            Application.persistentDataPath = Path.GetFullPath(save);
            Engine.Say = Console.WriteLine;
            Scenes.Register();
            Engine.Load(scene);
            Engine.Frame();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line))
                    break;
            }
            return 0;
        }
    }
}
