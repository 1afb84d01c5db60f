/*
 * One test a job, each started the way a player starts it: boot, then the
 * start's commands through the driver, with the game joined as it joins itself (scenes, managers).
 */
using System;
using System.IO;
using System.Linq;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Sound;
using Brimelin.Manager.UI;
using UnityEngine;
using Xunit;
using static Tests.Play;
using GameStatus = Brimelin.Controller.Maker.BaitoSceneMaker.GameStatusEnum;

namespace Tests
{
    /// <summary>
    /// Each test builds a new game through Title, ToHome or ToBaito from Tests.Play and drives it
    /// only with calls, clicks, drags and timed waits. It then checks saved values through
    /// DataManager, the static GameManager and SoundManager state, and the text of objects found by
    /// hierarchy path. Save data a test needs is written in the lambda handed to ToHome or ToBaito,
    /// so the game starts from those values.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job01_LaunchShowsTitleWithTapToStart()
        {
            var game = Title();

            // Show returns the scene as text, and a running animation appears in it as a bracketed
            // "playing" entry; this is how the tap prompt is confirmed to be animating.
            string screen = game.Show();
            Assert.Contains("TitleSceneMaker", screen);
            Assert.Contains("[playing TapStartLoop]", screen);
            // Errors is expected to stay empty, so an error raised anywhere during the steps fails
            // the test.
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Job02_TapOnTitleOpensHomeWithMapHeaderAndTutorial()
        {
            var game = ToHome();

            // A fresh save shows full stamina, 160 of 160; Home is the shared path prefix of the
            // home scene's objects.
            Assert.Equal("160/160", game.Text(Home + "statusHeaderUI/StanimaText"));
            Assert.Equal("沖縄県", game.Text(Home + "selectCityScrollViewUI/content/0/0"));
            Assert.NotNull(game.Find(Home + "selectCityScrollViewUI/TutorialUI(Clone)"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Job03_MapTutorialLeadsIntoTheFirstBaito()
        {
            var game = ToHome();

            // Two screen taps step through the map tutorial before the city button is clicked.
            game.Call("TutorialUI", "OnClickScreen");
            game.Call("TutorialUI", "OnClickScreen");
            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            // Six seconds covers the move from home into the baito scene before its state is read.
            game.Wait(6f);

            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED));
            // Starting the first store costs stamina: 160 minus the 5 that Job04 shows in the
            // store row's column 4 leaves 155.
            Assert.Equal(155, Int(DataManager.SaveKeyEnum.STAMINA));
            Assert.Equal(GameManager.GameEventEnum.BAITO, GameManager.CurrentGameEvent);
            Assert.NotNull(game.Find("BaitoSceneMaker/baitoCanvas/layer4/TutorialUI(Clone)"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Job04_CityButtonListsTheStoresAndADragPicksAnotherOpenedOne()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                // Marking town01_1 as cleared opens a second store in the first city, which is why
                // the count below reads 2 of 3.
                DataManager.OnSave("town01_1", true);
            });
            const string list = Home + "selectCityScrollViewUI/selectStoreUI/";

            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);

            // Child indexes under a store row select its columns: 0 is the name, 2 the reward and
            // 4 the stamina cost.
            Assert.Equal("那覇おにぎり店", game.Text(list + "selectStoreScrollViewUI/content/0/0"));
            Assert.Equal("3万", game.Text(list + "selectStoreScrollViewUI/content/0/2"));
            Assert.Equal("5", game.Text(list + "selectStoreScrollViewUI/content/0/4"));
            Assert.Equal("2/3店舗", game.Text(list + "storeCountText"));
            Assert.True(game.Find(list + "playButton").activeInHierarchy);

            // A 360-unit horizontal drag moves the selection back one store, so the count drops
            // from 2/3 to 1/3 and starting plays the store whose clearedKey is town01_1.
            game.Drag(list + "selectStoreScrollViewUI", 360f, 0f);
            game.Wait(1f);
            Assert.Equal("1/3店舗", game.Text(list + "storeCountText"));

            game.Call("SelectStoreUI", "OnClickBaitoStart");
            game.Wait(6f);
            Assert.Equal("town01_1", DataManager.LatestBaitoData.CurrentStore.clearedKey);
            Assert.Equal(GameManager.GameEventEnum.BAITO, GameManager.CurrentGameEvent);
        }

        [Fact]
        public void Job05_BaitoTutorialCountdownThenAChainLowersTheTarget()
        {
            var game = ToHome(() =>
            {
                DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED, true);
            });
            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            game.Wait(6f);
            // Three taps run through the baito tutorial; its end starts the ready countdown.
            for (int i = 0; i < 3; i++) game.Call("TutorialUI", "OnClickScreen");

            const string count = "BaitoSceneMaker/baitoCanvas/layer4/BaitoReadyUI(Clone)/CountText";
            // The first reading is taken at once and three more follow at 0.5 s steps, so the four
            // texts show the countdown advancing one step every half second.
            var counted = new[] { game.Text(count) }.ToList();
            for (int i = 0; i < 3; i++)
            {
                game.Wait(0.5f);
                counted.Add(game.Text(count));
            }
            Assert.Equal(new[] { "3", "2", "1", "開始" }, counted);
            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED));
            // One more second after the last countdown text, the game status reaches GAMING.
            game.Wait(1f);
            Assert.Equal(GameStatus.GAMING, Status);

            var price = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI;
            // decreatedTragetPrice is the remaining target, read before the tap so the drop can be
            // measured.
            long before = price.decreatedTragetPrice;
            // A drop in a chain is chosen so one tap deletes several drops; the chain's character
            // power is read from CharaDic by the drop's key.
            BaitoDropUI drop = FindDrop(chained: true);
            int power = DataManager.CharaDic[drop.CharaKey.ToString()].CurrentPower;
            game.TapDrop(drop);
            game.Wait(3f);

            // The target falls by the deleted count times the power; for example 4 drops at power
            // 100 lower it by 400.
            Assert.Equal(before - Drops.LatestDeleteCharaDropCount * power, price.decreatedTragetPrice);
            // The label prefixes a yen sign and groups digits with "#,0", so 12345 shows as
            // ￥12,345.
            Assert.Equal("￥" + price.decreatedTragetPrice.ToString("#,0"), game.Text("BaitoSceneMaker/baitoCanvas/baitoTargetPriceUI/targetPriceText"));
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Job06_PauseResumesWithACountdownAndGivingUpGoesHome()
        {
            var game = ToBaito();
            // The running character's RunLoop state is kept so its play time can be compared after
            // the pause and resume.
            AnimationState run = ((CharaUI)UnityEngine.Object.FindObjectOfType(typeof(CharaUI))).GetComponent<Animation>()["RunLoop"];
            float ran = run.time;

            game.Call("BaitoCanvas", "OnClickPauseButton");
            Assert.Equal(GameStatus.GAME_PAUSE, Status);
            Transform layer = game.Find("BaitoSceneMaker/baitoCanvas/layer1RT").transform;
            Assert.NotNull(game.Find("BaitoSceneMaker/baitoCanvas/layer1RT/BaitoPauseUI(Clone)"));
            // The pause layer must be the last child of its parent, since in Unity UI later
            // siblings draw on top of earlier ones.
            Assert.Same(layer, layer.parent.GetChild(layer.parent.childCount - 1));

            game.Call("BaitoPauseUI", "OnClickRestart");
            // At 1.6 s into the resume countdown, the ready text shows the resume word; one more
            // second returns the game to GAMING.
            game.Wait(1.6f);
            Assert.Equal("再開", game.Text("BaitoSceneMaker/baitoCanvas/layer4/BaitoReadyUI(Clone)/CountText"));
            game.Wait(1f);
            Assert.Equal(GameStatus.GAMING, Status);
            // With 2.6 s waited in total, more than 2.5 s of added run time means the run loop
            // kept playing through the resume countdown.
            Assert.True(run.time > ran + 2.5f);

            game.Call("BaitoCanvas", "OnClickPauseButton");
            game.Call("BaitoPauseUI", "OnClickGiveUp");
            Assert.Equal("本当に諦めますか？", game.DialogTitle());
            // Answer(yes: true) confirms the give-up dialog; four seconds then covers the return
            // to the home scene.
            game.Answer(yes: true);
            game.Wait(4f);
            Assert.Equal(GameManager.GameEventEnum.HOME, GameManager.CurrentGameEvent);
            Assert.NotNull(game.Find("HomeSceneMaker"));
        }

        [Fact]
        public void Job07_CaughtShowsFailureRevivesForTeaAndGivingUpPaysAndOpensPowerUp()
        {
            // Three teas are saved so the revival offered on failure can be paid.
            var game = ToBaito(() => DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, 3));
            game.TapDrop(FindDrop(chained: true));
            // Up to 30 one-second waits let the character be caught; the loop ends as soon as the
            // status reaches RESULT_FAILURE.
            for (int i = 0; i < 30 && Status != GameStatus.RESULT_FAILURE; i++) game.Wait(1f);

            Assert.Equal(GameStatus.RESULT_FAILURE, Status);
            const string failure = "BaitoSceneMaker/baitoCanvas/layer4/BaitoFailureUI(Clone)/";
            // The remaining target is read at this first failure, before revival changes anything.
            long left = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice;
            Assert.Equal("￥" + left.ToString("#,0"), game.Text(failure + "targetPriceLeftValueText"));
            Assert.Equal("お茶保有数:3", game.Text(failure + "otyaCountText"));

            game.Call("BaitoFailureUI", "OnClickRevivalButton");
            // Reviving spends all three teas, leaving 0.
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            game.Wait(1.6f);
            Assert.Equal("復活", game.Text("BaitoSceneMaker/baitoCanvas/layer4/BaitoReadyUI(Clone)/CountText"));

            // Up to 40 more seconds are allowed for the second failure before giving up.
            for (int i = 0; i < 40 && Status != GameStatus.RESULT_FAILURE; i++) game.Wait(1f);
            game.Call("BaitoFailureUI", "OnClickGiveUpButton");
            game.Wait(6f);
            // Giving up pays 30000 minus the remainder read at the first failure; for example,
            // 12,000 left would pay 18,000 gold.
            Assert.Equal(30000 - left, Gold);
            Assert.NotNull(UIManager.I.talkUI);
            // Three taps go through the talk shown after giving up, which then leads into the
            // power-up screen.
            for (int i = 0; i < 3; i++) game.Call("TalkUI", "OnClickScreen");
            game.Wait(6f);
            Assert.Equal(GameManager.GameEventEnum.POWER_UP, GameManager.CurrentGameEvent);
        }

        [Fact]
        public void Job08_PayingOffShowsTheResultSavesTheClearAndHomePaysTheReward()
        {
            var game = ToBaito();
            // Printed captures console output written during the action; PayOff reports whether
            // the target was fully paid.
            string printed = Printed(() => Assert.True(game.PayOff()));

            const string result = "BaitoSceneMaker/baitoCanvas/layer4/BaitoResultSuccessUI(Clone)/";
            int total = DataManager.LatestBaitoData.TotalPrice;
            Assert.Equal("￥" + total.ToString("#,0"), game.Text(result + "totalPriceText"));
            // A first clear adds a fixed ￥3,000 line to the result.
            Assert.Equal("￥3,000", game.Text(result + "firstClearPriceText"));
            // The clear is saved under the store's own key, and the opened-store count becomes 1.
            Assert.True(DataManager.OnGet<bool>("town01_1", false));
            Assert.Equal(1, Int(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT));
            Assert.Contains("[Firebase] LogEvent city_index_1", printed);

            game.Call("BaitoResultSuccessUI", "OnClickOKButton");
            game.Wait(6f);
            Assert.Equal("ばいと報酬が付与されます", game.DialogTitle());
            game.Answer(yes: true);
            // After the reward dialog is confirmed, gold equals the result total and the header
            // shows it with digit grouping.
            Assert.Equal(total, Gold);
            Assert.Equal(total.ToString("#,0"), game.Text(Home + "statusHeaderUI/GoldText"));
        }

        [Fact]
        public void Job09_ShareCapturesCropsSavesAndPostsTheScreen()
        {
            var game = ToBaito();
            Assert.True(game.PayOff());

            string printed = Printed(() =>
            {
                game.Click("BaitoSceneMaker/baitoCanvas/layer4/BaitoResultSuccessUI(Clone)/socialButtonUI");
                game.Wait(1f);
            });

            // The capture is expected at images/1.png under persistentDataPath.
            string shot = Path.Combine(Application.persistentDataPath, "images", "1.png");
            Assert.True(File.Exists(shot));
            var image = new Texture2D(1, 1);
            image.LoadImage(File.ReadAllBytes(shot));
            // Decoding the saved PNG and comparing widths confirms the crop keeps the full screen
            // width.
            Assert.Equal(Screen.width, image.width);
            Assert.Contains("[SocialConnector] Share", printed);
            // The share output names that same path and reports the file as present.
            Assert.Contains("image=" + shot + " (exists)", printed);
        }

        [Fact]
        public void Job10_TeamSelectPicksFiveAndSavesTheTeam()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST, new[] { 1, 2, 3, 4, 5, 6 });
            });
            game.Call("FooterUI", "OnClickTeamSelect");
            game.Wait(5f);
            const string canvas = "TeamSelectSceneMaker/teamSelectCanvas/";

            // Organization mode must be on before node clicks choose team members.
            game.Call("TeamSelectCanvas", "OnClickOrganization");
            // Each suffix names one holding node, and Click returns whether the object was found
            // and clicked; in this order the picks are keys 6, 5, 1, 2 and 3, so the unsuffixed
            // node holds key 1 and "(Clone)#5" holds key 6.
            foreach (string node in new[] { "(Clone)#5", "(Clone)#4", "", "(Clone)", "(Clone)#2" })
            {
                Assert.True(game.Click(canvas + "holdingCharaBaseNode" + node));
            }

            // The team is saved in pick order, not in key order.
            Assert.Equal(new[] { 6, 5, 1, 2, 3 }, DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST));
            // The total cost label is the sum of the five CurrentPower values, written after the
            // label text and two spaces.
            int total = new[] { 6, 5, 1, 2, 3 }.Sum(k => DataManager.CharaDic[k.ToString()].CurrentPower);
            Assert.Equal("総単価  " + total.ToString("#,0"), game.Text(canvas + "TotalCostText"));
            Assert.Equal("編成", game.Text(canvas + "OrganizationText"));
        }

        [Fact]
        public void Job11_PowerUpBuysALevelForGoldWithItsGoldFlyingToTheCharacter()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, 50000L);
            });
            game.Call("FooterUI", "OnClickLevelUp");
            game.Wait(5f);
            const string node = "PowerUpSceneMaker/powerUpCanvas/holdingCharaBaseNode/";
            // Column 6 of a character node shows the level-up price, 10,000 here.
            Assert.Equal("10,000", game.Text(node + "6"));

            // Clicking column 5 buys the level and starts a particle effect that flies the gold to
            // the character.
            Assert.True(game.Click(node + "5"));
            Assert.NotNull(game.Find("LerpParticleSystem(Clone)"));
            game.Wait(3f);

            // Three seconds later the effect object has been destroyed.
            Assert.Null(game.Find("LerpParticleSystem(Clone)"));
            Assert.Equal(2, DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1"));
            // 50,000 less the 10,000 price leaves 40,000; columns 3 and 4 then show the new level
            // and power.
            Assert.Equal(40000L, Gold);
            Assert.Equal("2", game.Text(node + "3"));
            Assert.Equal(DataManager.CharaDic["1"].CurrentPower.ToString("#,0"), game.Text(node + "4"));
            Assert.Equal("40,000", game.Text("PowerUpSceneMaker/powerUpCanvas/statusHeaderUI/GoldText"));
        }

        [Fact]
        public void Job12_AReachedMissionPaysTeaWithADialogAndLeavesTheList()
        {
            // Today is stored as an eight-digit year-month-day integer so the three saved clears
            // count for today's missions.
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.DAILY_MISSION_YMD, today);
                DataManager.OnSave(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT, 3);
            });
            // A reached mission makes the footer notification animation play.
            Assert.Contains("[playing NotificationLoop]", game.Show(Home + "footerUI/missionNotificaitonUI"));
            game.Call("FooterUI", "OnClickMission");
            game.Wait(5f);

            // The first row of the mission list is taken and PathOf turns its transform into a
            // path for the column lookups.
            GameObject node = game.Find("MissionSceneMaker/missionCanvas/scrollRect/content").transform.GetChild(0).gameObject;
            string task = PathOf(node.transform);
            // Column 1 shows progress as 3/3, and column 3 is the claim button.
            Assert.Equal("3/3", game.Text(task + "/1"));
            Assert.True(game.Click(task + "/3"));
            Assert.Equal("報酬が付与されます！", game.DialogTitle());
            game.Answer();

            // Claiming pays 5 teas from 0 and hides the row, and the header tea text follows.
            Assert.Equal(5, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            Assert.False(node.activeSelf);
            Assert.Equal("5", game.Text("MissionSceneMaker/missionCanvas/statusHeaderUI/OtyaText"));
        }

        [Fact]
        public void Job13_FirstGachaIsFreeAndAddsACharacterOrGold()
        {
            var game = ToHome(TutorialsDone);
            game.Call("FooterUI", "OnClickGacha");
            game.Wait(5f);
            const string button = "GachaSceneMaker/gachaCanvas/gachaButton";
            // A save with no gacha run yet labels the button as free.
            Assert.Equal("初回無料", game.Text(button + "/0"));
            Transform list = game.Find("GachaSceneMaker/gachaCanvas/gachaDetailCharasUI/charaBaseNodeObjList").transform;
            int Listed() => Enumerable.Range(0, list.childCount).Count(i => list.GetChild(i).gameObject.activeSelf);
            // Eight entries are active in the detail list before the first pull.
            Assert.Equal(5 + 3, Listed());

            game.Click(button);
            game.Wait(1f);

            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED));
            // The free pull spends no tea, so the count stays 0.
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            bool newChara = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST).Length == 6;
            // Exactly one outcome holds: either a sixth character joins the five held or gold is
            // paid, which XOR checks.
            Assert.True(newChara ^ Gold > 0);
            Assert.NotEqual("", game.Text("GachaSceneMaker/gachaCanvas/gachaResultCharaNameText"));
            game.Click(button);
            // After the free pull, the button shows the tea cost of 50.
            Assert.Equal("✖50", game.Text(button + "/0"));
            // A new character leaves 7 active entries in the list; a gold outcome leaves 8.
            Assert.Equal(newChara ? 7 : 8, Listed());
        }

        [Fact]
        public void Job14_TeaShopListsTheStoreProductsRefusesUnpaidAndTheVideoGivesThreeTea()
        {
            var game = ToHome(TutorialsDone);
            game.Call("StatusHeaderUI", "OnClickOtya");
            game.Wait(1f);
            const string shop = Home + "selectCityScrollViewUI/PurchaseUI(Clone)/";
            // Under a product node, child 2 holds the name and child 3 the price button.
            Assert.Equal("お茶10杯", game.Text(shop + "BaseNodeObj(Clone)/2/0"));
            Assert.Equal("￥120", game.Text(shop + "BaseNodeObj(Clone)/3/0"));

            string printed = Printed(() =>
            {
                game.Click(shop + "BaseNodeObj(Clone)/3");
                game.Wait(1f);
            });
            // An unpaid purchase is refused, a failure dialog opens and the button stays usable.
            Assert.Contains("refused: unpaid", printed);
            Assert.Equal("購入に失敗しました。", game.DialogTitle());
            game.Answer();
            Assert.True(game.Find(shop + "BaseNodeObj(Clone)/3").GetComponent<UnityEngine.UI.Button>().interactable);

            // The node without the "(Clone)" suffix is a separate entry, the video reward.
            game.Click(shop + "BaseNodeObj/3");
            game.Wait(1f);
            Assert.Equal("ご視聴ありがとうございます！", game.DialogTitle());
            game.Answer();
            Assert.Equal(3, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            // After the video pays 3 teas, its button is turned off.
            Assert.False(game.Find(shop + "BaseNodeObj/3").GetComponent<UnityEngine.UI.Button>().interactable);
        }

        [Fact]
        public void Job15_StatusHeaderStaminaButtonAndMenu()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, 100);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, 30);
            });

            game.Call("StatusHeaderUI", "OnClickStamina");
            // With 100 of 160 stamina, 60 points are missing at 3 minutes each, which is 180
            // minutes, shown as 3 hours 00 minutes.
            Assert.Contains("3時間00分", game.Text(PathOf(Dialog()) + "/descriptionText"));
            game.Answer();
            Assert.Equal(160, Int(DataManager.SaveKeyEnum.STAMINA));
            // Confirming the refill sets stamina to 160 and spends 25 of the 30 teas, leaving 5.
            Assert.Equal(5, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            Assert.Equal("160/160", game.Text(Home + "statusHeaderUI/StanimaText"));

            game.Call("StatusHeaderUI", "OnClickMenu");
            const string menu = Home + "selectCityScrollViewUI/MenuUI(Clone)/";
            Assert.Equal("お知らせ", game.Text(menu + "baseNodeObj(Clone)/0/0"));
            game.Click(menu + "baseNodeObj(Clone)");
            // Opening the first menu entry shows the message of the menu event with index 2.
            Assert.Equal(MenuMessage(2), game.Text(menu + "messageText"));
            game.Call("MenuUI", "OnClickClose");
            game.Wait(1f);
            // Once closed, the menu object is gone; TrimEnd removes the trailing slash so its own
            // path is searched.
            Assert.Null(game.Find(menu.TrimEnd('/')));
        }

        /// <summary>
        /// Loads the menu JSON resource on every call and returns the message of the first event
        /// with that index; First throws if none has it.
        /// </summary>
        private static string MenuMessage(int index)
        {
            var menu = Brimelin.Manager.Resource.ResourceManager.OnLoadResurce<Brimelin.Class.MenuClass>(
                Brimelin.Manager.Resource.ResourceManager.ResurceEnum.JSON, "menu");
            return menu.menuEventList.First(e => e.index == index).message;
        }

        [Fact]
        public void Job16_StaminaRecoversOverTimeAndForTheTimeAway()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, 140);
                // Quit time 30 minutes ago at 3 minutes per point restores 10 points, so 140
                // becomes 150 when the game starts.
                DataManager.OnSave(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS, DateTime.Now.AddMinutes(-30).Ticks);
            });
            Assert.Equal(150, Int(DataManager.SaveKeyEnum.STAMINA));

            // 181 seconds passes one 3-minute step, giving 151.
            game.Wait(181f);
            Assert.Equal(151, Int(DataManager.SaveKeyEnum.STAMINA));
            Assert.Equal("151/160", game.Text(Home + "statusHeaderUI/StanimaText"));

            long before = DateTime.Now.Ticks;
            // Pausing saves the current ticks as the quit time, so the saved value must fall
            // between the readings taken before and after.
            game.Pause(true);
            Assert.InRange(DataManager.OnGet<long>(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS), before, DateTime.Now.Ticks);
            // Moving the quit time back 9 minutes makes the next resume restore 3 points: 151 + 3
            // = 154.
            DataManager.OnSave(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS, DateTime.Now.AddMinutes(-9).Ticks);
            string printed = Printed(() =>
            {
                game.Pause(false);
                game.Wait(1f);
            });
            Assert.Equal(154, Int(DataManager.SaveKeyEnum.STAMINA));
            Assert.Equal("154/160", game.Text(Home + "statusHeaderUI/StanimaText"));
            // Resuming also shows an interstitial ad.
            Assert.Contains("[AdMob] interstitial shown", printed);
            // The ad's own pause and resume leave the next real resume its ad.
            game.Pause(true);
            // A second pause and resume shows the ad again.
            Assert.Contains("[AdMob] interstitial shown", Printed(() => game.Pause(false)));
        }

        [Fact]
        public void Job17_ScenesPlayTheirMusicAndEffectsFromTheSoundTable()
        {
            var game = Title();
            var sources = SoundManager.I.GetComponentsInChildren<AudioSource>();
            // The looping source is the music channel, and it starts on bgm_title.
            AudioSource bgm = sources.First(s => s.loop);
            Assert.Equal("bgm_title", bgm.clip.name);
            Assert.True(bgm.isPlaying);

            game.Tap();
            // A tap plays the select effect on a non-looping source.
            Assert.Contains(SoundManager.I.GetComponentsInChildren<AudioSource>(), s => !s.loop && s.clip.name == "se_select_button");
            game.Wait(6f);
            Assert.Equal("bgm_main", bgm.clip.name);
            // Main music plays at 0.5 volume, compared to two decimal places.
            Assert.Equal(0.5f, bgm.volume, 2);

            // Playing again 0.25 s into a 0.5 s fade-out keeps the music playing one second later.
            SoundManager.I.OnStopBGM(0.5f);
            game.Wait(0.25f);
            SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_TITLE);
            game.Wait(1f);
            Assert.True(bgm.isPlaying);

            SoundManager.I.OnStopBGM(0.5f);
            game.Wait(1f);
            // A fade left to finish stops the source at volume 0.
            Assert.False(bgm.isPlaying);
            Assert.Equal(0f, bgm.volume);
        }

        /// <summary>
        /// One case for each footer button, with the scene it opens and the game event it sets.
        /// </summary>
        [Theory]
        [InlineData("OnClickTeamSelect", "TeamSelectSceneMaker", GameManager.GameEventEnum.TEAM_SELECT)]
        [InlineData("OnClickLevelUp", "PowerUpSceneMaker", GameManager.GameEventEnum.POWER_UP)]
        [InlineData("OnClickMission", "MissionSceneMaker", GameManager.GameEventEnum.MISSION)]
        [InlineData("OnClickGacha", "GachaSceneMaker", GameManager.GameEventEnum.GACHA)]
        public void Job18_ReturnButtonOfEachScreenLoadsHome(string footerButton, string sceneMaker, GameManager.GameEventEnum screen)
        {
            var game = ToHome(TutorialsDone);
            game.Call("FooterUI", footerButton);
            game.Wait(5f);
            Assert.NotNull(game.Find(sceneMaker));

            // CustomButtonUI is the return button on each of these screens.
            Assert.True(game.Click("CustomButtonUI"));
            game.Wait(5f);

            Assert.Null(game.Find(sceneMaker));
            Assert.Equal(GameManager.GameEventEnum.HOME, GameManager.CurrentGameEvent);
            Assert.Equal(screen, GameManager.PreviousGameEvent);
            // The history lists the newest event first: the current home, the screen just left,
            // then the home it was opened from.
            Assert.Equal(new[] { GameManager.GameEventEnum.HOME, screen, GameManager.GameEventEnum.HOME }, GameManager.GameEventHistory.Take(3));
            Assert.Equal("ばいとエリア選択", game.Text(Home + "statusHeaderUI/screenNameText"));
        }
    }
}
