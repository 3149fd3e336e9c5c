/*
 * Drives the game through the Game harness to check its economy: battle results, armory upgrades,
 * real-money purchases that billing refuses unless a test completes them, the daily bonus and
 * promotions. Each test body runs inside Isolated.Run. Most open a new profile at the main menu
 * and act through scripted commands passed to game.Do, such as click and wait. They then assert on
 * PlayerData fields, on the text dump from game.Screen() and on lines in game.log. Static lambdas
 * cannot capture locals, so tests that need outside values pass them as Isolated.Run's second
 * argument.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Finds the armory row whose buy button has the given name among all live StoreItemVisual
    /// objects; First throws if the store screen is not open or no row matches, which fails the
    /// test.
    /// </summary>
    static StoreItemVisual Row(string button)
    {
        return UnityEngine.Object.FindObjectsOfType<StoreItemVisual>().First(row => row.GetButtonName() == button);
    }

    /// <summary>
    /// Reads the sprite name of the row's child ItemLevel{pip}, the level marker; for the wall's
    /// first pip it changes from upgrade_level2 to spell_level once that level is bought.
    /// </summary>
    static string Pip(StoreItemVisual row, int pip)
    {
        return row.transform.FindChild("ItemLevel" + pip).GetComponent<UISprite>().spriteName;
    }

    /// <summary>
    /// Formats local time the given number of hours back, with minute precision and a day of month
    /// that is not zero padded, the form these tests store in m_lastScratchCardDate.
    /// </summary>
    static string HoursAgo(int hours)
    {
        return DateTime.Now.AddHours(-hours).ToString("yyyy-MM-d HH:mm");
    }

    [Fact]
    public void ResultsAddTheBattlesXpGoldAndBonusesThenContinueToTheDuePromotion()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
            GameManager.instance.EnterGameScene(1);
            game.Do("wait 3");
            BattleManager battle = UnityEngine.Object.FindObjectOfType<BattleManager>();
            battle.m_battleXp = 150;
            battle.m_dayGoldGain = 40;
            PlayerData.m_currencyGold += 40;
            int gold = PlayerData.m_currencyGold, crystals = PlayerData.m_currencyCrystals;
            // Ends the day as a won battle; the results screen is up within 6 seconds.
            EventManager.RaiseOnDebugForceEndDay();
            game.Do("wait 6");
            Assert.StartsWith("ScreenGameOver", game.Screen());
            // 150 XP lifts the player from level 1 to 2, and ending the battle pays 100 and 200
            // gold plus 1 and 2 crystals on top, 300 gold and 3 crystals in all.
            Assert.Equal(2, PlayerData.m_playerLevel);
            Assert.Equal(150, PlayerData.m_playerTotalXp);
            Assert.Equal(gold + 100 + 200, PlayerData.m_currencyGold);
            Assert.Equal(crystals + 1 + 2, PlayerData.m_currencyCrystals);
            Assert.Contains("logEvent Level up {Player level=2", game.log);

            // After 10 more seconds the counters have settled. The gold bonus reads 340, the
            // battle's 40 day gold plus the 300 added at the end. The top bar shows the wallet,
            // the snapshot plus 300, with thousands separators.
            game.Do("wait 10");
            string screen = game.Screen();
            Assert.Contains("label BattleWonLabel: \"Battle 1 won\"", screen);
            Assert.Contains("label CurrentLevelLabel: \"Level 2\"", screen);
            Assert.Contains("label LevelXPLabel: \"150/300\"", screen);
            Assert.Contains("label GoldBonusLabel: \"340\"", screen);
            Assert.Contains("label CrystalBonusLabel: \"3\"", screen);
            Assert.Contains(string.Format("label TopBarGoldLabel: \"{0:n0}\"", gold + 300), screen);

            // Continue leads to the promotion screen because reaching level 2 makes the level_gold
            // promotion due, as the promotions test below shows.
            game.Do("click ButtonContinue");
            Assert.StartsWith("ScreenPromotion", game.Screen());
            Assert.Contains("label PromotionButtonText: \"Collect\"", game.Screen());
        });
    }

    [Fact]
    public void TheResultsXpCountsUpFromTheLevelsBase()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            GameObject.Find("Tutorials").SetActive(false);
            // Starting at level 2 with 100 total XP, 150 battle XP should end at 250 on a 300 XP
            // level.
            PlayerData.m_playerLevel = 2;
            PlayerData.m_playerTotalXp = 100;
            GameManager.instance.EnterGameScene(1);
            game.Do("wait 3");
            UnityEngine.Object.FindObjectOfType<BattleManager>().m_battleXp = 150;
            EventManager.RaiseOnDebugForceEndDay();
            var shown = new System.Collections.Generic.List<int>();
            // Polls the label every 0.1 s for up to 300 steps, about 30 s of game time, and stops
            // once 250 shows; frames where the label is missing or has another total are skipped.
            for (int i = 0; i < 300 && !shown.Contains(250); i++)
            {
                game.Do("wait 0.1");
                var xp = System.Text.RegularExpressions.Regex.Match(game.Screen(), "LevelXPLabel: \"(\\d+)/300\"");
                if (xp.Success)
                    shown.Add(int.Parse(xp.Groups[1].Value));
            }
            // Every value read must lie within 100..250 and at least one must fall strictly
            // between. This proves the count starts from the level's base, not zero, and climbs
            // rather than jumping.
            Assert.All(shown, xp => Assert.InRange(xp, 100, 250));
            Assert.Contains(shown, xp => xp > 100 && xp < 250);
        });
    }

    [Fact]
    public void ArmoryOpensOnItsTabAndBuysAnUpgrade()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            int goldSpent = 0;
            // Records the gold total reported when the player leaves the store, which happens on
            // ButtonBack below.
            EventManager.OnLeftStoreAndBoughtItems += (gold, crystals) => goldSpent = gold;
            int goldBefore = PlayerData.m_currencyGold;
            // The armory opens on the upgrades tab, so the spellbook's Ice: Slow entry is not on
            // screen and the wall row's first pip shows the unbought sprite.
            game.Do("click ButtonArmory");
            string screen = game.Screen();
            Assert.StartsWith("ScreenArmory", screen);
            Assert.Contains("label ItemTitleLabel: \"Stronger Wall\"", screen);
            Assert.DoesNotContain("Ice: Slow", screen);
            Assert.Equal("upgrade_level2", Pip(Row("BuyWall"), 1));

            // The first wall level costs 150 gold and raises m_wallHealthLevel from 0 to 1. It
            // also swaps the pip sprite, shows the next price of 400 padded with spaces, plays the
            // purchase sound, and logs the analytics and content events.
            game.Do("click BuyWall");
            Assert.Equal(goldBefore - 150, PlayerData.m_currencyGold);
            Assert.Equal(1, PlayerData.m_wallHealthLevel);
            Assert.Equal("spell_level", Pip(Row("BuyWall"), 1));
            Assert.Contains("label ItemPriceLabel: \"    400\"", game.Screen());
            Assert.Contains("Playing: buy_upgrade", game.Screen());
            Assert.Contains("logEvent Item Bought {Item Type=WALL,1", game.log);
            Assert.Contains("ContentRequest soft_purchase", game.log);

            game.Do("click TabSpellbook");
            Assert.Contains("Ice: Slow", game.Screen());
            game.Do("click ButtonBack");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            // Leaving reports the 150 spent and triggers the window_shopper content request.
            Assert.Equal(150, goldSpent);
            Assert.Contains("ContentRequest window_shopper", game.log);
        });
    }

    [Fact]
    public void RealMoneyPurchasesReachTheBillingStandInWhichRefuses()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Every store manager in the scene must be the Android implementation, whose billing
            // calls this test finds in the log.
            Assert.All(UnityEngine.Object.FindObjectsOfType<StoreManagerBase>(), store => Assert.IsType<StoreManagerAndroid>(store));
            Assert.True(GameManager.instance.m_storeManager.IsReady());
            int gold = PlayerData.m_currencyGold, crystals = PlayerData.m_currencyCrystals;

            // Each pack button sends its product id to billing and shows the failure message;
            // closing the message readies the tab for the next button.
            game.Do("click ButtonArmory\nclick TabCrystals");
            foreach ((string button, string product) in new[] { ("BuyCrystalPack1", "crystals_pack_1"), ("BuyGoldPack1", "gold_pack_1"), ("BuyCoinDoubler", "coin_doubler") })
            {
                game.Do("click " + button);
                Assert.Contains("[GoogleIAB] purchaseProduct " + product, game.log);
                Assert.Contains("label StoreMessageTitle: \"Purchase failed\"", game.Screen());
                game.Do("click StoreMessageButtonClose");
            }
            // Refused purchases leave gold, crystals and the coin doubler as they were.
            Assert.Equal(gold, PlayerData.m_currencyGold);
            Assert.Equal(crystals, PlayerData.m_currencyCrystals);
            Assert.False(PlayerData.m_coinDoublerEnabled);

            game.Do("click ButtonBack\nclick ButtonOptions");
            // Restore is invoked by calling the options screen's OnClick with the button's object;
            // it grants no crystals or doubler either.
            MenuScreen options = GameManager.instance.m_menu.GetScreen("ScreenOptions");
            options.OnClick(options.transform.FindChild("ButtonRestore").gameObject);
            Assert.Equal(crystals, PlayerData.m_currencyCrystals);
            Assert.False(PlayerData.m_coinDoublerEnabled);
        });
    }

    [Fact]
    public void CrystalsDialogInBattleListsThePacksEndsItsStatesAndReturns()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
            GameManager.instance.EnterGameScene(1);
            game.Do("wait 3");
            // With no crystals, the buy lightning button opens the crystals dialog instead of
            // spending. The dialog lists crystal packs but no gold packs, and game time freezes at
            // scale 0.
            PlayerData.m_currencyCrystals = 0;
            game.Do("click BuyLightningButton");
            string screen = game.Screen();
            Assert.Contains("label CrystalsPurchaseTitle: \"Not enough crystals! Get more:\"", screen);
            Assert.Contains("button+sprite BuyCrystalPack5", screen);
            Assert.DoesNotContain("BuyGoldPack1", screen);
            Assert.Equal(0f, Time.timeScale);

            // A pack bought from the dialog fails as in the armory; closing both the message and
            // the dialog resumes time at 1 and leaves crystals at 0.
            game.Do("click BuyCrystalPack2");
            Assert.Contains("[GoogleIAB] purchaseProduct crystals_pack_2", game.log);
            Assert.Contains("label StoreMessageTitle: \"Purchase failed\"", game.Screen());
            game.Do("click StoreMessageButtonClose\nclick CrystalsPurchaseButtonClose");
            Assert.DoesNotContain("CrystalsPurchaseTitle", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0, PlayerData.m_currencyCrystals);

            // 1000 damage brings up the revive button within half a second. Reviving with no
            // crystals reopens the dialog, and closing it leaves the revive button on screen.
            EventManager.RaiseOnPlayerTakeDamage(1000);
            game.Do("wait 0.5\nclick ReviveButton");
            Assert.Contains("CrystalsPurchaseTitle", game.Screen());
            game.Do("click CrystalsPurchaseButtonClose");
            Assert.Contains("button+sprite ReviveButton", game.Screen());
            Assert.DoesNotContain("CrystalsPurchaseTitle", game.Screen());
        });
    }

    [Fact]
    public void DailyBonusIsDueAfterTheDelayAndPaysTheDayShownOnceWhenClaimed()
    {
        // Both runs use one data path, so the second starts from the profile the first changed.
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            // A last claim 25 hours ago with a 3 day streak makes the bonus due at the next start.
            PlayerData.m_lastScratchCardDate = HoursAgo(25);
            PlayerData.m_bonusDays = 3;
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            int gold = PlayerData.m_currencyGold;
            string screen = game.Screen();
            // The next start opens on the bonus screen, showing that day's 300 gold and 2 crystals
            // without paying yet.
            Assert.StartsWith("ScreenMiniGame", screen);
            Assert.Contains("label GoldBonusLabel: \"300\"", screen);
            Assert.Contains("label CrystalBonusLabel: \"2\"", screen);
            Assert.Equal(gold, PlayerData.m_currencyGold);

            // OK pays the 300 and moves the streak to day 4; leaving for options and returning to
            // the main menu does not pay a second time.
            game.Do("click ButtonOk");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            Assert.Equal(gold + 300, PlayerData.m_currencyGold);
            Assert.Equal(4, PlayerData.m_bonusDays);
            game.Do("click ButtonOptions\nclick ButtonBack");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            Assert.Equal(gold + 300, PlayerData.m_currencyGold);
        }, data);
    }

    [Fact]
    public void PromotionsForThePlayersSegmentsAreShownAndPerformed()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // A new profile is in the single segment all, and at level 1 no promotion is due.
            Assert.Equal(new[] { "all" }, PlayerData.m_playerSegment);
            PromotionsManager promotions = GameManager.instance.m_promotionsManager;
            MenuManager menu = GameManager.instance.m_menu;
            Assert.Null(promotions.GetPromotion());

            // Reaching level 2 makes level_gold the pick; accepting it pays 500 gold and records
            // one use in the history.
            PlayerData.m_playerLevel = 2;
            int gold = PlayerData.m_currencyGold;
            Assert.Equal("level_gold", promotions.GetPromotion().id);
            menu.SetScreen("ScreenPromotion", string.Empty, true);
            Assert.Contains("label PromotionButtonText: \"Collect\"", game.Screen());
            game.Do("click PromotionButtonAccept");
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
            Assert.Equal(1, PlayerData.m_promotionsHistory["level_gold"].count);
            game.Do("click PromotionButtonClose");
            Assert.StartsWith("ScreenMainMenu", game.Screen());

            // With crystals at 0 nothing new appears in the same session. After the session
            // timeout event crystals_offer is chosen. Accepting opens the armory and starts a
            // crystals_pack_3 purchase that billing refuses, so crystals stay 0.
            PlayerData.m_currencyCrystals = 0;
            Assert.Null(promotions.GetPromotion());
            EventManager.RaiseOnSessionTimeout();
            Assert.Equal("crystals_offer", promotions.GetPromotion().id);
            menu.SetScreen("ScreenPromotion", string.Empty, true);
            game.Do("click PromotionButtonAccept\nwait 0.1");
            Assert.StartsWith("ScreenArmory", game.Screen());
            Assert.Contains("[GoogleIAB] purchaseProduct crystals_pack_3", game.log);
            Assert.Equal(0, PlayerData.m_currencyCrystals);

            // With 6000 gold and a new session, rate_link is chosen, and accepting opens the store
            // page, seen as an OpenURL line in the log.
            PlayerData.m_currencyGold = 6000;
            EventManager.RaiseOnSessionTimeout();
            Assert.Equal("rate_link", promotions.GetPromotion().id);
            menu.SetScreen("ScreenPromotion", string.Empty, true);
            game.Do("click PromotionButtonAccept");
            Assert.Contains("[Application] OpenURL market://details?id=com.example.game", game.log);
        });
    }

    [Fact]
    public void APromotionWithAConditionOfAnUnknownTypeHoldsByItsOthers()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // GetPromotion picks this promotion right after Init, so calling Init on a live
            // component makes it a candidate.
            Promotion promotion = new GameObject("gold_gift").AddComponent<Promotion>();
            // days_from_install is the condition type the selection does not know. The promotion
            // is still chosen at priority 9 because its known condition holds, a gold balance
            // below 100000.
            promotion.Init(XElement.Parse("<promotion id=\"gold_gift\" type=\"REWARD\" segment_id=\"all\" start_date=\"2014-01-01\" end_date=\"2030-12-31\" priority=\"9\" max_per_day=\"1\" multiple_usage=\"false\" button_text_id=\"PROMOTION_BUTTON_REWARD\" image=\"x/gold_gift.png\" item_type=\"GOLD\" item_amount=\"50\">"
                + "<conditions><condition type=\"days_from_install\" id=\"1\" days=\"3\"/><condition type=\"below_balance\" id=\"2\" balance=\"100000\" currency=\"gold\"/></conditions></promotion>"));
            Assert.Equal("gold_gift", GameManager.instance.m_promotionsManager.GetPromotion().id);
        });
    }

    [Fact]
    public void PreSaleHintsShowTheBattlesOffersAndOpenTheArmorysTabs()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Opens the map and the first battle's node. Its dialog shows the upgrade message and
            // the pre-sale hint buttons, the elemental hint drawn with the ice sprite.
            game.Do("click ButtonPlay\nwait 2\nclick Button1");
            string screen = game.Screen();
            Assert.Contains("label UpgradeMessageLabel: \"Upgrade your ballista before the battle!\"", screen);
            Assert.Contains("button+sprite ButtonPreSaleElemental: upgrades_button_ice", screen);
            // Each hint opens the armory on its item's tab and row. ButtonBack with a 1 s wait
            // returns to the map, where Button1 reopens the battle dialog for the next hint.
            foreach ((string hint, string item) in new[] { ("ButtonPreSaleCastle", "Stronger Wall"), ("ButtonPreSaleElemental", "Ice: Slow"), ("ButtonPreSalePickup", "Luck") })
            {
                game.Do("click Button1\nclick " + hint);
                Assert.StartsWith("ScreenArmory", game.Screen());
                Assert.Contains("label ItemTitleLabel: \"" + item + "\"", game.Screen());
                game.Do("click ButtonBack\nwait 1");
                Assert.StartsWith("ScreenMap", game.Screen());
            }
        });
    }

    [Fact]
    public void StoreItemBuyTakesTheLevelsPriceUntilMaxedAndPacksOnlyStartATransaction()
    {
        Isolated.Run(static () =>
        {
            // Listeners record what Buy raises; they are subscribed before the first Buy.
            string started = null;
            bool? success = null;
            UpgradeStat? stat = null;
            EventManager.OnStoreCrystalsStartingTransaction += id => started = id;
            EventManager.OnStoreItemTransactionComplete += (id, title, price, currency, ok, message) => success = ok;
            EventManager.OnPlayerStatUpgradeSuccess += type => stat = type;

            // Three levels: 100 gold, then 5 crystals, then an empty level with no price that
            // leaves the item maxed.
            StoreItem luck = new StoreItem("LUCK", XElement.Parse("<item><level price='100' currency='gold'/><level price='5' currency='crystals'/><level/></item>"));
            PlayerData.m_currencyGold = 150;
            PlayerData.m_currencyCrystals = 4;
            // 150 gold pays level 0: gold drops to 50, luck becomes 1, and the success and stat
            // upgrade events fire.
            Assert.True(luck.Buy());
            Assert.Equal(50, PlayerData.m_currencyGold);
            Assert.Equal(1, PlayerData.m_luckLevel);
            Assert.True(success);
            Assert.Equal(UpgradeStat.LUCK, stat);

            // Level 1 costs 5 crystals. With 4 the buy fails and takes nothing; with 5 it
            // succeeds, leaving 0 crystals and luck at 2.
            Assert.False(luck.Buy());
            Assert.Equal(4, PlayerData.m_currencyCrystals);
            PlayerData.m_currencyCrystals = 5;
            Assert.True(luck.Buy());
            Assert.Equal(0, PlayerData.m_currencyCrystals);
            Assert.Equal(2, PlayerData.m_luckLevel);
            // At the priceless last level Buy returns false and the level stays 2.
            Assert.False(luck.Buy());
            Assert.Equal(2, PlayerData.m_luckLevel);

            // A real-money level only starts a transaction. Buy returns true each time and raises
            // the starting event with the android_store_id, but the item level and both currencies
            // stay put.
            StoreItem pack = new StoreItem("CRYSTAL_PACK", XElement.Parse("<item><level price='0.99' currency='real_money' android_store_id='pack'/></item>"));
            Assert.True(pack.Buy());
            Assert.True(pack.Buy());
            Assert.Equal("pack", started);
            Assert.Equal(0, pack.currentLevel);
            Assert.Equal(0, PlayerData.m_currencyCrystals);
            Assert.Equal(50, PlayerData.m_currencyGold);
        });
    }

    [Theory]
    [InlineData("C:4", true, 300, 6, true)]
    [InlineData("G:100", true, 200, 10, false)]
    [InlineData("C:11", false, 300, 10, false)]
    [InlineData("G:301", false, 300, 10, false)]
    public void DoTransactionSpendsWhatIsAffordableAndSavesCrystalSpends(string price, bool done, int gold, int crystals, bool saved)
    {
        // The inline data goes through Isolated.Run as an object array, since a static lambda
        // cannot capture the method's parameters.
        Isolated.Run(static args =>
        {
            using Game game = Game.ToMainMenu();
            string file = Path.Combine(game.dataPath, "user.bin");
            // The save file is deleted first, so its existence afterwards shows whether
            // DoTransaction saved.
            File.Delete(file);
            PlayerData.m_currencyGold = 300;
            PlayerData.m_currencyCrystals = 10;
            // From 300 gold and 10 crystals: C:4 spends down to 6 crystals and saves, and G:100
            // spends down to 200 gold without saving. C:11 and G:301 exceed the balance, so they
            // return false and change nothing.
            Assert.Equal((bool)args[1], PlayerData.DoTransaction(new PriceTag((string)args[0])));
            Assert.Equal((int)args[2], PlayerData.m_currencyGold);
            Assert.Equal((int)args[3], PlayerData.m_currencyCrystals);
            Assert.Equal((bool)args[4], File.Exists(file));
        }, new object[] { price, done, gold, crystals, saved });
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingAndOnlyATestsOwnCompletionPays()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            StoreManagerBase store = GameManager.instance.m_storeManager;
            bool? success = null;
            EventManager.OnStoreCrystalsTransactionComplete += (id, title, price, currency, ok, message, source) => success = ok;

            int crystals = PlayerData.m_currencyCrystals;
            // Right after Refresh the store is not ready, so Purchase returns false without
            // calling billing; 0.1 s later it is ready.
            store.Refresh();
            Assert.False(store.Purchase("crystals_pack_1"));
            Assert.DoesNotContain("purchaseProduct", game.log);
            game.Do("wait 0.1");

            // Purchase then enters PURCHASING. Billing's refusal arrives within 0.1 s as a failed
            // completion that grants nothing and logs no real transaction, and the store is ready
            // again.
            Assert.True(store.Purchase("crystals_pack_1"));
            Assert.Equal(StoreManagerBase.State.PURCHASING, store.state);
            game.Do("wait 0.1");
            Assert.False(success);
            Assert.Equal(crystals, PlayerData.m_currencyCrystals);
            Assert.DoesNotContain("[BI] REAL_TRANSACTION", game.log);
            Assert.True(store.IsReady());

            store.Purchase("crystals_pack_1");
            // CompletePurchaseForTest makes the pending purchase succeed: crystals_pack_1 adds 50
            // crystals, counts one real-money purchase and logs the real transaction.
            GoogleIAB.CompletePurchaseForTest("crystals_pack_1");
            game.Do("wait 0.1");
            Assert.True(success);
            Assert.Equal(crystals + 50, PlayerData.m_currencyCrystals);
            Assert.Equal(1, PlayerData.m_realMoneyPurchasesCount);
            Assert.Contains("[BI] REAL_TRANSACTION {", game.log);
        });
    }

    [Theory]
    [InlineData(23, 2, false, false, 1)]
    [InlineData(25, 2, false, true, 3)]
    [InlineData(50, 2, false, true, 1)]
    [InlineData(30, 5, false, true, 5)]
    [InlineData(1, 2, true, true, 3)]
    public void DailyBonusStreakGrowsWithinTwoDelaysAndResetsAfter(int hoursAgo, int days, bool secondOpening, bool due, int daysAfter)
    {
        Isolated.Run(static args =>
        {
            using Game game = Game.ToMainMenu();
            MiniGameManager bonus = UnityEngine.Object.FindObjectOfType<MiniGameManager>();
            // 23 hours is not yet due and leaves the streak at 1 after playing, while 25 hours is
            // due and grows it from 2 to 3. 50 hours, past two delays, resets it to 1. 30 hours
            // with 5 days stays at 5. A second opening makes a 1 hour old claim due and grows it
            // from 2 to 3.
            PlayerData.m_lastScratchCardDate = HoursAgo((int)args[0]);
            PlayerData.m_bonusDays = (int)args[1];
            PlayerData.m_secondOpening = (bool)args[2];
            int gold = PlayerData.m_currencyGold;
            Assert.Equal((bool)args[3], bonus.CheckGameConditions());

            // In every row PlayMiniGame pays the gold for the day count held before it ran, and
            // afterwards the bonus is no longer due.
            bonus.PlayMiniGame();
            Assert.Equal((int)args[4], PlayerData.m_bonusDays);
            Assert.Equal(gold + bonus.GetBonusForDay((int)args[1]).goldBonus, PlayerData.m_currencyGold);
            Assert.False(bonus.CheckGameConditions());
        }, new object[] { hoursAgo, days, secondOpening, due, daysAfter });
    }

    [Fact]
    public void PromotionSelectionTakesTheBestAvailableWithinSegmentDatesHistoryAndSession()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            PromotionsManager promotions = GameManager.instance.m_promotionsManager;
            // Each promotion gets a min_session_count condition with a minimum of 0, which any
            // count meets, so only segment, dates, history and session decide.
            Func<string, string, string, Promotion> add = (id, attributes, end) =>
            {
                Promotion promotion = new GameObject(id).AddComponent<Promotion>();
                promotion.Init(XElement.Parse("<promotion id='" + id + "' type='REWARD' item_type='GOLD' item_amount='1' start_date='2014-01-01' end_date='" + end + "' " + attributes
                    + "><conditions><condition type='min_session_count' id='1' min='0'/></conditions></promotion>"));
                return promotion;
            };
            // Priorities: low 1 and high 5; other_segment 9, but in a segment the player is not
            // in; ended 8, with an end date in the past; once 7, usable a single time.
            add("low", "segment_id='all' priority='1' max_per_day='1' multiple_usage='true'", "2030-01-01");
            Promotion high = add("high", "segment_id='all' priority='5' max_per_day='2' multiple_usage='true'", "2030-01-01");
            add("other_segment", "segment_id='payers' priority='9'", "2030-01-01");
            add("ended", "segment_id='all' priority='8'", "2014-02-01");
            Promotion once = add("once", "segment_id='all' priority='7' multiple_usage='false'", "2030-01-01");

            // The best eligible is once at priority 7; a second call in the same session returns
            // null.
            Assert.Equal("once", promotions.GetPromotion().id);
            Assert.Null(promotions.GetPromotion());
            // After a new session and a use of once, high leads. After high is used twice, its
            // max_per_day, low is next.
            EventManager.RaiseOnSessionTimeout();
            once.PerformAction();
            Assert.Equal("high", promotions.GetPromotion().id);
            EventManager.RaiseOnSessionTimeout();
            high.PerformAction();
            high.PerformAction();
            Assert.Equal("low", promotions.GetPromotion().id);
            EventManager.RaiseOnSessionTimeout();
            // Moving high's last use to yesterday frees its daily limit, so it leads again.
            PlayerData.m_promotionsHistory["high"].date = DateTime.Now.AddDays(-1).ToString("yyyy-MM-d");
            Assert.Equal("high", promotions.GetPromotion().id);
        });
    }
}
