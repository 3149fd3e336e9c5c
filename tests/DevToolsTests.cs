/*
 * Drives the development-build debugging tools through host commands: the backquote console and
 * its commands, the in-battle Tools panel, the main menu's debug buttons, and the simulation and
 * bench scenes. Each test runs its body through Isolated.Run, so statics such as PlayerData,
 * Time.timeScale and Console.instance start fresh. DebugMenu starts a development build, and
 * DebugBattle builds on it to put battle 1 under way. Command only types into the console's field,
 * so the console must first be opened with the BackQuote key. Results are read from the game's
 * statics and from the text that Screen returns.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
    /// <summary>The main menu of a development build, where debugging starts on.</summary>
    static Game DebugMenu(string dataPath = null)
    {
        // The variable is set only while the game starts, so only this game sees a development
        // build; the finally clears it even when starting throws.
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            return Game.ToMainMenu(dataPath);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    /// <summary>Debugging on, then battle 1 under way.</summary>
    static Game DebugBattle()
    {
        Game game = DebugMenu();
        GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
        // Enters battle 1 directly, without the map; the three-second wait lets the battle get
        // under way before the caller acts.
        GameManager.instance.EnterGameScene(1);
        game.Do("wait 3");
        return game;
    }

    /// <summary>Types a command into the console's field and sends it with Return.</summary>
    static Game Command(Game game, string command)
    {
        // Sends two host lines, the typed text and then Return; if the console is closed, nothing
        // receives the text.
        return game.Do("type " + command + "\nkey Return");
    }

    /// <summary>
    /// Looked up again on every access rather than kept, so it finds the battle manager of the
    /// current scene, or null when there is none.
    /// </summary>
    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    [Fact]
    public void BackquoteShowsTheConsoleEnterRunsTheTypedCommandAndKeysDropPickups()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugBattle();
            Assert.DoesNotContain("box: Romans", game.Screen());
            // Opening the console shows its box and pauses the game with a time scale of 0;
            // closing it again restores 1.
            game.Do("key BackQuote");
            Assert.Contains("box: Romans 1.1.88", game.Screen());
            Assert.Equal(0f, Time.timeScale);
            Command(game, "goldd 5");
            string screen = game.Screen();
            Assert.Contains("Unknown command - `goldd`", screen);
            // After an unknown command is reported, the field is left empty for the next command.
            Assert.Contains("field: \n", screen);
            game.Do("key BackQuote");
            Assert.Equal(1f, Time.timeScale);
            // The gold is read only after the console is closed; with it open, the E key would go
            // to the console instead of dropping a pickup.
            int gold = PlayerData.m_currencyGold;
            game.Do("key E\nwait 0.5");
            Assert.True(PlayerData.m_currencyGold > gold);
            Assert.Contains("label Label: \"+", game.Screen());
            // Console output is redirected into the game's log, so an exception written there
            // would show up in this check.
            Assert.DoesNotContain("Exception", game.log);
        });
    }

    [Fact]
    public void ToolsOpensTheToolboxInBattleItsButtonsActAndItsReadoutsAreLive()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugBattle();
            // With Splash ON, the tap at 683 400 makes a splash area at that point, which is still
            // on screen after 0.6 seconds.
            game.Do("gui Tools\ngui Splash ON\ntap 683 400\nwait 0.6");
            Assert.Contains("Field: SplashArea at 683 400", game.Screen());
            // Seven buttons are pressed in one batch and each assertion below checks one of them:
            // tScale+ raises the scale from 1 to 1.250, and once Grid ON is pressed its button
            // reads Grid OFF.
            game.Do("gui LVL UP\ngui Life--\ngui tScale+\ngui WATER\ngui Spawners ON\ngui Grid ON\ngui UNLOCK FIRE");
            string screen = game.Screen();
            Assert.Contains("box: Level: 2", screen);
            Assert.Equal(GameSettings.m_maxLives - 1, PlayerData.m_currentLives);
            Assert.Contains("box: TimeScale:1.250", screen);
            Assert.Contains("[FIRE]", screen);
            Assert.Contains("[Grid OFF]", screen);
            Assert.Contains("Field: Locator at 222 717", screen);
            Assert.Contains("button+sprite FireElementalButton", screen);
            // The readout is compared with the spawner's live enemy list, which shows that it
            // follows the current state.
            Assert.Contains("box: Enemies:" + Battle.m_spawner.m_enemies.Count, screen);
            Assert.Contains(" alive", screen);
            game.Do("gui End B\nwait 1");
            // End B ends the battle as a win; after one second the battle is idle, waiting to end.
            Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_END_WIN, Battle.State);
        });
    }

    [Fact]
    public void ZooLevelMakesTheNextBattleFromTheMapBattleZero()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugMenu();
            // Sets the zoo level on the menu, then enters battle 1 from the map; the battle that
            // starts is numbered 0, and the flag is off again afterwards.
            game.Do("click ButtonZooLevel\nwait 3\nclick Button1\nwait 2\nclick ButtonFight\nwait 1");
            Assert.Contains("label BattleIndexFrontLabel: \"Battle 0\"", game.Screen());
            Assert.Equal(0, Battle.m_currentBattle);
            Assert.False(Console.instance.ZooLevel);
        });
    }

    [Fact]
    public void ResetProfileResetsTheSavedProfileAndButtonDebugTurnsTheToolsOffAgain()
    {
        // The folder is made outside both runs so that the second run, a restart, reads the saves
        // left by the first.
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = DebugMenu(data);
            game.Do("key BackQuote");
            Command(game, "add 1000 crystal");
            game.Do("key BackQuote\nclick ButtonResetProfile");
            Assert.Equal(0, PlayerData.m_currencyCrystals);
            // Turning debugging off removes the OnGUI tools and the reset button, while
            // ButtonDebug stays so it can be turned on again.
            game.Do("click ButtonDebug");
            Assert.False(GameManager.DEBUG_ENABLED);
            string screen = game.Screen();
            Assert.DoesNotContain("OnGUI", screen);
            Assert.DoesNotContain("ButtonResetProfile", screen);
            Assert.Contains("ButtonDebug", screen);
        }, data);
        // Statics are fresh here, so these values come from the saved profile: the reset survived,
        // since the 1000 crystals are gone and the level is back to 1.
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.Equal(0, PlayerData.m_currencyCrystals);
            Assert.Equal(1, PlayerData.m_playerLevel);
        }, data);
    }

    [Fact]
    public void SimulationPlaysBattleOneFastInGodModeAndQuittingWritesItsCounts()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugMenu();
            game.Do("click ButtonSimulation\nwait 3");
            // The simulation runs battle 1 at twenty times speed with god mode on.
            Assert.Equal(20f, Time.timeScale);
            Assert.True(Console.instance.m_god_state);
            Assert.Equal(1, Battle.m_currentBattle);
            // Quitting writes Simulation.csv into the data folder; row 1 is day 1 after 1
            // iteration, column 4 holds the average kills, and column 6 lists the enemies,
            // Legionary among them.
            game.Do("wait 10\nquit");
            string[] rows = File.ReadAllLines(Path.Combine(game.dataPath, "Simulation.csv"));
            Assert.StartsWith("Day #,Iterations,Gold (avg),Score (avg),Kills (avg),Max. Killstreak (avg),Enemies,Gold:", rows[0]);
            string[] day = rows[1].Split(',');
            Assert.Equal("1", day[0]);
            Assert.Equal("1", day[1]);
            Assert.True(int.Parse(day[4]) > 0);
            Assert.Contains("Legionary (", day[6]);
        });
    }

    [Fact]
    public void SimulationQuitBeforeItsFirstDayStillWritesTheHeader()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugMenu();
            // Quitting right away, before any day is played, still writes the header row.
            game.Do("click ButtonSimulation\nquit");
            Assert.StartsWith("Day #,Iterations,", File.ReadAllText(Path.Combine(game.dataPath, "Simulation.csv")));
        });
    }

    [Fact]
    public void BenchSceneShowsItsReadoutsAndItsButtonsAddUnits()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.Start(null, "Bench");
            game.Do("wait 1\ngui Add Legionary\ngui Add Centurion");
            string screen = game.Screen();
            Assert.Contains("label: FPS: ", screen);
            Assert.Contains("label: Frame(ms): ", screen);
            Assert.Contains("label: Units: 2", screen);
            // The units' meshes start with no vertices, so Verts reads 0 until the prefab is
            // changed below.
            Assert.Contains("label: Verts: 0", screen);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<MeshFilter>().Length);
            // A mesh of 6 vertices and 6 triangle indices is 2 triangles.
            ((BenchTest)UnityEngine.Object.FindObjectOfType(typeof(BenchTest))).pref_lego.GetComponent<MeshFilter>().vertexCount = 6;
            // Another unit is added after the prefab changes, so the Tris readout has a unit made
            // from the changed prefab to count.
            game.Do("gui Add Legionary");
            Assert.Contains("label: Tris: 2\n", game.Screen());
        });
    }

    // ------------------------------------------------------------------ the console's commands

    [Fact]
    public void AddAndRemoveTakeGoldOrCrystalsByWordOrLetterAndIgnoreOtherWords()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugMenu();
            // Baselines are taken first: 50 - 20 gives +30 gold and 7 - 2 gives +5 crystals, while
            // "diamonds" is neither currency, so that command changes nothing.
            int gold = PlayerData.m_currencyGold, crystals = PlayerData.m_currencyCrystals;
            game.Do("key BackQuote");
            Command(game, "add 50 gold");
            Command(game, "add 7 C");
            Command(game, "remove 20 g");
            Command(game, "remove 2 crystal");
            Command(game, "add 9 diamonds");
            Assert.Equal(gold + 30, PlayerData.m_currencyGold);
            Assert.Equal(crystals + 5, PlayerData.m_currencyCrystals);
        });
    }

    [Fact]
    public void GridCommandsOccupyFreeAndAnswerInTheLog()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugBattle();
            game.Do("key BackQuote");
            // Fills cell 3,4, then asks about it; only the three answers (False, a nearest cell,
            // True) are matched below, in that order, each after its bracketed stamp.
            Command(game, "set 3,4");
            Command(game, "is_empty 3,4");
            Command(game, "nearest 3,4");
            Command(game, "free 3,4");
            Command(game, "is_empty 3,4");
            Command(game, "grid on");
            // The console's grid shows its locator at 1144 102, not at the 222 717 shown by the
            // Tools panel's Grid button.
            Assert.Contains("Field: Locator at 1144 102", game.Screen());
            Command(game, "grid off");
            Assert.DoesNotContain("Field: Locator", game.Screen());
            Assert.Matches(@"\] False\n\[[^\]]*\] Nearest: \d+,\d+\n\[[^\]]*\] True\n", Console.instance.ToString());
        });
    }

    [Fact]
    public void TimescaleGodWordSpawnAndClearAnswerAsWritten()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugBattle();
            game.Do("key BackQuote");
            Command(game, "timescale 0.5");
            Assert.Equal(0.5f, Time.timeScale);
            // The console takes this word as the god command and answers with its line.
            Command(game, "skdqd");
            Assert.Contains("] Feel the power!", Console.instance.ToString());
            Command(game, "spawn Waves/battle2/pickup_single_l_slow");
            // The Spawners panel, reached through Logs and Tools, lists the wave that was started
            // by hand.
            game.Do("gui Logs\ngui Tools\ngui Spawners ON");
            Assert.Contains("] Wave Waves/battle2/pickup_single_l_slow", game.Screen());
            // The panels are closed again before clear, which empties the console's text
            // completely.
            game.Do("gui Tools\ngui Logs");
            Command(game, "clear");
            Assert.Equal(string.Empty, Console.instance.ToString());
        });
    }

    [Fact]
    public void SpawnOffHoldsNewWavesBackAndSpawnOnLetsThemGoAgain()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugBattle();
            game.Do("key BackQuote");
            Command(game, "spawn off");
            game.Do("key BackQuote\ngui Tools\ngui Spawners ON\nwait 1");
            // The history is taken one second after spawning is stopped; fifteen more seconds must
            // leave it unchanged.
            string waves = History(game.Screen());
            game.Do("wait 15");
            Assert.Equal(waves, History(game.Screen()));
            game.Do("gui Tools\nkey BackQuote");
            Command(game, "spawn on");
            game.Do("key BackQuote\ngui Tools\nwait 15");
            // Once spawning is back on, fifteen seconds add new waves to the history.
            Assert.NotEqual(waves, History(game.Screen()));
        });
    }

    /// <summary>The spawners panel's history: the waves started, with their times.</summary>
    static string History(string screen)
    {
        // From the last history box to the next box; if either marker is absent, the index is -1
        // and Substring throws.
        string history = screen.Substring(screen.LastIndexOf("box: ["));
        return history.Substring(0, history.IndexOf("\n  box:"));
    }

    [Fact]
    public void LanguageTakesTheRestOfTheLineSavesAndQuits()
    {
        Isolated.Run(static () =>
        {
            using Game game = DebugMenu();
            game.Do("key BackQuote");
            // The language is the rest of the line, space included; setting it saves the profile
            // and quits the application.
            Command(game, "language Brazilian PT");
            Assert.Equal("Brazilian PT", PlayerData.m_language);
            Assert.True(Engine.quitRequested);
            Assert.Contains("(the application has quit)", game.log);
        });
    }

    [Fact]
    public void SaveWritesTheProfileToTheSaveResourceThatLoadReads()
    {
        Isolated.Run(static () =>
        {
            // Save.xml sits in the game's resources and is shared by every test, so its bytes are
            // restored in the finally even when an assertion fails.
            string file = Path.Combine(Engine.rootPath, "Resources", "Save.xml");
            byte[] shipped = File.ReadAllBytes(file);
            try
            {
                using Game game = DebugBattle();
                // SAVE writes the current gold, removing 100 then lowers it, and LOAD must bring
                // back the saved amount from the file.
                game.Do("gui Tools\ngui SAVE");
                int saved = PlayerData.m_currencyGold;
                game.Do("key BackQuote");
                Command(game, "remove 100 gold");
                game.Do("key BackQuote\ngui LOAD");
                Assert.Equal(saved, PlayerData.m_currencyGold);
                Assert.Contains("<gold sum=\"" + saved + "\" />", File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllBytes(file, shipped);
            }
        });
    }
}
