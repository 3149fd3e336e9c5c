/*
 * Switches to the ScreenPrepare screen when a level finishes loading, and only listens for that
 * event while this screen is enabled.
 */
using UnityEngine;

public class ScreenLoading : MenuScreen
{
    public override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnLevelLoaded += HandleLevelLoaded;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnLevelLoaded -= HandleLevelLoaded;
    }

    private void HandleLevelLoaded(BattleManager level)
    {
        m_menuManager.SetScreen("ScreenPrepare", level.name, true);
    }
}
