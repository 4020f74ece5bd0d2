/*
 * Checks the client's link to the game server on every physics step. The first time the link is
 * seen, it moves the battle to the waiting state. Later, if the link and any local server are gone
 * during waiting, ready or playing, it reacts once: an ordinary drop warns and loads the menu,
 * while any other removeMatchType exits the arena.
 */
using Barebones.MasterServer;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerNetworkState : MonoBehaviour
{
    private static PlayerNetworkState pIns; public static PlayerNetworkState ins()
    {
        if (pIns == null) pIns = (PlayerNetworkState)FindObjectOfType(typeof(PlayerNetworkState));
        return pIns;
    }

    bool active;
    bool isConnected;

    private void Awake()
    {
        if (pIns == null) pIns = this;        
    }
    void OnEnable()
    {
        active = true;
        BattleSetup.ins().removeMatchType = RemoveMatchType.normal;
    }

    void FixedUpdate ()
    {
        // isConnected never resets, so the waiting state is set only on the first detected
        // connection.
        if (NetGameServer.ins().IsClientConnected() && !isConnected)
        {
            BattleSetup.ins().GameState = GAMESTATES.GAMESTATE_WAITING;
            isConnected = true;
        }
        if (NetGameServer.ins() && active)
        {                        
            if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_WAITING || BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_READY || BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING)
            {
                // Counts as lost only when there is no client connection, no active local server
                // and no matchmaker; GameServerDisconnected then clears active so this fires once
                // per enable.
                if (!NetGameServer.ins().IsClientConnected() && !NetworkServer.active && NetGameServer.ins().matchMaker == null)
                {
                    GameServerDisconnected();
                }
            }
        }
    }
    
    public void GameServerDisconnected()
    {
        active = false;
        // OnEnable sets removeMatchType to normal, so only that value gets the warning and the
        // menu; any other value goes straight to ExitArena.
        if (BattleSetup.ins().removeMatchType == RemoveMatchType.normal)
        {
            Debug.Log("Disconnected with GameServer");
            WarningUI.Ins().BoxWarningMessage("[GameServerDisconnected] 與GServer連線中斷, 請確認您的網路連線狀況", WarningUI.ButtonsOption.OkOnly);
            OptionSetting.ins().LoadMenu(false, BattleState.PVE);
            SceneTransition.ins.CloseArenaSearchingPanel();
        }
        else
        {
            SceneTransition.ins.ExitArena();
        }
    }
}
