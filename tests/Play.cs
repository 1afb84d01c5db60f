/*
 * Test helper: starts the game as the host does, through the start's driver, in a persistent data
 * folder of the test's own, after resetting what the game keeps in static fields (as a fresh
 * process would have it). Also reads the screen the way a player does.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimelin;
using Brimelin.Manager.Data;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Play
    {
        private static readonly Assembly Game = typeof(Config).Assembly;

        /// <summary>A fresh save folder with the given prefs, and the game's statics as a new process has them.</summary>
        internal static void Fresh(Action seed = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
            foreach (Type type in Game.GetTypes().Where(t => t != typeof(Config) && !t.ContainsGenericParameters))
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType)
                        : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>) ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
            typeof(PlayerPrefs).GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            if (seed != null)
            {
                seed();
                DataManager.OnHardSave();
            }
        }

        /// <summary>Boots the game (Boot, then Title) as the start does.</summary>
        internal static GameDriver Boot(Action seed = null)
        {
            Fresh(seed);
            return new GameDriver(Game);
        }

        /// <summary>From boot to the title screen with tap-to-start on.</summary>
        internal static GameDriver Title(Action seed = null)
        {
            GameDriver game = Boot(seed);
            game.Wait(12f);
            return game;
        }

        /// <summary>From boot to Home, past the title.</summary>
        internal static GameDriver Home(Action seed = null)
        {
            GameDriver game = Title(seed);
            game.Tap();
            game.Wait(6f);
            return game;
        }

        internal static string Text(this GameDriver game, string path)
        {
            return game.Find(path).GetComponent<Text>().text;
        }
    }
}
