using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel over the screen while an arena match is looked for (SceneTransition.loadArenaPanel).
/// Its cancel button gives up the search and returns to the menu. When no opponent is found in
/// botWaitTime seconds, the player goes to fight the bot.
/// </summary>
public class LoadArenaPanel : MonoBehaviour
{
    public Button btn_Cancel;
    /// <summary>The player gave up the search; the joining loops stop waiting on it.</summary>
    [HideInInspector]
    public bool isPressCancel;
    [HideInInspector]
    public BattleState battleState;
    /// <summary>Seconds the search waits for an opponent before the arena is asked for the bot.</summary>
    public float botWaitTime = 10f;

    public void Open(BattleState battleState)
    {
        this.battleState = battleState;
        isPressCancel = false;
        btn_Cancel.interactable = true;
        gameObject.SetActive(true);
        StartCoroutine(WaitForOpponent());
    }

    /// <summary>
    /// The panel closes when the fight starts, which ends the wait; otherwise the arena is asked to
    /// let the player fight the bot (MSFServerManager.TryToFightBot).
    /// </summary>
    IEnumerator WaitForOpponent()
    {
        yield return new WaitForSeconds(botWaitTime);
        if (!isPressCancel && MSFServerManager.ins() != null)
            MSFServerManager.ins().TryToFightBot();
    }

    public void OnClickCancel()
    {
        btn_Cancel.interactable = false;
        ToMenu(RemoveMatchType.cancel);
    }

    /// <summary>
    /// Ends the search: the arena is told why the player leaves (the reason also tells the game
    /// server's disconnect handler not to warn for a cancel), the connection to the game server is
    /// closed and the menu is loaded.
    /// </summary>
    public void ToMenu(RemoveMatchType type)
    {
        isPressCancel = true;
        if (BattleSetup.ins() != null)
            BattleSetup.ins().removeMatchType = type;
        if (MSFServerManager.ins() != null)
        {
            MSFServerManager.ins().CancelSearch();
            MSFServerManager.ins().ClientDisconnect();
        }
        SceneTransition.ins.ExitArena();
    }
}
