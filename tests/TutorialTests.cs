using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>The main menu of a new profile, then battle n entered as the map's node does.</summary>
    static Game ToBattle(int battle)
    {
        Game game = Game.ToMainMenu();
        GameManager.instance.EnterGameScene(battle);
        return game;
    }

    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    static string Shown(string text) { return "label TutorialMessageLabel: \"" + text + "\""; }

    const string OkButton = "button+sprite TutorialButton";

    [Fact]
    public void TheFirstWaveShowsTheTapLessonSlowedThenTheManaLessonStopsTimeAndInput()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
            game.Do("wait 3.7");
            string screen = game.Screen();
            Assert.Contains(Shown("Tap an enemy to fire the ballista!"), screen);
            Assert.DoesNotContain(OkButton, screen);
            Assert.Equal(0.25f, Time.timeScale);
            Assert.True(Battle.m_tutorial);
            Assert.True(Battle.m_player.m_input_active);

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
            EventManager.OnWaveStarted += id => waves += id + " ";
            game.Do("wait 30");
            string screen = game.Screen();
            Assert.Contains(Shown("A big wave is coming. Get ready to use lightning!"), screen);
            Assert.EndsWith("3 ", waves);
            Assert.Equal(Battle.m_player.m_weapon_lightning.m_base_ammo, Battle.m_player.m_weapon_lightning.m_ammo);

            game.Do("click TutorialButton\nwait 0.1");
            Assert.Contains(Shown("Press and hold on the field to call down lightning. Drag to move it."), game.Screen());
            Assert.Equal(0.25f, Time.timeScale);
            Assert.True(Battle.m_player.m_input_active);
            game.Do("hold 683 400 1.5\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            game.Do("wait 3");
            Assert.Contains(Shown("Well done! Lightning recharges slowly over time."), game.Screen());
            game.Do("key Escape\nwait 0.1");
            Assert.DoesNotContain("TutorialMessageLabel", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Battle.m_player.m_input_active);
            Assert.False(Battle.m_tutorial);
            Assert.Contains("logEvent Tut Lightning #3", game.log);
        });
    }
}
