/*
 * Drives whole battles through the game's scripted host. Each test runs inside Isolated.Run and
 * opens the game with Game.ToMainMenu. It then enters a battle and advances time and input with
 * game.Do commands (wait, tap, hold, swipe, click, key). Last, it checks battle state, static
 * PlayerData fields and the text of game.Screen(). Battle and Player look the live BattleManager
 * up on each use, Nearest and Pixels turn the enemy closest to the wall into screen coordinates
 * for touch commands, and Until steps time in 0.1 s slices until a condition holds. Some tests
 * subscribe to EventManager events to record what was raised, and several set PlayerData or
 * settings fields directly to reach a case quickly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>The main menu, then battle n entered as the map's node does.</summary>
    static Game ToBattle(int battle)
    {
        Game game = Game.ToMainMenu();
        GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
        GameManager.instance.EnterGameScene(battle);
        return game;
    }

    /// <summary>
    /// FindObjectOfType runs again on every access, so after another EnterGameScene this returns
    /// whichever BattleManager is then present; Player goes through it too.
    /// </summary>
    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    static PlayerManager Player { get { return Battle.m_player; } }

    /// <summary>The live enemy nearest the wall.</summary>
    static EnemyEntity Nearest()
    {
        // Returns null when no enemy with hitpoints above zero remains, and the win loop relies on
        // that to wait instead of tapping. Because the comparison is strict, ties keep the enemy
        // that comes first in the list.
        EnemyEntity nearest = null;
        foreach (EnemyEntity enemy in Battle.m_spawner.m_enemies)
            if (enemy.m_hitpoints > 0f && (nearest == null || enemy.transform.position.z < nearest.transform.position.z))
                nearest = enemy;
        return nearest;
    }

    /// <summary>The screen pixels "X Y" of a field point, for the host's tap, hold and swipe.</summary>
    static string Pixels(Vector3 point)
    {
        // WorldToScreenPoint gives fractional pixels; they are rounded and joined with a space so
        // the string fits straight into a tap, hold or swipe command.
        Vector3 screen = Camera.main.WorldToScreenPoint(point);
        return Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y);
    }

    static void Until(Game game, Func<bool> done)
    {
        // At most 3000 steps of 0.1 s, about 300 seconds of game time. The condition is checked
        // before each wait, and the final assert fails the test if it never came true.
        for (int i = 0; i < 3000 && !done(); i++)
            game.Do("wait 0.1");
        Assert.True(done());
    }

    [Fact]
    public void BattleStartSlidesTheHudInShowsTheBannerAndGoesActiveAfterTwoSeconds()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            // At 0.6 s the battle is still in its pre-start state with the day_start sound and
            // only the first arena. The further 2 s take it into ACTIVE with looping music and the
            // starting 100 health and 350 gold.
            game.Do("wait 0.6");
            string screen = game.Screen();
            Assert.StartsWith("ScreenGame", screen);
            Assert.Contains("label BattleIndexFrontLabel: \"Battle 1\"", screen);
            Assert.Contains("Playing: day_start on Level", screen);
            Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_START, Battle.State);
            Assert.NotNull(GameObject.Find("Arena1"));
            Assert.Null(GameObject.Find("Arena2"));
            game.Do("wait 2");
            screen = game.Screen();
            Assert.Equal(BattleManager.BattleState.ACTIVE, Battle.State);
            Assert.Contains("Playing: music_game (loop) on MusicManager", screen);
            Assert.Contains("label LabelHealth: \"100\"", screen);
            Assert.Contains("label LabelGold: \"350\"", screen);
            Assert.DoesNotContain("Exception", game.log);
        });
    }

    [Fact]
    public void WavesSpawnEnemiesOnFreeCellsThatWalkToTheWallAndDamageIt()
    {
        Isolated.Run(static () =>
        {
            List<string> waves = new List<string>();
            EventManager.OnWaveStarted += waves.Add;
            using Game game = ToBattle(1);
            game.Do("wait 4");
            List<EnemyEntity> enemies = Battle.m_spawner.m_enemies;
            Assert.NotEmpty(enemies);
            // Wave ids arrive as strings; the first wave started must be "1".
            Assert.Equal("1", waves[0]);
            Assert.True(PlayerData.AlreadySpawned(1));
            // Each enemy's grid cell (x and y of m_position) goes into a set. The set holding as
            // many entries as the list means no two enemies share a cell.
            Assert.Equal(enemies.Count, new HashSet<Vector2>(enemies.ConvertAll(e => new Vector2(e.m_position.x, e.m_position.y))).Count);
            EnemyEntity enemy = enemies[0];
            // Enemies walk toward lower z, so 5 seconds later the first one's z must have dropped.
            float z = enemy.transform.position.z;
            game.Do("wait 5");
            Assert.True(enemy.transform.position.z < z);
            // Waits for the first hit on the wall, then checks that the HUD shows the same health
            // and that the day's damage counter equals what the wall lost from 100.
            Until(game, () => Player.m_player_wall.m_currentHealth < 100);
            Assert.Contains("label LabelHealth: \"" + Player.m_player_wall.m_currentHealth + "\"", game.Screen());
            Assert.Equal(100 - Player.m_player_wall.m_currentHealth, Battle.m_dayDamageTaken);
        });
    }

    [Fact]
    public void ATapOnAnEnemyShootsTheBallistaAndTheKillPaysScoreXpAndGold()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            game.Do("wait 6");
            EnemyEntity enemy = Nearest();
            // Right after the tap the ballista is reloading. 1.2 s later the enemy must be dead
            // and the ballista ready again.
            game.Do("tap " + Pixels(enemy.transform.position));
            Assert.False(Player.m_weapon_ballista.canShoot);
            game.Do("wait 1.2");
            Assert.True(enemy.m_hitpoints <= 0f);
            // One kill must pay 10 score, 10 battle xp and 5 gold, so the HUD gold goes from the
            // starting 350 to 355.
            Assert.Equal(1, Battle.m_killCount);
            Assert.Equal(10, Battle.m_score);
            Assert.Equal(10, Battle.m_battleXp);
            Assert.Equal(5, Battle.m_dayGoldGain);
            Assert.Contains("label LabelGold: \"355\"", game.Screen());
            Assert.True(Player.m_weapon_ballista.canShoot);
        });
    }

    [Fact]
    public void LightningStrikesWhileHeldAndIsBoughtForCrystalsWhenNotFull()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            // With 10 crystals the first purchase must cost 5 (10 to 5) and leave 100 ammo. The
            // second click, made while still full, costs nothing.
            PlayerData.m_currencyCrystals = 10;
            game.Do("wait 6\nclick BuyLightningButton");
            WeaponLightning lightning = Player.m_weapon_lightning;
            Assert.Equal(100f, lightning.m_ammo);
            Assert.Equal(5, PlayerData.m_currencyCrystals);
            game.Do("click BuyLightningButton");
            Assert.Equal(5, PlayerData.m_currencyCrystals);

            EnemyEntity enemy = Nearest();
            // Holding on the enemy for 2 s must kill it and leave the charge between 70 and 80,
            // mirrored in PlayerData. A further second without holding may add back at most 0.1.
            game.Do("hold " + Pixels(enemy.transform.position) + " 2");
            Assert.True(enemy.m_hitpoints <= 0f);
            Assert.InRange(lightning.m_ammo, 70f, 80f);
            Assert.Equal(lightning.m_ammo, PlayerData.m_lightningAmmo);
            float ammo = lightning.m_ammo;
            game.Do("wait 1");
            Assert.InRange(lightning.m_ammo, ammo, ammo + 0.1f);

            // The first click spends the last 5 crystals, since the lightning is no longer full.
            // The hold at a fixed point drains charge again, and the last click with 0 crystals
            // fails with the no_money sound and the crystal shop's close button on screen.
            game.Do("click BuyLightningButton\nhold 683 400 1.5\nclick BuyLightningButton");
            Assert.Equal(0, PlayerData.m_currencyCrystals);
            Assert.False(lightning.IsFull());
            string screen = game.Screen();
            Assert.Contains("Playing: no_money", screen);
            Assert.Contains("CrystalsPurchaseButtonClose", screen);
        });
    }

    [Fact]
    public void ASwipeCastsTheSelectedElementalPowerWhenManaCoversIt()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Fire is unlocked between opening the menu and entering the battle, so the steps of
            // ToBattle are written out here.
            PlayerData.m_fireUnlocked = true;
            GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
            GameManager.instance.EnterGameScene(1);
            game.Do("wait 5");
            WeaponGround ground = Player.m_weapon_ground;
            float mana = ground.ammo;
            // A full-width swipe early on: mana must not cover the cast, so ammo stays the same
            // (compared to zero decimals) and the red overlay shows on the mana bar.
            game.Do("swipe 100 690 1260 690");
            Assert.Equal(mana, ground.ammo, 0);
            Assert.Contains("sprite ManaBarRedOverlay", game.Screen());

            ground.Fill();
            EnemyEntity enemy = Nearest();
            float speed = enemy.m_base_speed;
            Vector3 at = enemy.transform.position;
            // The swipe is taken as soon as it is long and fast enough: here at its first quarter.
            game.Do("swipe " + Pixels(at + new Vector3(-1f, 0f, 0f)) + " " + Pixels(at + new Vector3(20f, 0f, 0f)));
            // Water is the selected type at this point. After the cast, ammo must lie between 100
            // and 101, and the ice buff must halve the enemy's base speed (compared to two
            // decimals).
            Assert.Equal(GROUND_POWER_TYPE.WATER, ground.currentType);
            Assert.InRange(ground.ammo, 100f, 101f);
            Assert.True(enemy.m_active_buffs.ContainsKey("BUFF_ICE_EFFECT"));
            Assert.Equal(speed * 0.5f, enemy.m_base_speed, 2);

            // The fire button switches the type and the small mana icon. The same kind of swipe on
            // the enemy must then kill it within 2.5 s, with FIRE as its last damage type.
            game.Do("click FireElementalButton");
            Assert.Equal(GROUND_POWER_TYPE.FIRE, ground.currentType);
            Assert.Contains("sprite ManaIcons: mana_fire_small", game.Screen());
            at = enemy.transform.position;
            game.Do("swipe " + Pixels(at + new Vector3(-1f, 0f, 0f)) + " " + Pixels(at + new Vector3(20f, 0f, 0f)) + "\nwait 2.5");
            Assert.True(enemy.m_hitpoints <= 0f);
            Assert.Equal(DamageType.FIRE, enemy.m_last_damage_type);
        });
    }

    [Fact]
    public void ALevelUpToFireUnlockLevelInTheResultsOpensFireForTheNextBattle()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            // Level 2 with 100 total xp, plus 200 battle xp set before the debug end of day, must
            // reach level 3 in the results. At that level earth stays locked.
            PlayerData.m_playerLevel = 2;
            PlayerData.m_playerTotalXp = 100;
            game.Do("wait 3");
            Assert.DoesNotContain("FireElementalButton", game.Screen());
            Battle.m_battleXp = 200;
            EventManager.RaiseOnDebugForceEndDay();
            game.Do("wait 6");
            Assert.Equal(3, PlayerData.m_playerLevel);
            Assert.False(PlayerData.m_earthUnlocked);

            // Battle 2 is entered straight from the results, and its HUD now has the fire button.
            GameManager.instance.EnterGameScene(2);
            game.Do("wait 3\nclick FireElementalButton");
            Assert.Equal(GROUND_POWER_TYPE.FIRE, Player.m_weapon_ground.currentType);
        });
    }

    [Fact]
    public void PickupsPayGoldHealTheWallFillManaAndShieldTheWall()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            game.Do("wait 3");
            // From 100 health, 30 damage followed by the health pickup must leave the wall at 80,
            // with the pickup's icon on screen.
            EventManager.RaiseOnPlayerTakeDamage(30);
            EventManager.RaiseOnEnemyPickup("health");
            game.Do("wait 0.5");
            Assert.Equal(80, Player.m_player_wall.m_currentHealth);
            Assert.Contains("sprite Icon: pickup_health\n", game.Screen());

            // The gold pickup pays 10: 350 + 10 = 360, shown as "+10".
            EventManager.RaiseOnEnemyPickup("gold");
            game.Do("wait 0.1");
            Assert.Equal(360, PlayerData.m_currencyGold);
            Assert.Contains("label Label: \"+10\"", game.Screen());

            float mana = Player.m_weapon_ground.ammo;
            EventManager.RaiseOnEnemyPickup("mana");
            Assert.Equal(mana + 50f, Player.m_weapon_ground.ammo, 1);

            // While the shield is up, 10 damage must leave the wall at 80. After 5 s the same 10
            // damage must take it to 70.
            EventManager.RaiseOnEnemyPickup("shield");
            EventManager.RaiseOnPlayerTakeDamage(10);
            game.Do("wait 0.5");
            Assert.Equal(80, Player.m_player_wall.m_currentHealth);
            Assert.Contains("sprite Shield: pickup_shield_wall", game.Screen());
            game.Do("wait 5");
            EventManager.RaiseOnPlayerTakeDamage(10);
            Assert.Equal(70, Player.m_player_wall.m_currentHealth);
        });
    }

    [Fact]
    public void APickupEffectWithoutAVignetteRunsItsShowToTheEnd()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // An effect built by hand with only an Icon child holding a sprite and an animator,
            // and nothing else. 3 s after Show its sequence must be back at NONE.
            BasePickupOSF effect = new GameObject("OSFPickupPlain").AddComponent<BasePickupOSF>();
            GameObject icon = new GameObject("Icon");
            icon.transform.parent = effect.transform;
            icon.AddComponent<UISprite>();
            icon.AddComponent<UIAnimator>();
            game.Do("wait 0.1");
            effect.Show();
            game.Do("wait 3");
            Assert.Equal(BasePickupOSF.PickupOSFSequence.NONE, effect.m_sequence);
        });
    }

    [Fact]
    public void TappingEveryEnemyWinsTheBattleAfterTheFinalWave()
    {
        Isolated.Run(static () =>
        {
            List<int> finalWaves = new List<int>();
            // Records each final-wave number raised; exactly one, for battle 1, is expected.
            EventManager.OnFinalWave += finalWaves.Add;
            using Game game = ToBattle(1);
            game.Do("wait 3");
            bool finalWaveShown = false, victoryShown = false;
            // Plays the battle out by tapping the nearest enemy whenever the ballista is ready,
            // otherwise waiting 0.1 s. After each step it checks the screen for the final-wave
            // banner and the victory result.
            while (Battle.State != BattleManager.BattleState.IDLE)
            {
                EnemyEntity enemy = Nearest();
                game.Do(enemy != null && Player.m_weapon_ballista.canShoot ? "tap " + Pixels(enemy.transform.position) : "wait 0.1");
                finalWaveShown |= game.Screen().Contains("label FrontLabel: \"Final wave!\"");
                victoryShown |= game.Screen().Contains("label ResultLabel: \"Victory!\"");
            }
            Assert.True(finalWaveShown);
            Assert.True(victoryShown);
            Assert.Equal(new List<int> { 1 }, finalWaves);
            // The wall must still be at 100, the current battle must now be 2, and the history
            // entry and total score must take this battle's scores.
            Assert.Equal(100, Player.m_player_wall.m_currentHealth);
            Assert.Equal(2, PlayerData.m_currentBattle);
            Assert.Equal(Battle.m_battleScore, PlayerData.m_battlesHistory[0].bestScore);
            Assert.Equal(Battle.m_score, PlayerData.m_totalScore);

            // Gold is sampled before the next second. Each level gained meanwhile adds
            // GetGoldBonusForLevel of the level left behind (going from 3 to 5 adds the bonuses of
            // 3 and 4), and the bonus for battle index 0 comes on top.
            int gold = PlayerData.m_currencyGold;
            int level = PlayerData.m_playerLevel;
            game.Do("wait 1");
            Assert.StartsWith("ScreenGameOver", game.Screen());
            for (int i = level; i < PlayerData.m_playerLevel; i++)
                gold += ScoreManager.GetGoldBonusForLevel(i);
            Assert.Equal(gold + ScoreManager.GetGoldBonusForBattle(0), PlayerData.m_currencyGold);
        });
    }

    [Fact]
    public void ALostWallOffersARevivePaidInCrystalsThenTheTimeoutLosesTheBattle()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(2);
            // With 10 crystals the first revive costs 5. The revive counter starts at 10 and keeps
            // counting while timeScale is 0: 10 to 7 after 3.1 s.
            PlayerData.m_currencyCrystals = 10;
            Until(game, () => Battle.State == BattleManager.BattleState.REVIVE);
            string screen = game.Screen();
            Assert.Contains("label RevivePrice: \"5\"", screen);
            Assert.Contains("label ReviveCounter: \"10\"", screen);
            Assert.Equal(0f, Time.timeScale);
            game.Do("wait 3.1");
            Assert.Contains("label ReviveCounter: \"7\"", game.Screen());

            // Reviving spends 5, restores the wall to 100 and resumes the battle. Every enemy on
            // the field afterwards must be at its base hitpoints.
            game.Do("click ReviveButton");
            Assert.Equal(5, PlayerData.m_currencyCrystals);
            Assert.Equal(100, Player.m_player_wall.m_currentHealth);
            Assert.Equal(BattleManager.BattleState.ACTIVE, Battle.State);
            game.Do("wait 0.1");
            Assert.DoesNotContain(Battle.m_spawner.m_enemies, e => e.m_hitpoints < e.m_base_hitpoints);
            // With no crystals and lightning at 50, the buy button opens the crystal shop. Closing
            // it must leave no revive counter and time at normal speed.
            PlayerData.m_currencyCrystals = 0;
            Player.m_weapon_lightning.m_ammo = 50f;
            game.Do("click BuyLightningButton\nclick CrystalsPurchaseButtonClose");
            Assert.DoesNotContain("ReviveCounter", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            PlayerData.m_currencyCrystals = 5;

            // The second revive costs 10, more than the 5 crystals held, so the crystal shop is
            // opened and then closed. Buying crystals_pack_1 gives 5 + 50 = 55, and the counter
            // shows 10 again.
            Until(game, () => Battle.State == BattleManager.BattleState.REVIVE);
            Assert.Contains("label RevivePrice: \"10\"", game.Screen());
            game.Do("click ReviveButton\nwait 0.1");
            GameManager.instance.m_storeManager.Purchase("crystals_pack_1");
            GoogleIAB.CompletePurchaseForTest("crystals_pack_1");
            game.Do("wait 0.1\nclick CrystalsPurchaseButtonClose");
            Assert.Equal(55, PlayerData.m_currencyCrystals);
            Assert.Contains("label ReviveCounter: \"10\"", game.Screen());
            // Letting the counter run out loses the battle with the Defeat result. 2.6 s later
            // lives are 4, the current battle is 1 and the game-over screen is up.
            game.Do("wait 10.1");
            Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_END_LOSE, Battle.State);
            Assert.Contains("label ResultLabel: \"Defeat\"", game.Screen());
            game.Do("wait 2.6");
            Assert.Equal(4, PlayerData.m_currentLives);
            Assert.Equal(1, PlayerData.m_currentBattle);
            Assert.StartsWith("ScreenGameOver", game.Screen());
        });
    }

    [Theory]
    [InlineData("key Escape")]
    [InlineData("click ReviveButtonCancel")]
    [InlineData("")]
    public void DecliningTheReviveOrHavingItDisabledLosesTheBattle(string decline)
    {
        // The lambda is static and can't capture decline, so Run passes it in as an argument. An
        // empty decline turns revives off and sends an empty command; the other two cases decline
        // the offer by key or by button.
        Isolated.Run(static decline =>
        {
            using Game game = ToBattle(2);
            GameSettings.m_reviveEnabled = decline != "";
            // Either state ends the wait, since with revives off the battle goes straight to
            // losing.
            Until(game, () => Battle.State == BattleManager.BattleState.REVIVE || Battle.State == BattleManager.BattleState.IDLE_BEFORE_END_LOSE);
            game.Do(decline);
            Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_END_LOSE, Battle.State);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Playing: game_over on Level", game.Screen());
        }, decline);
    }

    [Fact]
    public void EnemiesTakeDamageInReachDieOnceAndReachingTheWallIsNoKill()
    {
        Isolated.Run(static () =>
        {
            List<DamageType> hits = new List<DamageType>();
            // Records the damage type of every projectile hit raised, so the bomber's explosion
            // can be found later.
            EventManager.OnPlayerProjectileHit += (point, radius, damage, type) => hits.Add(type);
            using Game game = ToBattle(1);
            game.Do("wait 4");
            EnemyEntity first = Battle.m_spawner.m_enemies[0];
            EnemyEntity second = Battle.m_spawner.m_enemies[1];
            // 4 arrow damage, then 10 while invincible that must be ignored, leave 6 hitpoints and
            // no kill yet.
            first.TakeDamage(4f, DamageType.ARROW);
            first.m_is_invincible = true;
            first.TakeDamage(10f, DamageType.ARROW);
            first.m_is_invincible = false;
            Assert.Equal(6f, first.m_hitpoints);
            Assert.Equal(0, Battle.m_killCount);

            // Two hits of radius 0.5 at the first enemy's position. The critical one shows
            // "Critical!", and the pair must count one kill and pay 5 gold (355). The second enemy
            // keeps its 10 hitpoints.
            EventManager.RaiseOnPlayerProjectileHit(first.transform.position, 0.5f, 10f, DamageType.ARROW_CRITICAL);
            EventManager.RaiseOnPlayerProjectileHit(first.transform.position, 0.5f, 10f, DamageType.ARROW);
            game.Do("wait 0.1");
            Assert.Equal(1, Battle.m_killCount);
            Assert.Equal(355, PlayerData.m_currencyGold);
            Assert.Equal(10f, second.m_hitpoints);
            Assert.Contains("label Label: \"Critical!\"", game.Screen());
            // 1.5 s later the dead enemy is no longer alive and has left the spawner's list.
            game.Do("wait 1.5");
            Assert.False(first.m_is_alive);
            Assert.DoesNotContain(first, Battle.m_spawner.m_enemies);

            // REACH_WALL damage takes all the second enemy's hitpoints yet counts no kill, and the
            // wall loses 10.
            second.TakeDamage(second.m_hitpoints, DamageType.REACH_WALL);
            game.Do("wait 1.5");
            Assert.Equal(1, Battle.m_killCount);
            Assert.Equal(90, Player.m_player_wall.m_currentHealth);

            PropertiesManager.LoadEnemyProperties("bomber");
            // The bomber's death is replaced from XML by an explosion with 20 damage, radius 4 and
            // a 0.7 s wait before wave 4 spawns one. It must walk at its base speed, and 10 arrow
            // damage must end with a BOMB_EXPLOSION hit raised.
            PropertiesManager.GetEnemyProperties("bomber").m_death.FromXML(XElement.Parse("<die_explode damage=\"20\" radius=\"4\" damage_wait_time=\"0.7\"/>"));
            Battle.m_spawner.SpawnWaveByID("4");
            Until(game, () => Battle.m_spawner.m_enemies.Exists(e => e.name.StartsWith("Bomber")));
            EnemyEntity bomber = Battle.m_spawner.m_enemies.Find(e => e.name.StartsWith("Bomber"));
            float z = bomber.transform.position.z;
            game.Do("wait 1");
            Assert.True(bomber.transform.position.z < z);
            Assert.Equal(bomber.m_base_speed, bomber.m_speed);
            bomber.TakeDamage(10f, DamageType.ARROW);
            game.Do("wait 1.5");
            Assert.Contains(DamageType.BOMB_EXPLOSION, hits);
            Assert.Equal(0.7f, bomber.m_damage_time);
        });
    }

    [Fact]
    public void TheGridKeepsBlocksInsideAndApartAndItsSearchesAndPathsStepToFreeCells()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            Grid2 one = new Grid2(1, 1), wide = new Grid2(2, 1);
            NavigationGrid.InitializeGrid(new Grid2(7, 7), new Vector3(-3f, 0f, 6f), new Vector3(3f, 0f, 6f), new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f), 0f, 0f);
            NavigationGrid.OccupyGrid(new Grid2(6, 0), one);
            // A wide block at (5,0) must collide with the single block at (6,0), so a 2x1 block at
            // column x covers x and x + 1.
            Assert.False(NavigationGrid.IsGridEmpty(new Grid2(5, 0), wide));
            // A wide block at (6,3) would reach column 7, past the last column 6 of the 7-wide
            // grid, so the nearest free place is (5,3).
            Grid2 cell = new Grid2(6, 3);
            Assert.True(NavigationGrid.GetNearestFree(ref cell, wide));
            Assert.Equal(new Grid2(5, 3), cell);

            Queue<Grid2> path;
            // The expected path from (2,3) lists the steps after the start cell: (1,3), then
            // (0,3). Once (0,1) is occupied, its nearest free cell is the neighbour (1,1).
            Assert.True(NavigationGrid.GetPath(new Grid2(2, 3), new Grid2(0, 1), out path, one));
            Assert.Equal(new[] { new Grid2(1, 3), new Grid2(0, 3) }, path.ToArray());
            NavigationGrid.OccupyGrid(new Grid2(0, 1), one);
            cell = new Grid2(0, 1);
            Assert.True(NavigationGrid.GetNearestFree(ref cell, one));
            Assert.Equal(new Grid2(1, 1), cell);
        });
    }

    [Fact]
    public void WavesAreChosenByDifficultyMandatoryOnceWaitingForRoomAndExclusive()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            List<string> started = new List<string>();
            EventManager.OnWaveStarted += started.Add;
            SpawnManager spawner = new SpawnManager();
            spawner.FromXML(XElement.Parse("<battles><waves><wave>Waves/tutorial/first</wave><wave>Waves/common/legionaries</wave>" +
                                           "<wave>Waves/common/centurion</wave><wave>Waves/common/ufo</wave></waves></battles>"));
            // The spawner is made with new, so run calls its Update itself, once per 0.1 s wait:
            // run(3f) makes 30 steps and run(0.1f) makes one.
            Action<float> run = seconds => { for (int i = 0; i < seconds * 10; i++) { spawner.Update(); game.Do("wait 0.1"); } };

            spawner.SetDifficulty(1, 60f, 0, 10, 1f);
            spawner.EnableSpawning();
            run(0.1f);
            Assert.Equal(new List<string> { "1" }, started);
            // Turning spawning off and on again starts the next wave within one step: "2" follows
            // "1".
            spawner.DisableSpawning();
            spawner.EnableSpawning();
            run(0.1f);
            Assert.Equal("2", started[1]);

            spawner.DisableSpawning();
            // Passing the current enemy count leaves no room, so for 3 s no wave starts and every
            // enqueued wave is a waiting centurion. Raising m_enemies_count_range.max to 20 then
            // lets wave 3 start with a Centurion.
            spawner.SetDifficulty(2, 60f, 0, spawner.m_enemies.Count, 1f);
            spawner.EnableSpawning();
            run(3f);
            Assert.Equal(2, started.Count);
            Assert.True(spawner.m_enqueued_waves.TrueForAll(wave => wave.m_waiting && wave.m_path == "Waves/common/centurion"));
            spawner.m_enemies_count_range.max = 20;
            run(3f);
            Assert.Equal("3", started[2]);
            Assert.Contains(spawner.m_enemies, enemy => enemy.name.StartsWith("Centurion"));

            // After difficulty 3, the loop runs until wave 5 starts (at most 300 steps). The
            // exclusive lock is then on, no wave starts in 6 more seconds, and a Legionary sits in
            // a row y of 2 or less.
            spawner.RaiseDifficulty(3);
            for (int i = 0; i < 300 && !started.Contains("5"); i++)
                run(0.1f);
            int count = started.Count;
            Assert.True(spawner.m_exclusive_lock);
            run(6f);
            Assert.Equal(count, started.Count);
            Assert.Contains(spawner.m_enemies, enemy => enemy.name.StartsWith("Legionary") && enemy.m_position.y <= 2);
        });
    }

    [Fact]
    public void AStreakPaysGoldWhenItLapsesFromItsMinimumLengthOn()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            game.Do("wait 2.6");
            // Spawning is switched off so that only the fake kills below feed the streak.
            EventManager.RaiseOnDebugToggleSpawn(false);
            // Each fake enemy carries only a last damage type and is reported as damaged. The 2.5
            // s wait after each batch lets the streak lapse.
            Action<int, DamageType> kill = (count, type) =>
            {
                for (int i = 0; i < count; i++)
                {
                    EnemyEntity enemy = new GameObject("Fake").AddComponent<EnemyEntity>();
                    enemy.m_last_damage_type = type;
                    EventManager.RaiseOnEnemyTookDamage(enemy);
                }
                game.Do("wait 2.5");
            };
            int gold = PlayerData.m_currencyGold;
            // A streak of 4 arrow kills pays nothing, and the 3 REACH_WALL reports don't lengthen
            // it: the longest streak stays 4.
            kill(4, DamageType.ARROW);
            kill(3, DamageType.REACH_WALL);
            Assert.Equal(gold, PlayerData.m_currencyGold);
            Assert.Equal(4, Battle.m_battleKillStreakMax);

            // At scavenge level 2 a lapsed streak of 6 must pay 36 gold, counted in the day's gold
            // as well.
            PlayerData.m_scavengeLevel = 2;
            kill(6, DamageType.ARROW);
            Assert.Equal(gold + 36, PlayerData.m_currencyGold);
            Assert.Equal(36, Battle.m_dayGoldGain);
            Assert.Equal(6, Battle.m_battleKillStreakMax);
        });
    }

    [Fact]
    public void ManaRechargesFillsAndPaysForCastsAndLightningAmmoDrainsAndRecharges()
    {
        Isolated.Run(static () =>
        {
            List<float> notEnough = new List<float>();
            List<float> used = new List<float>();
            EventManager.OnNotEnoughMana += notEnough.Add;
            EventManager.OnLightningUsed += (ammo, seconds) => used.Add(ammo);
            using Game game = ToBattle(1);
            game.Do("wait 3");
            WeaponGround ground = Player.m_weapon_ground;
            float mana = ground.ammo;
            game.Do("wait 2");
            // Two seconds of recharge must add between 5.5 and 6.5 mana.
            Assert.InRange(ground.ammo - mana, 5.5f, 6.5f);
            PlayerData.m_manaSizeLevel = 1;
            ground.Fill();
            // At mana size level 1 Fill gives 300. Four casts at a point far up the field (z 40)
            // must end at exactly 0 with a single not-enough-mana event.
            Assert.Equal(300f, ground.ammo);
            Vector3 nowhere = new Vector3(0f, 0f, 40f);
            for (int i = 0; i < 4; i++)
                ground.Cast(nowhere, nowhere);
            Assert.Equal(0f, ground.ammo);
            Assert.Single(notEnough);

            WeaponLightning lightning = Player.m_weapon_lightning;
            lightning.Fill();
            Assert.True(lightning.IsFull());
            // Firing for 1 s from full must use about 25: 74 to 76 left, 24 to 26 reported, and
            // saved to PlayerData. 36 s of rest must give back about 2, and 4 s more of firing
            // must empty it with a second used event.
            lightning.Fire(nowhere);
            game.Do("wait 1");
            lightning.StopFire();
            Assert.InRange(lightning.m_ammo, 74f, 76f);
            Assert.Equal(lightning.m_ammo, PlayerData.m_lightningAmmo);
            Assert.InRange(used[0], 24f, 26f);
            float ammo = lightning.m_ammo;
            game.Do("wait 36");
            Assert.InRange(lightning.m_ammo - ammo, 1.9f, 2.1f);
            lightning.Fire(nowhere);
            game.Do("wait 4");
            Assert.InRange(lightning.m_ammo, 0f, 0.1f);
            Assert.Equal(2, used.Count);
        });
    }
}
