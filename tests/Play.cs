/*
 * Test helper: starts the game as the host does, through the start's driver, in a persistent data
 * folder of the test's own, after resetting what the game keeps in static fields (as a fresh
 * process would have it), and reads and touches the screen the way a player does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimelin;
using Brimelin.Controller.Maker;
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
        internal const string Home = "HomeSceneMaker/homeCanvas/";
        internal const string Board = "BaitoSceneMaker/baitoCanvas/dropMakerUI/";
        private static readonly Assembly Game = typeof(Config).Assembly;

        /// <summary>The boards and draws of a test repeat from run to run.</summary>
        internal static int Seed = 7;

        /// <summary>The game's static fields (but Config's settings) as they are before any game code has run.</summary>
        private static readonly Lazy<Dictionary<FieldInfo, object>> Initial = new Lazy<Dictionary<FieldInfo, object>>(() =>
            Game.GetTypes().Where(t => t != typeof(Config) && !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null)));

        /// <summary>A fresh save folder with the given prefs, and the game's statics as a new process has them.</summary>
        internal static void Fresh(Action seed = null)
        {
            string previous = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (previous != null && previous.Contains("game-tests") && Directory.Exists(previous)) Directory.Delete(previous, true);
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
            ResetStatics();
            if (seed != null)
            {
                seed();
                DataManager.OnHardSave();
            }
        }

        /// <summary>The game started again on the same save, as after quitting.</summary>
        internal static GameDriver Restart()
        {
            ResetStatics();
            return new GameDriver(Game);
        }

        private static void ResetStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> initial in Initial.Value)
            {
                // A collection the game starts with is started again empty; anything else as it was.
                bool collection = initial.Value is System.Collections.ICollection;
                initial.Key.SetValue(null, collection ? Activator.CreateInstance(initial.Key.FieldType) : initial.Value);
            }
            typeof(PlayerPrefs).GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        /// <summary>Every tutorial already seen.</summary>
        internal static void TutorialsDone()
        {
            DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED, true);
            DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED, true);
            DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION, true);
            DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED, true);
        }

        /// <summary>Boots the game (Boot, then Title) as the start does.</summary>
        internal static GameDriver Boot(Action seed = null)
        {
            Fresh(seed);
            var game = new GameDriver(Game);
            UnityEngine.Random.InitState(Seed);
            return game;
        }

        /// <summary>From boot to the title screen with tap-to-start on.</summary>
        internal static GameDriver Title(Action seed = null)
        {
            GameDriver game = Boot(seed);
            game.Wait(12f);
            return game;
        }

        /// <summary>From boot to Home, past the title.</summary>
        internal static GameDriver ToHome(Action seed = null)
        {
            GameDriver game = Title(seed);
            game.Tap();
            game.Wait(6f);
            return game;
        }

        /// <summary>Home, then the first city's store list, then play: the baito under way.</summary>
        internal static GameDriver ToBaito(Action seed = null)
        {
            GameDriver game = ToHome(() =>
            {
                TutorialsDone();
                seed?.Invoke();
            });
            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            game.Wait(6f);
            return game;
        }

        internal static BaitoSceneMaker.GameStatusEnum Status => BaitoSceneMaker.I.CurrentGameStatus;

        internal static BaitoDropMakerUI Drops => BaitoSceneMaker.I.baitoCanvas.dropMakerUI;

        /// <summary>A resting drop that a tap would chain (same-character neighbour) or that has none; null if none rests.</summary>
        internal static BaitoDropUI FindDrop(bool chained)
        {
            return Drops.DropVLine.SelectMany(line => line)
                .FirstOrDefault(d => !d.IsFalling && !d.IsDeleted && d.CharaKey != Config.SPECIAL_CROSS_CHARA_KEY && d.IsTapEnabled == chained);
        }

        /// <summary>Taps the next resting drop that chains, waiting a few frames for one if the board is falling.</summary>
        internal static void TapChain(this GameDriver game)
        {
            for (int i = 0; i < 30 && FindDrop(true) == null; i++) game.Frame();
            game.TapDrop(FindDrop(true));
        }

        internal static void TapDrop(this GameDriver game, BaitoDropUI drop)
        {
            Assert.True(game.Tap(Board + drop.name));
        }

        /// <summary>Chains until the target is paid off; false if the board never got there.</summary>
        internal static bool PayOff(this GameDriver game)
        {
            for (int i = 0; i < 60 && BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice > 0; i++)
            {
                game.TapChain();
                game.Wait(0.2f);
            }
            for (int i = 0; i < 20 && Status != BaitoSceneMaker.GameStatusEnum.RESULT_SUCCESS; i++) game.Wait(0.5f);
            game.Wait(0.5f);
            return Status == BaitoSceneMaker.GameStatusEnum.RESULT_SUCCESS;
        }

        internal static string Text(this GameDriver game, string path)
        {
            return game.Find(path).GetComponent<Text>().text;
        }

        /// <summary>The path of an object from its scene root, as the start's commands take it.</summary>
        internal static string PathOf(Component c)
        {
            var names = new List<string>();
            for (Transform t = c.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        /// <summary>The newest dialog on screen.</summary>
        internal static DialogUI Dialog()
        {
            return (DialogUI)UnityEngine.Object.FindObjectOfType(typeof(DialogUI));
        }

        internal static string DialogTitle(this GameDriver game)
        {
            return game.Text(PathOf(Dialog()) + "/titleText");
        }

        /// <summary>Presses the yes (or no) button of the dialog on screen.</summary>
        internal static void Answer(this GameDriver game, bool yes = true)
        {
            Assert.True(game.Click(PathOf(Dialog()) + (yes ? "/yesButton" : "/noButton")));
            game.Wait(3f);
        }

        /// <summary>What the game printed on standard output while the action ran.</summary>
        internal static string Printed(Action action)
        {
            TextWriter before = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(before);
            }
            return output.ToString();
        }

        internal static int Int(DataManager.SaveKeyEnum key) => DataManager.OnGet<int>(key);

        internal static long Gold => DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD);
    }
}
