using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a fresh engine, fresh singletons and its own persistentDataPath, with the
    /// host's scene builders registered; the loop steps FrameTime per frame unless a test asks for real time.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        static Dictionary<FieldInfo, object> s_Statics;
        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            // The outside servers' stand-ins, started once in process (stubs/Servers/setup run as root), emptied for each
            // test; ports already taken are served by another process (./start.sh, another test run), not by this Store.
            try { System.Threading.Tasks.Task.Run(() => Servers.Program.StartAsync()).GetAwaiter().GetResult(); }
            catch (IOException e) when (e.InnerException != null && e.InnerException.GetType().Name == "AddressInUseException") { }
            Servers.Store.Clear();
            Engine.RealTime = false;
            Engine.FrameTime = 1f / 30f;
            Engine.Reset();
            RestoreScriptStatics();
            Host.Scenes.RegisterAll();
        }

        /// <summary>The scripts' static fields (their singletons) as they were before any test ran.</summary>
        static void RestoreScriptStatics()
        {
            Assembly game = typeof(Preferences).Assembly;
            if (s_Statics == null)
            {
                s_Statics = new Dictionary<FieldInfo, object>();
                foreach (Type t in game.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly) s_Statics[f] = f.GetValue(null);
                }
            }
            foreach (KeyValuePair<FieldInfo, object> kv in s_Statics) kv.Key.SetValue(null, kv.Value);
        }

        protected static void Run(float seconds) { Engine.RunFor(seconds); }

        protected static void Do(string command) { Host.Commands.Execute(command); }

        protected static T Find<T>(string objectName) where T : Component
        {
            GameObject go = Host.Commands.Find(objectName);
            Assert.True(go != null, "no object " + objectName);
            return go.GetComponent<T>();
        }

        protected static bool Logged(string part) { return Engine.Log.Any(l => l.Contains(part)); }

        protected static void NoScriptErrors()
        {
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions.Select(e => e.ToString())));
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(DataPath, true); } catch (Exception) { }
        }
    }
}
