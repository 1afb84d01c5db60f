/*
 * Tests of the rules, branches and error paths that the jobs rest on, grouped by the part they
 * belong to. Each names the job it guards.
 */
using System;
using System.Linq;
using System.Reflection;
using Brimelin;
using Brimelin.Class;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;
using GameStatus = Brimelin.Controller.Maker.BaitoSceneMaker.GameStatusEnum;

namespace Tests
{
    /// <summary>
    /// Each test here begins with Fresh, so it reads a new save folder and statics reset to their
    /// start state, not values left by an earlier test.
    /// </summary>
    public class SaveRuleTests
    {
        [Fact]
        public void Job02_SaveKeysStartAtTheirDefaults()
        {
            // Fresh is called without a seed, so nothing is hard-saved first and every read below
            // returns the key's default rather than a stored value.
            Fresh();
            Assert.Equal(1, Int(DataManager.SaveKeyEnum.OPEND_CITY_INDEX));
            Assert.Equal(160, Int(DataManager.SaveKeyEnum.STAMINA_MAX));
            Assert.Equal(180, Int(DataManager.SaveKeyEnum.STAMINA_REST_SEC));
            // The default team is the first five character keys in ascending order; Assert.Equal
            // compares the arrays element by element, so order matters.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST));
            // CHARA_LEVEL is stored per character under its string key; a character that was never
            // levelled reads as level 1.
            Assert.Equal(1, DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "7"));
            // Tutorials start out unseen, which is why the screen tests pass TutorialsDone into
            // their seed.
            Assert.False(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED));
        }

        [Fact]
        public void Job11_CharacterPowerAndPriceFollowTheSavedLevelUpToTheCap()
        {
            Fresh();
            // The expected values lie on straight lines over levels 1 to 100. Power goes 11, 12
            // and 60 at levels 1, 2 and 50, reaching 110 at the cap. Price goes 1000 at level 1
            // and 50000 at level 50, reaching 100000 at the cap.
            var chara = new CharaClass { key = "1", powerMin = 10, powerMax = 110, priceMin = 1000, priceMax = 101000 };
            // No level has been saved for key "1" yet, so these values are for level 1.
            Assert.Equal(11, chara.CurrentPower);
            Assert.Equal(12, chara.NextLevelPower);
            Assert.Equal(1000, chara.CurrentPrice);

            // The same CharaClass instance is checked again without being rebuilt, so its
            // properties must read the saved level on every access. The saved key "1" matches
            // chara.key.
            DataManager.OnSave(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1", 50);
            Assert.Equal(60, chara.CurrentPower);
            Assert.Equal(50000, chara.CurrentPrice);

            // A saved level of 120 is above the cap. Power and price read as they do at level 100,
            // and NextLevelPower equals the current power because there is no next level.
            DataManager.OnSave(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1", 120);
            Assert.Equal(110, chara.CurrentPower);
            Assert.Equal(110, chara.NextLevelPower);
            Assert.Equal(100000, chara.CurrentPrice);
        }
    }

    public class StartRuleTests
    {
        [Fact]
        public void Job01_WithTheNetworkOffTheTitleShowsTheErrorAndReconnectChecksAgain()
        {
            // Boot does not wait, so the network can be switched off before the title screen makes
            // its check during the 12-second wait.
            var game = Boot();
            game.Network(false);
            game.Wait(12f);

            Assert.Equal("通信に失敗しました", game.DialogTitle());
            // Show lists what the object is doing, including playing animations. The absence of
            // TapStartLoop means tap-to-start never began while the error was up.
            Assert.DoesNotContain("TapStartLoop", game.Show("TitleSceneMaker"));

            // The network is turned back on before the dialog is answered, so the check that the
            // answer triggers succeeds.
            game.Network(true);
            game.Answer();
            game.Wait(2f);
            // Once the check succeeds, the title's tap-to-start animation is playing.
            Assert.Contains("[playing TapStartLoop]", game.Show("TitleSceneMaker"));
        }
    }

    public class StoreChoiceRuleTests
    {
        private const string Map = Home + "selectCityScrollViewUI/";

        [Fact]
        public void Job04_ShortOfStaminaTeaRefillsItOrTheShopIsOffered()
        {
            // The seed runs inside Fresh before the hard save and before the game boots, so the
            // game starts with 2 stamina and 25 tea.
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, 2);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, 25);
            });
            // Tapping the first city opens its store list, which holds the SelectStoreUI component
            // that is called next.
            game.Click(Map + "content/0");
            game.Wait(1f);

            // Call invokes the named method on the component directly. With 2 stamina the baito
            // does not start; a stamina dialog appears instead.
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            Assert.Equal("しゅたみなが不足しています", game.DialogTitle());
            // Answering yes spends the tea. Stamina returns to the default maximum of 160 and the
            // count drops from 25 to 0, and the event stays HOME because refilling does not start
            // the baito.
            game.Answer();
            Assert.Equal(160, Int(DataManager.SaveKeyEnum.STAMINA));
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            Assert.Equal(GameManager.GameEventEnum.HOME, GameManager.CurrentGameEvent);

            // Stamina is short again and no tea is left, so the same start now offers the tea shop
            // instead of a refill.
            DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, 2);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            Assert.Contains("お茶購入画面を開きますか？", game.Text(PathOf(Dialog()) + "/descriptionText"));
            game.Answer();
            // A non-null purchaseUIObject means the shop opened. Stamina is still 2 because
            // nothing was refilled.
            Assert.NotNull(UIManager.I.purchaseUIObject);
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.STAMINA));
        }

        [Fact]
        public void Job15_FullStaminaIsToldAndWithoutTeaTheShopIsOffered()
        {
            // TutorialsDone is passed as the seed itself. Stamina starts at its default maximum,
            // so the first tap reports it full.
            var game = ToHome(TutorialsDone);
            game.Call("StatusHeaderUI", "OnClickStamina");
            Assert.Contains("満タン", game.Text(PathOf(Dialog()) + "/descriptionText"));
            game.Answer();

            // 159 is one point below the maximum of 160. At the default of 180 rest seconds, one
            // point takes 3 minutes, which is the time shown in the expected text.
            DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, 159);
            game.Call("StatusHeaderUI", "OnClickStamina");
            Assert.Contains("残り約0時間03分", game.Text(PathOf(Dialog()) + "/descriptionText"));
            // Tea is at its default here, and the dialog offers the shop rather than a refill, as
            // it does after tea runs out in the test above.
            Assert.Contains("お茶購入画面を開きますか？", game.Text(PathOf(Dialog()) + "/descriptionText"));
            game.Answer();
            Assert.NotNull(UIManager.I.purchaseUIObject);
        }
    }

    public class BoardRuleTests
    {
        [Fact]
        public void Job05_AChainDeletesExactlyItsConnectedGroupAndTheColumnsFillUpAgain()
        {
            // ToBaito seeds all tutorials as seen and starts the first store of the first city, so
            // the board is live when this method returns.
            var game = ToBaito();
            // Character 1 at (0,0) (1,0) (0,1) and, touching none of them, at (1,2); the rest a checkerboard of 2 and 3.
            foreach (BaitoDropUI d in Drops.DropVLine.SelectMany(line => line)) d.CharaKey = 2 + (d.VerticleLineNumber + d.HorizontalLineNumber) % 2;
            // Because of the checkerboard, no two side-by-side cells share character 2 or 3. The
            // only group is character 1. Since (0,1) and (1,2) meet only at a corner, the test
            // also checks that diagonal cells do not join a chain.
            foreach (var (v, h) in new[] { (0, 0), (1, 0), (0, 1), (1, 2) }) Drops.DropVLine[v][h].CharaKey = 1;
            // The reference is kept before the tap because the board's lists are rearranged once
            // the chain is deleted.
            BaitoDropUI apart = Drops.DropVLine[1][2];
            var price = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI;
            long before = price.decreatedTragetPrice;

            // TapDrop taps by name under the board path, so it relies on the drop names matching
            // their positions, which is asserted further down.
            game.TapDrop(Drops.DropVLine[0][0]);

            Assert.Equal(3, Drops.LatestDeleteCharaDropCount);
            Assert.False(apart.IsDeleted);
            // Each deleted drop lowers the target by character 1's CurrentPower. For three drops
            // the drop is 3 × power.
            Assert.Equal(before - 3 * DataManager.CharaDic["1"].CurrentPower, price.decreatedTragetPrice);
            // A chain of three gives a ChainMaxCount of 3. As the first chain of the run, it makes
            // a combo of 1.
            Assert.Equal(3, DataManager.LatestBaitoData.ChainMaxCount);
            Assert.Equal(1, DataManager.LatestBaitoData.ComboMaxCount);
            // Right after the tap, every column is back to 13 drops. Each drop is named after its
            // column and row, so later taps by name still hit the right cell.
            Assert.All(Drops.DropVLine, line => Assert.Equal(13, line.Count));
            Assert.All(Drops.DropVLine.SelectMany((line, col) => line.Select((d, row) => (d, col, row))),
                x => Assert.Equal("Drop" + x.col + "_" + x.row, x.d.name));
            // An empty RecycleDropList means every deleted drop has already been put back into a
            // column.
            Assert.Empty(Drops.RecycleDropList);
            game.Wait(3f);
            // Three seconds are enough for the refilled columns to stop falling.
            Assert.All(Drops.DropVLine.SelectMany(line => line), d => Assert.False(d.IsFalling));
        }

        [Fact]
        public void Job05_APauseAndItsCountdownKeepTheCombo()
        {
            var game = ToBaito();
            // The first chain sets the combo to 1 before the pause.
            game.TapChain();
            game.Call("BaitoCanvas", "OnClickPauseButton");
            game.Wait(2f);
            game.Call("BaitoPauseUI", "OnClickRestart");
            // 2.6 seconds covers the countdown after Restart; the status must be back to GAMING
            // before the next tap counts.
            game.Wait(2.6f);
            Assert.Equal(GameStatus.GAMING, Status);

            game.TapChain();

            // A combo of 2 shows that the pause and countdown did not break the combo.
            Assert.Equal(2, DataManager.LatestBaitoData.ComboMaxCount);
        }

        [Fact]
        public void Job05_AMissAngersTheDropCountsAndResetsTheFever()
        {
            var game = ToBaito();
            // A chain comes first so the fever gauge has something in it, and its reset to 0 after
            // the miss can be seen.
            game.TapDrop(FindDrop(chained: true));
            // A drop whose tap is disabled has no same-character neighbour, so tapping it is a
            // miss.
            BaitoDropUI lonely = FindDrop(chained: false);
            long price = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice;

            game.TapDrop(lonely);

            Assert.Equal(1, DataManager.LatestBaitoData.MissTouchCount);
            // The missed drop plays its DropAngry animation.
            Assert.True(lonely.GetComponent<Animation>().IsPlaying("DropAngry"));
            Assert.Equal(0f, BaitoSceneMaker.I.baitoCanvas.feverUI.FeverFixFillAmount);
            // The miss moves layer1RT away from its origin.
            Assert.NotEqual(Vector2.zero, game.Find("BaitoSceneMaker/baitoCanvas/layer1RT").GetComponent<RectTransform>().anchoredPosition);
            // A miss deletes nothing, so the target price stays exactly where it was.
            Assert.Equal(price, BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.decreatedTragetPrice);

            // Each miss pushes the runner back a tenth of the lane: ten of them and the enemy catches it.
            for (int i = 0; i < 9; i++) game.TapDrop(lonely);
            // After ten misses in total, two seconds are enough for the run to end in
            // RESULT_FAILURE.
            game.Wait(2f);
            Assert.Equal(GameStatus.RESULT_FAILURE, Status);
        }

        [Fact]
        public void Job05_TheRunnerSpeedsUpGraduallyFromItsStartTime()
        {
            var game = ToBaito();
            // GamingTime is set to 180 directly. One frame later the lane's Speed must still lie
            // between 1 and 1.01, so any speed-up at that point is gradual and not a jump.
            DataManager.LatestBaitoData.GamingTime = 180f;
            game.Frame();
            Assert.InRange(BaitoSceneMaker.I.baitoCanvas.laneUI.Speed, 1f, 1.01f);
        }

        [Fact]
        public void Job05_ThirtyQuickCombosStartTheFeverWhichTurnsDropsSpecial()
        {
            var game = ToBaito();
            // The loop stops as soon as the status leaves GAMING. Thirty chains in a row produce a
            // combo of 30, which is when the fever starts.
            for (int i = 0; i < 30 && Status == GameStatus.GAMING; i++) game.TapChain();
            Assert.Equal(GameStatus.GAMING_FEVER, Status);
            Assert.Equal(30, DataManager.LatestBaitoData.ComboMaxCount);

            game.Wait(3f);
            // After 3 seconds of fever, between 1 and 15 drops have become special, and each one
            // carries the SpecialCrossDrop tag.
            int special = Drops.DropVLine.SelectMany(line => line).Count(d => d.CharaKey == Config.SPECIAL_CROSS_CHARA_KEY);
            Assert.InRange(special, 1, 15);
            Assert.All(Drops.DropVLine.SelectMany(line => line).Where(d => d.CharaKey == Config.SPECIAL_CROSS_CHARA_KEY), d => Assert.Equal("SpecialCrossDrop", d.tag));
            // About 11 seconds after the fever started, the status has returned to GAMING.
            game.Wait(8f);
            Assert.Equal(GameStatus.GAMING, Status);
        }

        [Fact]
        public void Job05_ASpecialDropClearsItsRowAndColumnForTheirPower()
        {
            var game = ToBaito();
            BaitoDropUI drop = Drops.DropVLine[3][4];
            // OnReplaceToSpecialCrossDrop returns true when it turned the drop special.
            Assert.True(drop.OnReplaceToSpecialCrossDrop());
            // The expected power is the sum of CurrentPower for every other drop in column 3 or
            // row 4. Any other special drop among them adds 0.
            int power = Drops.DropVLine.SelectMany((line, col) => line.Select((d, row) => (d, col, row)))
                .Where(x => (x.col == 3 || x.row == 4) && x.d != drop)
                .Sum(x => x.d.CharaKey == Config.SPECIAL_CROSS_CHARA_KEY ? 0 : DataManager.CharaDic[x.d.CharaKey.ToString()].CurrentPower);
            var price = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI;
            long before = price.decreatedTragetPrice;

            game.TapDrop(drop);

            // LatestDeleteCharaDropCount reports how many drops the special tap removed.
            Assert.Equal(20, Drops.LatestDeleteCharaDropCount);
            Assert.Equal(power, Drops.LatestSpecialDropAllPower);
            // Math.Max mirrors the clamp at zero that the next test checks, in case the cleared
            // power exceeds the remaining target.
            Assert.Equal(Math.Max(0, before - power), price.decreatedTragetPrice);
            Assert.All(Drops.DropVLine, line => Assert.Equal(13, line.Count));
        }

        [Fact]
        public void Job05_TheTargetPriceCountsDownToZeroAndSucceedsOnlyOutsideTheFever()
        {
            var game = ToBaito();
            var price = BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI;
            game.TapChain();

            // The status is forced to fever so the test can check what reaching zero does during
            // it.
            BaitoSceneMaker.I.OnSwitchBaitoStatus(GameStatus.GAMING_FEVER);
            // A decrease far larger than the target leaves the price at 0 and not below it.
            price.OnDecreaceTargetPrice(1000000);
            Assert.Equal(0, price.decreatedTragetPrice);
            game.Wait(3f);
            // The text shows ￥0, yet the run stays in fever: reaching zero does not end the run
            // during fever.
            Assert.Equal("￥0", game.Text("BaitoSceneMaker/baitoCanvas/baitoTargetPriceUI/targetPriceText"));
            Assert.Equal(GameStatus.GAMING_FEVER, Status);

            BaitoSceneMaker.I.OnSwitchBaitoStatus(GameStatus.GAMING);
            // Back in GAMING, even a decrease of 1 on a price already at 0 triggers
            // SUCCESS_ANIMATION at once.
            price.OnDecreaceTargetPrice(1);
            Assert.Equal(GameStatus.SUCCESS_ANIMATION, Status);
            game.Wait(5f);
            Assert.Equal(GameStatus.RESULT_SUCCESS, Status);
        }

        [Fact]
        public void Job07_WithoutThreeTeaReviveOffersTheShop()
        {
            var game = ToBaito();
            // With no taps at all, the test waits up to 30 seconds for the run to fail.
            for (int i = 0; i < 30 && Status != GameStatus.RESULT_FAILURE; i++) game.Wait(1f);

            // Tea is at its default here, and the revive is refused: the status stays
            // RESULT_FAILURE and the shortage dialog appears.
            game.Call("BaitoFailureUI", "OnClickRevivalButton");

            Assert.Equal(GameStatus.RESULT_FAILURE, Status);
            Assert.Equal("お茶を不足しています。", game.DialogTitle());
            // Answering yes to the shortage dialog opens the tea shop.
            game.Answer();
            Assert.NotNull(UIManager.I.purchaseUIObject);
        }
    }

    public class ClearRuleTests
    {
        [Fact]
        public void Job08_TheResultPaysTheTargetPlusCappedBonusesAndTheFirstClearOnce()
        {
            var game = ToBaito();
            // The stats are set before the target is paid off. The result screen shows ￥3,000 for
            // the combo bonus and ￥3,000 for the forward bonus, and ￥0 for no-miss because there
            // were 10 misses.
            DataManager.LatestBaitoData.ComboMaxCount = 100;
            DataManager.LatestBaitoData.ForwardMeterMax = 3000f;
            DataManager.LatestBaitoData.MissTouchCount = 10;
            Assert.True(game.PayOff());

            const string result = "BaitoSceneMaker/baitoCanvas/layer4/BaitoResultSuccessUI(Clone)/";
            Assert.Equal("￥3,000", game.Text(result + "comboPriceText"));
            Assert.Equal("￥3,000", game.Text(result + "forwardPriceText"));
            Assert.Equal("￥0", game.Text(result + "nomissPriceText"));
            Assert.Equal("￥3,000", game.Text(result + "firstClearPriceText"));
            // The time bonus changes from run to run, so it is parsed from its text by stripping
            // the yen sign and the thousands commas.
            int time = int.Parse(game.Text(result + "timePriceText").Trim('￥').Replace(",", ""));
            Assert.InRange(time, 1, 3000);
            // In the expected total, 30000 sits beside the 9000 from the three ￥3,000 bonuses
            // (combo, forward, first clear), plus the parsed time bonus.
            Assert.Equal(30000 + 9000 + time, DataManager.LatestBaitoData.TotalPrice);

            game.Call("BaitoResultSuccessUI", "OnClickOKButton");
            game.Wait(6f);
            // Answer closes the dialog waiting back at Home, and the first city's store list is
            // opened again for a second run.
            game.Answer();
            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);
            game.Drag(Home + "selectCityScrollViewUI/selectStoreUI/selectStoreScrollViewUI", 360f, 0f);
            game.Wait(1f);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            game.Wait(6f);
            Assert.True(game.PayOff());
            // On the second run the first-clear bonus is ￥0, and the opened store count stays 1,
            // so the replay neither pays it again nor opens another store.
            Assert.Equal("￥0", game.Text(result + "firstClearPriceText"));
            Assert.Equal(1, Int(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT));
        }

        [Fact]
        public void Job08_TheRewardVideoDoublesTheGold()
        {
            var game = ToBaito();
            Assert.True(game.PayOff());
            // The total is read before OK is pressed, so the gold can be compared with it
            // afterwards.
            int total = DataManager.LatestBaitoData.TotalPrice;
            game.Call("BaitoResultSuccessUI", "OnClickOKButton");
            game.Wait(6f);

            // The answer here is no. What follows is the double-reward dialog, and gold equals
            // twice the total.
            game.Answer(yes: false);

            Assert.Equal("2倍のばいと報酬が付与されます", game.DialogTitle());
            Assert.Equal(2L * total, Gold);
        }

        [Fact]
        public void Job08_TheLastStoreOpensTheNextCityWithItsTalkAndTheReviewRequest()
        {
            var game = ToBaito(() =>
            {
                // The seed marks the first two stores of town01 as cleared and sets the opened
                // store count to 2. This makes the baito started by ToBaito the city's last store.
                DataManager.OnSave("town01_1", true);
                DataManager.OnSave("town01_2", true);
                DataManager.OnSave(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT, 2);
            });
            Assert.Equal("town01_3", DataManager.LatestBaitoData.CurrentStore.clearedKey);
            Assert.True(game.PayOff());
            // Clearing the last store opens city 2 and makes it current, and resets the opened
            // store count to 0.
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.OPEND_CITY_INDEX));
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.CURRENT_CITY_INDEX));
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT));

            game.Call("BaitoResultSuccessUI", "OnClickOKButton");
            game.Wait(6f);
            // Back at Home, the new city's entry appears first in the city list.
            Assert.Equal("鹿児島県", game.Text(Home + "selectCityScrollViewUI/content/0(Clone)/0"));
            game.Answer();
            Assert.Contains("鹿児島県", game.Text(PathOf(UIManager.I.talkUI) + "/messageText"));
            // Three screen taps step through the talk that introduces the new city, after which
            // the review request appears.
            for (int i = 0; i < 3; i++) game.Call("TalkUI", "OnClickScreen");
            Assert.Equal("レビューのお願い", game.DialogTitle());

            // Printed captures standard output during the answer. The OpenURL call is logged
            // there, and APP_REVIEWED is saved as true.
            string printed = Printed(() => game.Answer());
            Assert.Contains("[Application] OpenURL market://details?id=com.brimelin.dayodayo", printed);
            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.APP_REVIEWED));
        }

        [Fact]
        public void Job08_ATalkOpenedAsTheLastOneEndsStaysOnScreen()
        {
            var game = ToHome(TutorialsDone);
            Transform parent = UIManager.I.CurrentParent;
            // The first talk's end callback opens a second talk, so the second opens while the
            // first is still closing.
            UIManager.I.OnInitTalkUI(parent, TalkUI.TalkEnum.BAITO_FAILURE,
                () => UIManager.I.OnInitTalkUI(parent, TalkUI.TalkEnum.NEXT_CITY, null, null, "鹿児島県"));
            TalkUI first = UIManager.I.talkUI;

            // Taps continue until UIManager points to a different talk, up to three times.
            for (int i = 0; i < 3 && UIManager.I.talkUI == first; i++) game.Call("TalkUI", "OnClickScreen");
            game.Wait(1f);

            // first == null relies on Unity's overloaded equality, which treats a destroyed object
            // as null. The first talk is gone and the second is still on screen.
            Assert.True(first == null);
            Assert.True(UIManager.I.talkUI != null);
            Assert.Contains("鹿児島県", game.Text(PathOf(UIManager.I.talkUI) + "/messageText"));
        }

        [Fact]
        public void Job08_TheFirstClearLeadsThroughTheLevelUpTutorials()
        {
            var game = ToHome(() =>
            {
                // Only the first two tutorials are marked as seen, so the level-up tutorials are
                // still due after this first clear.
                DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED, true);
                DataManager.OnSave(DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED, true);
            });
            game.Click(Home + "selectCityScrollViewUI/content/0");
            game.Wait(1f);
            game.Call("SelectStoreUI", "OnClickBaitoStart");
            game.Wait(6f);
            Assert.True(game.PayOff());
            game.Call("BaitoResultSuccessUI", "OnClickOKButton");
            game.Wait(6f);

            // The dialog's no button has an empty label.
            Assert.Equal("", game.Text(PathOf(Dialog()) + "/noButton/0"));
            game.Answer();
            Assert.NotNull(UIManager.I.tutorialUI);
            game.Call("TutorialUI", "OnClickScreen");
            // The level-up footer is pressed while the tutorial is showing. This saves
            // TUTORIAL_LEVEL_UP_TRANSITION and switches the event to POWER_UP.
            game.Call("FooterUI", "OnClickLevelUp");
            game.Wait(6f);
            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION));
            Assert.Equal(GameManager.GameEventEnum.POWER_UP, GameManager.CurrentGameEvent);

            // The button under the first holding node levels up character "1", taking it from
            // level 1 to 2 and completing the level-up tutorial.
            game.Click("PowerUpSceneMaker/powerUpCanvas/holdingCharaBaseNode/5");
            game.Wait(2f);
            game.Call("TutorialUI", "OnClickScreen");
            Assert.True(DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED));
            Assert.Equal(2, DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1"));
        }

        [Fact]
        public void Job08_AReplayedLastStoreAndTheLastStoreOfTokyoOpenNoFurtherCity()
        {
            // The returned driver is not kept. The clears below call DataManager directly, after
            // the game has loaded the seeded save.
            ToHome(() =>
            {
                // All 47 cities are open and the last store of town01 is already cleared, so
                // clearing it again is a replay.
                DataManager.OnSave(DataManager.SaveKeyEnum.OPEND_CITY_INDEX, 47);
                DataManager.OnSave("town01_3", true);
            });
            DataManager.LatestBaitoData = new BaitoClass(1, LastStore("town01"));
            // The replay leaves the opened city index at 47 and the opened store count at 0.
            DataManager.OnBaitoClear();
            Assert.Equal(47, Int(DataManager.SaveKeyEnum.OPEND_CITY_INDEX));
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT));

            DataManager.LatestBaitoData = new BaitoClass(47, LastStore("town47"));
            // City 47 is the last one, so its last store opens no further city, though the opened
            // store count goes to 1. Each OnBaitoClear also adds one daily clear, which makes two.
            DataManager.OnBaitoClear();
            Assert.Equal(47, Int(DataManager.SaveKeyEnum.OPEND_CITY_INDEX));
            Assert.Equal(1, Int(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT));
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT));
        }

        /// <summary>
        /// LastStore loads the town's JSON through the ResourceManager and takes the last entry of
        /// its storeList.
        /// </summary>
        private static StoreClass LastStore(string town)
        {
            return Brimelin.Manager.Resource.ResourceManager.OnLoadResurce<TownClass>(
                Brimelin.Manager.Resource.ResourceManager.ResurceEnum.JSON_TOWN, town).storeList.Last();
        }
    }

    public class ScreenRuleTests
    {
        [Fact]
        public void Job10_StoppingTheTeamMidwayKeepsTheSavedTeam()
        {
            var game = ToHome(TutorialsDone);
            game.Call("FooterUI", "OnClickTeamSelect");
            game.Wait(5f);
            const string canvas = "TeamSelectSceneMaker/teamSelectCanvas/";

            // The organisation button is pressed twice with one character click in between, so
            // editing is stopped midway.
            game.Call("TeamSelectCanvas", "OnClickOrganization");
            game.Click(canvas + "holdingCharaBaseNode(Clone)#4");
            game.Call("TeamSelectCanvas", "OnClickOrganization");

            // Stopping midway saves nothing: the team is still characters 1 to 5 and the button
            // text is back.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST));
            Assert.Equal("編成", game.Text(canvas + "OrganizationText"));
            int total = Enumerable.Range(1, 5).Sum(k => DataManager.CharaDic[k.ToString()].CurrentPower);
            // The total cost is the sum of CurrentPower for characters 1 to 5, formatted with
            // thousands separators after two spaces.
            Assert.Equal("総単価  " + total.ToString("#,0"), game.Text(canvas + "TotalCostText"));
        }

        [Fact]
        public void Job11_TooLittleGoldGreysTheLevelUpAndLevelHundredShowsMax()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                // 9999 gold is too little for the level-up here, and character 2 is saved at the
                // cap of 100.
                DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, 9999L);
                DataManager.OnSave(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "2", 100);
            });
            game.Call("FooterUI", "OnClickLevelUp");
            game.Wait(5f);
            const string canvas = "PowerUpSceneMaker/powerUpCanvas/";

            // Show reports the greyed-out sprite and a disabled button, and Click returns false
            // because the button cannot be pressed.
            Assert.Contains("[image levelUpUnEnableSprite] [button (off)]", game.Show(canvas + "holdingCharaBaseNode/5"));
            Assert.False(game.Click(canvas + "holdingCharaBaseNode/5"));
            // The capped character's node shows MAX, and its next-level field is empty.
            Assert.Equal("MAX", game.Text(canvas + "holdingCharaBaseNode(Clone)/3"));
            Assert.Equal("", game.Text(canvas + "holdingCharaBaseNode(Clone)/6"));
        }

        [Fact]
        public void Job11_TwoQuickLevelUpsAtNinetyNineStopAtTheCap()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, 10000000L);
                DataManager.OnSave(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1", 99);
            });
            game.Call("FooterUI", "OnClickLevelUp");
            game.Wait(5f);
            const string button = "PowerUpSceneMaker/powerUpCanvas/holdingCharaBaseNode/5";

            // With ample gold at level 99, the first click must succeed. The second comes before
            // any wait.
            Assert.True(game.Click(button));
            game.Click(button);
            game.Wait(3f);

            // After both clicks the level is 100, not 101: the second level-up stops at the cap.
            Assert.Equal(100, DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, "1"));
        }

        [Fact]
        public void Job12_DailyAndWeeklyTasksResetWhenTheirDatePasses()
        {
            // Today's date is taken in the same yyyyMMdd integer form that the YMD keys store.
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            var game = ToHome(() =>
            {
                // Both stored dates are in the past, and the counters and mission flags are set so
                // the resets on boot can be seen.
                DataManager.OnSave(DataManager.SaveKeyEnum.DAILY_MISSION_YMD, 20200101);
                DataManager.OnSave(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT, 5);
                DataManager.OnSave(DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY, 4, true);
                DataManager.OnSave(DataManager.SaveKeyEnum.WEEK_MISSION_YMD, 20200104);
                DataManager.OnSave(DataManager.SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT, 30);
                DataManager.OnSave(DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY, 3, true);
            });

            // On boot the daily date becomes today, and the daily count and mission flag are
            // cleared. The weekly count and mission flag are also cleared, and the week's logins
            // restart at 1.
            Assert.Equal(today, Int(DataManager.SaveKeyEnum.DAILY_MISSION_YMD));
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT));
            Assert.False(DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY, 4));
            Assert.Equal(0, Int(DataManager.SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT));
            Assert.Equal(1, Int(DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT));
            Assert.False(DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY, 3));

            // A daily count of 2 is saved, and then the game is quit and restarted on the same
            // save folder.
            DataManager.OnSave(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT, 2, true);
            game.Quit();
            game = Restart();
            // The waits and tap repeat the path of ToHome. Because the date is already today, no
            // reset happens and the count stays 2.
            game.Wait(12f);
            game.Tap();
            game.Wait(6f);
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT));
        }

        [Fact]
        public void Job12_TheMainTaskPaysForEachCityOnce()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                // An opened city index of 2 means the first city is complete, so the main task for
                // it can be claimed.
                DataManager.OnSave(DataManager.SaveKeyEnum.OPEND_CITY_INDEX, 2);
            });
            game.Call("FooterUI", "OnClickMission");
            game.Wait(5f);
            game.Click("MissionSceneMaker/missionCanvas/layerBackTf/mainTabButton");
            const string task = "MissionSceneMaker/missionCanvas/scrollRect/content(Clone)/0/";
            Assert.Equal("沖縄県の「ばいと」をすべてクリアする", game.Text(task + "2/0"));

            // The reward button under the task accepts the click, and Answer closes the dialog
            // that follows.
            Assert.True(game.Click(task + "3"));
            game.Answer();

            // The reward gives 10 tea and saves city 2 as the last rewarded city. The task then
            // moves to the next city, and its button no longer accepts a click.
            Assert.Equal(10, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            Assert.Equal(2, Int(DataManager.SaveKeyEnum.MISSION_REWARDED_CITY_INDEX));
            Assert.Equal("鹿児島県の「ばいと」をすべてクリアする", game.Text(task + "2/0"));
            Assert.False(game.Click(task + "3"));
        }

        [Fact]
        public void Job13_WithEveryCharacterHeldTheGachaPaysGoldAndCostsFiftyTea()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                // The gacha is marked as already run, there are 60 tea, and all ten characters are
                // held, so a draw cannot add a new character.
                DataManager.OnSave(DataManager.SaveKeyEnum.GACHA_EXCUTED, true);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, 60);
                DataManager.OnSave(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST, Enumerable.Range(1, 10).ToArray());
            });
            game.Call("FooterUI", "OnClickGacha");
            game.Wait(5f);

            game.Click("GachaSceneMaker/gachaCanvas/gachaButton");
            game.Wait(1f);
            // One draw costs 50 of the 60 tea. It pays between 0.2 and 4 times 30000 in gold, and
            // the holding list stays at ten.
            Assert.Equal(10, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            Assert.InRange(Gold, 30000 * 0.2, 30000 * 4);
            Assert.Equal(10, DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST).Length);
            // After this click, the next draw finds only 10 tea and shows the shortage dialog.
            // Answering yes opens the shop, and the tea count is untouched.
            game.Click("GachaSceneMaker/gachaCanvas/gachaButton");

            game.Click("GachaSceneMaker/gachaCanvas/gachaButton");
            Assert.Equal("お茶を不足しています。", game.DialogTitle());
            game.Answer();
            Assert.NotNull(UIManager.I.purchaseUIObject);
            Assert.Equal(10, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
        }

        [Fact]
        public void Job13_OnceTheWholeMapIsClearedTheGoldFollowsTheLastStore()
        {
            var game = ToHome(() =>
            {
                TutorialsDone();
                DataManager.OnSave(DataManager.SaveKeyEnum.OPEND_CITY_INDEX, 47);
                // Every city is open and the opened store count is 10, so the whole map counts as
                // cleared.
                DataManager.OnSave(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT, 10);
                DataManager.OnSave(DataManager.SaveKeyEnum.GACHA_EXCUTED, true);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, 50);
                DataManager.OnSave(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST, Enumerable.Range(1, 10).ToArray());
            });
            game.Call("FooterUI", "OnClickGacha");
            game.Wait(5f);

            game.Click("GachaSceneMaker/gachaCanvas/gachaButton");
            // The gold paid stays within the same 0.2 to 4 times range, here applied to 120000000
            // rather than 30000.
            Assert.InRange(Gold, 120000000 * 0.2, 120000000 * 4);
        }
    }

    public class StoreRuleTests
    {
        [Fact]
        public void Job14_APaidPurchaseAddsItsTeaAndThanks()
        {
            var game = ToHome(TutorialsDone);
            game.Call("StatusHeaderUI", "OnClickOtya");
            // The static field paid on UnityEngine.Purchasing.FakeStore is found by reflection.
            // Setting it to true makes the next purchase succeed.
            FieldInfo paid = typeof(GameObject).Assembly.GetType("UnityEngine.Purchasing.FakeStore")
                .GetField("paid", BindingFlags.Static | BindingFlags.NonPublic);
            paid.SetValue(null, true);
            try
            {
                game.Click(Home + "selectCityScrollViewUI/PurchaseUI(Clone)/BaseNodeObj(Clone)#2/3");
                game.Wait(1f);
            }
            finally
            {
                // The finally block sets paid back to false even if the click throws, so later
                // tests, which run one at a time, start unpaid.
                paid.SetValue(null, false);
            }

            Assert.Equal("ご購入ありがとうございます！", game.DialogTitle());
            // Tea goes from its default to 55 on the purchase. After the thanks dialog closes, the
            // header's tea text also shows 55.
            Assert.Equal(55, Int(DataManager.SaveKeyEnum.OTYA_COUNT));
            game.Answer();
            Assert.Equal("55", game.Text(Home + "statusHeaderUI/OtyaText"));
        }
    }
}
