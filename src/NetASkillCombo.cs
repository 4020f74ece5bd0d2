/*
 * Counts the local player's consecutive normal hits and shares that count with every client's HUD.
 * Init subscribes to the player's skill OnAttack event: each normal hit raises comboCount and
 * restarts a cd-second timer, and Update resets the count to zero when the timer runs out. Every
 * change goes to the server as a command. The server stores it in the synced combo field and
 * broadcasts an RPC so each client shows it as its own combo or as the target's. combo is
 * serialized under dirty bit 1.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 네트워크 연계기 처리 스크립트
/// </summary>
public class NetASkillCombo : NetworkBehaviour {
    /// <summary>
    /// Set by Init. OnDisable unsubscribes through it, so Init must run before this component is
    /// disabled.
    /// </summary>
    public NetPlayerController playerControl;
    public InventorySys.SkillItem skillItem;

    /// <summary>
    /// Each normal hit restarts the countdown at this value. With cd 3, hits at t=0 and t=2 give a
    /// count of 2, and the count resets at about t=5.
    /// </summary>
    public float cd = 3; //쿨타임
    /// <summary>
    /// Server-held copy of the count, changed through Networkcombo so that dirty bit 1 marks it for
    /// OnSerialize.
    /// </summary>
    [SyncVar]
    public int combo;
    /// <summary>
    /// Seconds left before the combo resets; only meaningful while counting is true.
    /// </summary>
    public float nowTime;
    public bool counting;
    /// <summary>
    /// Local-only counter, changed only on the owning client.
    /// </summary>
    public int comboCount;
    public float[] addCritDamages;
    public void Init(NetPlayerController playerControl)
    {
        this.playerControl = playerControl;
        this.playerControl.skill.OnAttack += OnAttack;
    }

    void OnDisable()
    {
        playerControl.skill.OnAttack -= OnAttack;
    }

    public int ComBoCount
    {
        get { return comboCount; }
    }

    void Update()
    {
        //모든 로직은 로컬에서만 진행
        if (!isLocalPlayer)
        {
            return;
        }

        if (counting)
        {
            // The reset runs on the first frame where nowTime is at or below zero, so it can land
            // up to one frame after cd expires.
            if (nowTime > 0)
            {
                nowTime -= Time.deltaTime;
            }
            else
            {
                //시간이 되면 카운트 리셋
                comboCount = 0;
                counting = false;
                // Sending 0 clears the combo on the server and on every HUD.
                CallCmdComboChange(comboCount);

            }
        }
    }

    void OnAttack(NetPlayerController hitPlayer, HitType hitType)
    {
        if (isLocalPlayer)
        {
            // Other hit types leave both the count and the timer unchanged.
            if (hitType == HitType.Normal)
            {
                comboCount++;
                nowTime = cd;
                counting = true;
                CallCmdComboChange(comboCount);
            }
        }
    }

    [Command]
    void CmdComboChange(int count)
    {
        //sync var 업데이트
        Networkcombo = count;

        // combo has just been assigned, so the RPC carries the new count.
        CallRpcShowCombo(combo);
    }

    [ClientRpc]
    void RpcShowCombo(int value)
    {
        // One RPC feeds two HUD slots: the owner shows it as its own combo, and other clients show
        // it as the target's.
        if (isLocalPlayer)
        {
            GameUI.ins().Panel_HUD.SetLocalCombo(value);
        }
        else
        {
            GameUI.ins().Panel_HUD.SetTargetCombo(value, true);
        }
    }

    public void OnCurrentComboChanged(int value)
    {
        Networkcombo = value;

        SetCurrentComboUI();
    }

    // UI 처리
    void SetCurrentComboUI()
    {
        if (isLocalPlayer)
        {
            GameUI.ins().Panel_HUD.SetLocalCombo(comboCount);
        }
        else
        {
            GameUI.ins().Panel_HUD.SetTargetCombo(comboCount, true);
        }
    }



    void UNetVersion() { }

    /// <summary>
    /// The setter goes through SetSyncVar with bit 1, the same bit that OnSerialize and
    /// OnDeserialize test.
    /// </summary>
    public int Networkcombo
    {
        get { return combo; }
        set { SetSyncVar(value, ref combo, 1); }
    }


    /// <summary>
    /// ID written into each command message; the static constructor registers it with
    /// InvokeCmdCmdComboChange, so both sides must agree on it.
    /// </summary>
    static int kCmdCmdComboChange = 878661789;

    /// <summary>
    /// Reads the packed count in the same order CallCmdComboChange writes it.
    /// </summary>
    protected static void InvokeCmdCmdComboChange(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdComboChange called on client.");
        }
        else
        {
            ((NetASkillCombo)obj).CmdComboChange((int)reader.ReadPackedUInt32());
        }
    }

    public void CallCmdComboChange(int count)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdComboChange called on server.");
        }
        else if (isServer)
        {
            CmdComboChange(count);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdComboChange);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)count);
            base.SendCommandInternal(networkWriter, 0, "CmdComboChange");
        }
    }

    static int kRpcRpcShowCombo = 1140977402;

    protected static void InvokeRpcRpcShowCombo(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShowCombo called on server.");
        }
        else
        {
            ((NetASkillCombo)obj).RpcShowCombo((int)reader.ReadPackedUInt32());
        }
    }

    public void CallRpcShowCombo(int value)
    {
        // Same message layout as the command, but keyed by the RPC ID and sent to clients.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShowCombo called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcShowCombo);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)value);
            SendRPCInternal(networkWriter, 0, "RpcShowCombo");
        }
    }

    static NetASkillCombo()
    {
        kCmdCmdComboChange = 878661789;
        // Maps each ID to its invoke handler so incoming messages reach this type.
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetASkillCombo), kCmdCmdComboChange, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdComboChange));
        kRpcRpcShowCombo = 1140977402;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetASkillCombo), kRpcRpcShowCombo, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcShowCombo));
        NetworkCRC.RegisterBehaviour("NetASkillCombo", 0);
    }

    // Sync var를 직렬화 하는 방법. 
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool writeAllValues = false;
        // A full write sends only combo with no mask, which matches OnDeserialize's initialState
        // branch. Otherwise the dirty-bit mask comes first: with bits 1, it writes 1 and then
        // combo and returns true; with bits 0, it writes 0 and returns false.
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)combo);
            return true;
        }
        writeAllValues = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!writeAllValues)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                writeAllValues = true;
            }

            writer.WritePackedUInt32((uint)combo);
        }
        if (!writeAllValues)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return writeAllValues;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            combo = (int)reader.ReadPackedUInt32();
            return;
        }
        // The mask is always present in delta updates, and combo follows only when bit 1 is set.
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            combo = (int)reader.ReadPackedUInt32();
        }
    }
}
