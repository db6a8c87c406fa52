// A fresh start of the program for one test: the game's statics as at load, a new stand-in, a
// temporary save folder, the host's scene builders, and the transcript in Lines.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Session
    {
        static readonly List<(FieldInfo field, object value)> statics = Capture();

        public readonly List<string> Lines = new List<string>();
        public readonly string SaveDir;

        public Session(int scene = 0, string saveDir = null, int seed = 1)
        {
            SaveDir = saveDir ?? Directory.CreateTempSubdirectory("game").FullName;
            foreach (var (field, value) in statics)
                field.SetValue(null, value);
            Engine.Reset();
            UnityEngine.Random.InitState(seed);
            Application.persistentDataPath = SaveDir;
            Engine.Say = Lines.Add;
            Scenes.Register();
            Engine.Load(scene);
            Engine.Frame();
        }

        /// <summary>The program started again on the same save folder.</summary>
        public Session Restart(int scene = 0, int seed = 1) => new Session(scene, SaveDir, seed);

        public void Run(params string[] commands)
        {
            foreach (var c in commands)
                Commands.Run(c);
        }

        public bool Said(string line) => Lines.Any(l => l.Contains(line));

        static List<(FieldInfo, object)> Capture()
        {
            var list = new List<(FieldInfo, object)>();
            foreach (var type in typeof(MSaver).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        list.Add((f, f.GetValue(null)));
            }
            return list;
        }
    }
}
