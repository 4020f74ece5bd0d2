using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The networked fighter (Resources "LocalNet/NetPlayer"), UNet twin of PlayerControl. It gathers
/// the fighter's parts, tells the arena server who its player is and whom it wants to fight, and
/// turns control on and off for MSFServerManager. pointId is the arena point the server placed
/// it at (-1 before that).
/// </summary>
public class NetPlayerController : NetworkBehaviour
{
    [SyncVar]
    public int pointId = -1;
    [SyncVar]
    public string gameID;
    [SyncVar]
    public string Name;
    [SyncVar]
    public int userNum;
    [SyncVar]
    public int Coins;

    /// <summary>
    /// Raised on the server when NetworkCoins changes the coins.
    /// </summary>
    public event Action CoinsChanged;

    [HideInInspector]
    public UnetMsfPlayer msfPlayer; // set by the server when the player joined through the master
    [HideInInspector]
    public NetPlayerController target;
    [HideInInspector]
    public NetPlayerMovement movement;
    [HideInInspector]
    public NetPlayerSkills skill;
    [HideInInspector]
    public NetPlayerAnim anim;
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public PlayerHpNRage hpNRage;
    [HideInInspector]
    public ActorVoices voice;
    [HideInInspector]
    public NetPlayerSetup m_Setup;
    [HideInInspector]
    public PopUpState popUpState;
    [HideInInspector]
    public MSFServerManager msfServerManager;
    public FieldOfTrigger fieldOfTrigger;

    // The politicians this player fights as and wants to fight, for the matchmaker.
    int userID;
    int enemyID;

    void Awake()
    {
        movement = GetComponent<NetPlayerMovement>();
        skill = GetComponent<NetPlayerSkills>();
        anim = GetComponent<NetPlayerAnim>();
        animator = GetComponent<Animator>();
        hpNRage = GetComponent<PlayerHpNRage>();
        m_Setup = GetComponent<NetPlayerSetup>();
        popUpState = GetComponent<PopUpState>();
        voice = gameObject.AddComponent<ActorVoices>();
        msfServerManager = MSFServerManager.ins();

        movement.playerControl = this;
        skill.playerControl = this;
        m_Setup.playerControl = this;
        hpNRage.netPlayerControl = this;
    }

    public int NetworkpointId
    {
        get { return pointId; }
        set { SetSyncVar(value, ref pointId, 1u); }
    }

    public int NetworkCoins
    {
        get { return Coins; }
        set
        {
            int old = Coins;
            SetSyncVar(value, ref Coins, 16u);
            if (old != Coins && CoinsChanged != null)
                CoinsChanged();
        }
    }

    /// <summary>
    /// Each client lists every fighter that appears on it; the pair then targets each other.
    /// </summary>
    public override void OnStartClient()
    {
        msfServerManager.AddClientPlayer(this);
    }

    /// <summary>
    /// Once started, the owner's client sends its fighter (politician, skills, record) and asks the
    /// matchmaker for the opponent chosen in the menu. The fight panel gets the player once its
    /// setup has loaded (NetPlayerSetup).
    /// </summary>
    void Start()
    {
        if (!isLocalPlayer)
            return;
        PlayerManager pm = PlayerManager.ins();
        string politicianName = TableManager.ins().get_Enemy(pm.selectPoliticianID)["name"];
        m_Setup.SendSetup();
        CmdSetPlayerInfo(politicianName, pm.UserNum, pm.PVPScore, pm.selectPoliticianID, pm.enemyPoliticianID);
    }

    [Command]
    public void CmdSetPlayerInfo(string name, int userNum, int score, int userID, int enemyID)
    {
        Name = name;
        this.userNum = userNum;
        this.userID = userID;
        this.enemyID = enemyID;
        // The master's user name is unique among the players in the arena; a player without the
        // master (LocalNet) is known by its object.
        gameID = msfPlayer != null ? msfPlayer.Username : netId.ToString();
        msfServerManager.CheckPlayerInfo(netId.Value, score, userID, enemyID);
    }

    /// <summary>
    /// Tells this player's arena point that the fighters have met on this client; the point's group
    /// starts the match when both clients have told it.
    /// </summary>
    public void TalkToPoint()
    {
        CmdTalkToPoint(pointId);
    }

    [Command]
    void CmdTalkToPoint(int pointId)
    {
        MSFGroup group = pointId >= 0 ? msfServerManager.FindPlayerStayPoint(pointId) : null;
        if (group == null)
        {
            Debug.LogWarning("TalkToPoint: no point " + pointId);
            return;
        }
        group.clientPlayers++;
    }

    /// <summary>
    /// Full health, no rage, standing still at this fighter's start position.
    /// </summary>
    public void Reset()
    {
        hpNRage.Reset();
        anim.UpdateAnimationValues(AnimType.SetBool, "isMoving", 0, 0f, false);
        BackToReadyPosition();
    }

    void BackToReadyPosition()
    {
        Transform startPoint = BattleSetup.ins().playerPos[movement.posId];
        transform.localPosition = startPoint.localPosition;
        transform.localRotation = startPoint.localRotation;
    }

    /// <summary>
    /// The round plays: the fighter moves by its input and uses its skills.
    /// </summary>
    public void EnableControl()
    {
        movement.enableMove = true;
        skill.enabled = true;
    }

    /// <summary>
    /// With onlyDisableMoveInput only the move input stops (the result is shown); otherwise the
    /// skills stop too and the passive skills are taken off until the next round.
    /// </summary>
    public void DisableControl(bool onlyDisableMoveInput = false)
    {
        movement.enableMove = false;
        if (onlyDisableMoveInput)
            return;
        if (skill.enabled)
        {
            skill.RemovePSkill();
            skill.enabled = false;
        }
    }

    /// <summary>
    /// The player gave up the search: the arena drops it from the waiting list, or disconnects it
    /// if it is known but no longer waiting.
    /// </summary>
    public void CancelSearch()
    {
        CmdCancelSearch();
    }

    [Command]
    void CmdCancelSearch()
    {
        SpawnArena.ins().CheckIsInWaitingList(netId.Value, MatchID());
    }

    /// <summary>
    /// No opponent came: the arena lets this player go to fight the bot, unless a match was found
    /// meanwhile. Leaving the arena this way is no disconnect to warn of.
    /// </summary>
    public void TryToFightBot()
    {
        BattleSetup.ins().removeMatchType = RemoveMatchType.pvbot;
        CmdTryToFightBot();
    }

    [Command]
    void CmdTryToFightBot()
    {
        SpawnArena.ins().CheckFightWithBot(netId.Value, MatchID());
    }

    /// <summary>
    /// The matchmaker's group of this player, from its politician and the one it wants to fight,
    /// the same for both sides of a pairing (as MatchWatingPlayer.matchID).
    /// </summary>
    int MatchID()
    {
        return userID + enemyID - 20003;
    }

    /// <summary>
    /// Shows the emote (1 to 4) over this fighter on every client.
    /// </summary>
    public void SetEmotion(byte e)
    {
        CmdSetEmotion(e);
    }

    [Command]
    void CmdSetEmotion(byte e)
    {
        RpcSetEmotion(e);
    }

    [ClientRpc]
    void RpcSetEmotion(byte e)
    {
        m_Setup.PlayEmotionFX(e);
    }
}
