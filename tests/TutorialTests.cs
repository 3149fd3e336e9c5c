/*
 * Plays tutorial battles through the Game harness and checks each lesson's message label, OK
 * button, time scale, input and tutorial flag, plus the analytics lines logged when lessons close.
 * ToBattle opens a new profile's main menu and enters a battle. Battle looks up the live
 * BattleManager on each access, and Shown builds the label line game.Screen() prints. The last
 * test drives a TutorialTriggerTap directly through input, reset and pause events.
 */
using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>The main menu of a new profile, then battle n entered as the map's node does.</summary>
    static Game ToBattle(int battle)
    {
        // The caller owns the returned Game and disposes it with using.
        Game game = Game.ToMainMenu();
        GameManager.instance.EnterGameScene(battle);
        return game;
    }

    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    static string Shown(string text) { return "label TutorialMessageLabel: \"" + text + "\""; }

    const string OkButton = "button+sprite TutorialButton";

    [Fact]
    public void TheFirstBattleShowsTheTapLessonSlowedThenAnOkLessonStopsTimeAndInput()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            // At 3.7 s the tap lesson is up without an OK button: time runs at 0.25 and input
            // stays on so the player can tap.
            game.Do("wait 3.7");
            string screen = game.Screen();
            Assert.Contains(Shown("Tap an enemy to fire the ballista!"), screen);
            Assert.DoesNotContain(OkButton, screen);
            Assert.Equal(0.25f, Time.timeScale);
            Assert.True(Battle.m_tutorial);
            Assert.True(Battle.m_player.m_input_active);

            // A tap at 683,400 completes the lesson and restores full speed. 3 s later the mana
            // lesson needs OK, so time stops and input is off.
            game.Do("tap 683 400\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            game.Do("wait 3");
            screen = game.Screen();
            Assert.Contains(Shown("Every enemy you defeat fills your mana bar."), screen);
            Assert.Contains(OkButton, screen);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Battle.m_player.m_input_active);
        });
    }

    [Fact]
    public void ClosingTheLightningLessonsByOkLightningAndEscapeRunsTheirCommandsAndGivesTimeBack()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(2);
            string waves = "";
            // Collects started wave ids so the assert can check that wave 3 had started when the
            // big wave lesson shows.
            EventManager.OnWaveStarted += id => waves += id + " ";
            game.Do("wait 30");
            string screen = game.Screen();
            Assert.Contains(Shown("A big wave is coming. Get ready to use lightning!"), screen);
            Assert.EndsWith("3 ", waves);
            Assert.Equal(Battle.m_player.m_weapon_lightning.m_base_ammo, Battle.m_player.m_weapon_lightning.m_ammo);

            // OK leads to the hold lesson, which slows time and keeps input on; holding for 1.5 s
            // completes it.
            game.Do("click TutorialButton\nwait 0.1");
            Assert.Contains(Shown("Press and hold on the field to call down lightning. Drag to move it."), game.Screen());
            Assert.Equal(0.25f, Time.timeScale);
            Assert.True(Battle.m_player.m_input_active);
            game.Do("hold 683 400 1.5\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            game.Do("wait 3");
            Assert.Contains(Shown("Well done! Lightning recharges slowly over time."), game.Screen());
            // Escape closes the well done lesson: time and input come back, the tutorial flag
            // turns off and the close is logged.
            game.Do("key Escape\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Battle.m_player.m_input_active);
            Assert.False(Battle.m_tutorial);
            Assert.Contains("logEvent Tut Lightning #3", game.log);
        });
    }

    [Fact]
    public void TheBuyLightningLessonPointsAtTheButtonWhichRefillsLightningAndMovesOn()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(3);
            // At 2.6 s the buy lesson points an arrow at the button while lightning ammo is below
            // its base.
            game.Do("wait 2.6");
            string screen = game.Screen();
            Assert.Contains(Shown("Out of lightning? Tap the lightning button to refill it with crystals."), screen);
            Assert.Contains("sprite LightningTutorialBuyButtonArrow", screen);
            Assert.True(Battle.m_player.m_weapon_lightning.m_ammo < Battle.m_player.m_weapon_lightning.m_base_ammo);

            // The click refills ammo to base, removes the arrow and moves on to a lesson that OK
            // closes.
            game.Do("click BuyLightningButton\nwait 0.1");
            screen = game.Screen();
            Assert.Equal(Battle.m_player.m_weapon_lightning.m_base_ammo, Battle.m_player.m_weapon_lightning.m_ammo);
            Assert.DoesNotContain("LightningTutorialBuyButtonArrow", screen);
            Assert.Contains(Shown("Your lightning is full again. Use it well!"), screen);
            Assert.Contains(OkButton, screen);
            game.Do("click TutorialButton\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Contains("logEvent Tut Buy lightning #2", game.log);
        });
    }

    [Fact]
    public void AtLevelThreeTheFireLessonFillsManaAndAnElementChangeClosesItThenTheWaitingTapLessonShows()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // At level 3 battle 1 opens with the fire lesson, and the ground weapon's ammo equals
            // its first base value.
            PlayerData.m_playerLevel = 3;
            GameManager.instance.EnterGameScene(1);
            game.Do("wait 3.7");
            Assert.Contains(Shown("You can now use Fire magic! Tap the Fire button to switch to it."), game.Screen());
            Assert.Equal(Battle.m_player.m_weapon_ground.m_baseAmmo[0], Battle.m_player.m_weapon_ground.ammo);
            // Choosing the ice element counts as an element change, which closes the fire lesson
            // so the waiting tap lesson shows.
            game.Do("click IceElementalButton\nwait 0.1");
            Assert.Contains(Shown("Tap an enemy to fire the ballista!"), game.Screen());
        });
    }

    [Fact]
    public void SwitchedOffTutorialsHideTheMessageAndShowNoMore()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            game.Do("wait 3.7");
            Assert.Contains("TutorialMessageLabel", game.Screen());
            // Disabling mid-lesson clears the tutorial flag and restores time; a tap and 4 s bring
            // no further lesson.
            EventManager.RaiseOnDisableTutorials();
            Assert.False(Battle.m_tutorial);
            Assert.Equal(1f, Time.timeScale);
            game.Do("tap 683 400\nwait 4");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
        });
    }

    [Fact]
    public void AReplayedBeatenBattleShowsNoLesson()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // With battle 4 current, battle 3 counts as beaten: no lesson shows in 5 s, and buying
            // lightning takes 5 crystals.
            PlayerData.m_currentBattle = 4;
            GameManager.instance.EnterGameScene(3);
            game.Do("wait 5");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            int crystals = PlayerData.m_currencyCrystals;
            game.Do("click BuyLightningButton");
            Assert.Equal(crystals - 5, PlayerData.m_currencyCrystals);
        });
    }

    [Fact]
    public void LeavingABattleFromThePauseMenuLeavesNoTriggerPausedIntoTheNext()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(3);
            // ButtonQuit is clicked twice on the way out. Re-entering battle 3 must show its
            // lesson at the same 2.6 s, so no trigger stayed paused from the first visit.
            game.Do("wait 1.5\nclick PauseButton\nclick ButtonQuit\nclick ButtonQuit\nwait 1");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            GameManager.instance.EnterGameScene(3);
            game.Do("wait 2.6");
            Assert.Contains(Shown("Out of lightning? Tap the lightning button to refill it with crystals."), game.Screen());
        });
    }

    [Fact]
    public void ATriggerFiresOnlyWhileActiveAfterItsDelayInRealTimeAndNotWhilePaused()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.Start();
            TutorialTriggerTap trigger = new GameObject("Trigger").AddComponent<TutorialTriggerTap>();
            int fired = 0;
            trigger.OnTriggerFired += t => { fired++; t.Deactivate(); };
            // Input before Activate is ignored. The first input after it fires, and the handler
            // deactivates the trigger so the next input is ignored. Activating again alone does
            // not re-arm a fired trigger; the reset event below does.
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            trigger.Activate();
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            trigger.Activate();
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            Assert.Equal(1, fired);

            EventManager.RaiseOnResetTutorialTriggers();
            // With time scale 0 and a 1 s delay, the trigger fires between 0.9 and 1.1 s, so the
            // delay runs on real time.
            trigger.m_delay = 1;
            Time.timeScale = 0;
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            game.Do("wait 0.9");
            Assert.Equal(1, fired);
            game.Do("wait 0.2");
            Assert.Equal(2, fired);

            EventManager.RaiseOnResetTutorialTriggers();
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            game.Do("wait 0.5");
            // A pause after 0.5 s holds the delay: 2 paused seconds do not count, and it fires
            // between 0.9 and 1.1 s of unpaused time.
            EventManager.RaiseOnGamePaused(true);
            game.Do("wait 2");
            Assert.Equal(2, fired);
            EventManager.RaiseOnGamePaused(false);
            game.Do("wait 0.4");
            Assert.Equal(2, fired);
            game.Do("wait 0.2");
            Assert.Equal(3, fired);

            // A delayed trigger whose listener leaves it be fires once, not on every later frame.
            TutorialTriggerTap delayed = new GameObject("Delayed").AddComponent<TutorialTriggerTap>();
            int late = 0;
            delayed.OnTriggerFired += t => late++;
            // A 0.5 s delay and a 1 s wait leave half a second of frames after the firing in which
            // a repeat would show.
            delayed.m_delay = 0.5f;
            delayed.Activate();
            EventManager.RaiseOnInputOneVector(Vector3.zero);
            game.Do("wait 1");
            Assert.Equal(1, late);
        });
    }
}
