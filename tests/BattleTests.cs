using System;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>The main menu, then battle n entered as the map's node does.</summary>
    static Game ToBattle(int battle)
    {
        Game game = Game.ToMainMenu();
        GameManager.instance.EnterGameScene(battle);
        return game;
    }

    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    [Fact]
    public void BattleStartSlidesTheHudInShowsTheBannerAndGoesActiveAfterTwoSeconds()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToBattle(1);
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
}
