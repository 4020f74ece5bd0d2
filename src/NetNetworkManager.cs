using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetNetworkManager : NetworkManager
{
    public static int pi = -1;
    
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        Debug.Log("NetNetworkManager + OnServerAddPlayer");
        SpawnPlayer(conn, "Player", "carrot");
    }

    //Player 생성함
    public static NetPlayerController SpawnPlayer( NetworkConnection connection, string playerName, string weaponSprite, Transform position = null)
    {
#if UNITY_EDITOR
        Debug.Log("NetNetworkManager + SpawnPlayer");
#endif
        NetPlayerController player = Instantiate(Resources.Load<NetPlayerController>("LocalNet/NetPlayer"));

        //transform player into spawn position
        if (position == null)
        {
            player.transform.localPosition = Vector3.zero;
        }
        else
        {
            player.transform.position = position.position;
        }

        //Tada! Instantiate the player!
        pi++;
        Debug.Log("i = " + pi);
        NetworkServer.AddPlayerForConnection(connection, player.gameObject, 0);
        

        return player;
    }

    public void DisconnectAllPlayers()
    {
        //Get all Net Players
        NetPlayerController[] players = FindObjectsOfType<NetPlayerController>();

        foreach(var player in players)
        {
            player.connectionToClient.Disconnect();
        }
    }
}
