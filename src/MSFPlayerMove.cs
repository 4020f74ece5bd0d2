/*
 * Implements client-side prediction for a networked player moved by the device's accelerometer. On
 * the local player, each FixedUpdate turns tilt into a PlayerInput, queues it in pendingMoves,
 * replays the queue on top of the last server state to get predictedState, and sends the input to
 * the server. The server applies the same ProcessPlayerInput to the synced state, and the hook on
 * each client drops acknowledged inputs and replays the rest. A separate test path bounces a
 * MyMessage from server to owner when Space is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using mu;
public class MSFPlayerMove : NetworkBehaviour
{
    /// <summary>
    /// Inputs sent to the server but not yet reflected in state, oldest first. It exists only on
    /// the local player, so every other code path checks isLocalPlayer or null first.
    /// </summary>
    private List<PlayerInput> pendingMoves;
    private short MyMsgId = 1000;

    public float iPx = 0;
    public float iPz = 0;
    /// <summary>
    /// The server changes state in CmdMoveOnServer, and clients receive each change through
    /// OnServerStateChanged.
    /// </summary>
    [SyncVar (hook= "OnServerStateChanged")]

    public PlayerState state;
    private PlayerState predictedState;

    void Awake()
    {
        InitState();
    }

    void Start()
    {
        if (isLocalPlayer)
            pendingMoves = new List<PlayerInput>();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        NetworkManager.singleton.client.RegisterHandler(MyMsgId, OnMyMsg);
        if (isServer) return;
        Debug.Log("2 OnStartClient");
    }

    private void InitState()
    {
        state = new PlayerState()
        {
            timestamp = 0,
            position = Vector3.zero,
            rotation = Quaternion.Euler(0, 0, 0),
        };
    }

    void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            var playerInput = GetPlayerInput();
            if (playerInput != null)
            {
                // Adding the input before UpdatePredictedState lets the replay include this step,
                // so the prediction moves on the same frame the command is sent.
                pendingMoves.Add(playerInput);
                UpdatePredictedState();
                CmdMoveOnServer(playerInput);
            }
        }
        SyncState();
    }

    [Command]
    private void CmdMoveOnServer(PlayerInput playerInput)
    {
        state = ProcessPlayerInput(state, playerInput);
    }

    private void SyncState()
    {
        if (isServer)
        {
            transform.localPosition = state.position;
            transform.rotation = state.rotation;
        }
        else
        {

            // The owner follows its own prediction while other clients follow the server's state.
            // Each frame closes 10% of the gap, so a 1-unit offset shrinks to 0.9 and then 0.81.
            PlayerState authorityState = isLocalPlayer ? predictedState : state;
            transform.position = Vector3.Lerp(transform.position, authorityState.position * 1.0f, 0.1f);
            transform.rotation = Quaternion.Lerp(transform.rotation, authorityState.rotation, 0.1f);
        }
    }
    private PlayerInput GetPlayerInput()
    {
        var playerInput = new PlayerInput();
        Vector3 linearAcc = Input.acceleration;
        //機控X
        #region machine fix
        Vector3 dir = GameBattleController.FixAcceleration(linearAcc);
        float x = linearAcc.x;
        float y = dir.y;
        #endregion
        // The cast to sbyte truncates toward zero, so a tilt of 0.7 gives 0 and a tilt of -1.4
        // gives -1. Small tilts therefore produce no move.
        playerInput.forward += (sbyte)y;
        playerInput.right += (sbyte)x;

        // Returning null means a frame with no tilt is neither queued nor sent.
        if (playerInput.forward == 0 && playerInput.right == 0)
            return null;
        return playerInput;
    }

    public PlayerState ProcessPlayerInput(PlayerState previous, PlayerInput playerInput)
    {

        Vector3 pos = previous.position;
        Quaternion rot = previous.rotation;
        // Each unit of rotate turns 0.01 × 50 = 0.5 degrees about world up.
        if (playerInput.rotate != 0)
            rot = previous.rotation * Quaternion.Euler(Vector3.up * 0.01f * 50 * playerInput.rotate);

        // The forward step is forward × 0.01 × 10 × 0.5 = 0.05 units along the new rotation, so
        // forward = 2 moves 0.1 units.
        if (playerInput.forward != 0)
            pos = previous.position + (rot * Vector3.forward * playerInput.forward * 0.01f * 10 * (50f / 100));

        // Sideways motion uses world right rather than the rotated right, at the same 0.05 units
        // per step.
        if (playerInput.right != 0)
            pos += 1 * Vector3.right * playerInput.right * 0.01f * 10 * (50f / 100);
        // Each processed input advances timestamp by one, so the gap between two states'
        // timestamps counts the inputs applied between them.
        var newState = new mu.PlayerState()
        {
            timestamp = previous.timestamp + 1,//第幾個timestamp的state
            position = pos,
            rotation = rot
        };

        return newState;
    }

    public void OnServerStateChanged(PlayerState newState)
    {
        this.state = newState;

        //如果有對目前pendingMoves list根據proStart timestamp做移除
        //然後updata predictState
        if (pendingMoves != null)
        {
            // The difference between the two timestamps is how many inputs the server has not
            // applied yet. For example, if state was at 3 with 5 pending, predicted is at 8. A new
            // state at 5 leaves 8 − 5 = 3 outstanding, so the two oldest inputs are removed.
            while (pendingMoves.Count > predictedState.timestamp - state.timestamp)
            {
                pendingMoves.RemoveAt(0);

            }
            UpdatePredictedState();
        }
    }

    public void UpdatePredictedState()
    {
        // The prediction is rebuilt from the latest authoritative state rather than adjusted in
        // place, so server corrections replace any earlier drift.
        predictedState = state;

        foreach (PlayerInput pInput in pendingMoves)
        {
            predictedState = ProcessPlayerInput(predictedState, pInput);
        }        
    }


    // Send a message to the server.  We they automatically get sent to all other clients
    //	intervention protocal
    [Command]
    private void CmdSendToMe()
    {
        MyMessage message = new MyMessage();
        message.stuff = 2456986;
        message.netId = netId;
        // connectionToClient targets only the client that issued the command. The RPC that follows
        // reaches every client.
        connectionToClient.Send(MyMsgId, message);

        RpcSendToTeam();
    }

    [ClientRpc]
    private void RpcSendToTeam()
    {
        if (isLocalPlayer)
        {
            Debug.Log("We are in the same team!!! local");
        }
        else
        {
            Debug.Log("We are in the same team!!! ");
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CmdSendToMe();
        }
    }

    private void DoStuff(int stuff)
    {
        Debug.Log("Got msg " + stuff + " for " + gameObject);
    }

    private static void OnMyMsg(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<MyMessage>();
        // The object is looked up by the netId carried in the message, so the reply reaches the
        // matching instance's DoStuff.
        GameObject obj = ClientScene.FindLocalObject(msg.netId);

        // Tell the object in question that they got a message, the message should go back & bounce around
        obj.GetComponent<MSFPlayerMove>().DoStuff(msg.stuff);
    }
}

public class MyMessage : MessageBase
{
    public NetworkInstanceId netId;
    public int stuff;

    /// <summary>
    /// Deserialize must read the fields in the same order and with the same encodings written here.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(netId);
        // The int goes through uint for the packed encoding and is cast back on read, so negative
        // values survive the round trip.
        writer.WritePackedUInt32((uint)stuff);
    }

    public override void Deserialize(NetworkReader reader)
    {
        netId = reader.ReadNetworkId();
        stuff = (int)reader.ReadPackedUInt32();
    }
}
