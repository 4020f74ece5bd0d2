/*
 * Shows a character info panel for the player or for a friend, reached through a static instance
 * set in Awake. ShowPanel hides the first active main menu panel and remembers its index; Close
 * reopens that panel and gives ActorUI the display mode that matches it. For the player it shows
 * ActorUI and fills the Char tab from PlayerManager. For a friend it hides ActorUI, requests buddy
 * data and shows a loading label until SetFriendData fills the tab and builds a model from an
 * ISFSObject with the friend's body and avatar parts; disabling the panel destroys that model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class CharInfoUI : MonoBehaviour
{
    /// <summary>
    /// Holds the instance whose Awake ran last.
    /// </summary>
    static CharInfoUI _ins;
    public static CharInfoUI ins() { return _ins; }

    [HideInInspector]
    public CharUI Target;
    private enum InfoType
    {
        Char,
        Rank,
    }

    /// <summary>
    /// Defaults to Char, which is why the first open for the player forces ChangePanel.
    /// </summary>
    private InfoType infoType;

    /// <summary>
    /// Index 0 to 4 of the menu panel that ShowPanel hid, used by Close to reopen it.
    /// </summary>
    private int index_Previous;

    [Header("圖片")]
    public Sprite sprite_Tab;
    public Sprite sprite_TabBack;

    [Header("資訊")]
    public Button tab_Char;
    public Button tab_Rank;
    public GameObject panel_Char;
    public GameObject panel_Rank;
    public Text txt_UseSkillText;

    [Header("好友")]
    public Text txt_Loading;
    public GameObject InfoBar;
    public Text txt_FriendName;
    public Text txt_FriendLv;
    public Image img_Rank;
    public RectTransform ActorPos;
    public RotateObjectBYUI btn_Rotate;
    private GameObject _Actor;  //設定角色模型物件
    private GameObject Actor //當賦予此屬性新的物件時，將會把現有的角色刪除
    {
        get { return _Actor; }
        set
        {
            if (_Actor != null) //如果現有的角色不為null的話
            {
                Destroy(_Actor); //刪除角色模型
            }
            _Actor = value;
        }
    }

    void Awake()
    {
        _ins = this;
    }

    void Start()
    {
        // Tab and heading labels are set from localized text once, at start.
        tab_Char.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("charinfo", new string[0]);
        tab_Rank.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("rankinfo", new string[0]);
        txt_UseSkillText.text = Localization.ins().Get_Text("useskills", new string[0]);
    }

    public void ShowPanel()
    {
        ShowPanel(CharUI.self);
    }

    public void ShowPanel(CharUI Target, int UserNum = 0)
    {
        // Acts only while the panel is closed; a second call while open does nothing, so
        // index_Previous keeps the panel hidden by the first open.
        if (!gameObject.activeSelf)
        {
            this.Target = Target;
            SetPreviousPanel();
            gameObject.SetActive(true);
            // The rank tab is offered only for the player and the loading label only for a friend;
            // the info bar and model stay hidden until SetFriendData runs.
            tab_Rank.gameObject.SetActive(Target == CharUI.self);
            txt_Loading.gameObject.SetActive(Target == CharUI.friend);
            InfoBar.SetActive(false);
            ActorPos.gameObject.SetActive(false);

            switch (Target)
            {
                case CharUI.self:
                    MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.All);
                    // Forced because infoType may already be Char, from its default or an earlier
                    // open, and an unforced call would then skip filling the panel.
                    ChangePanel(InfoType.Char, true);
                    break;
                case CharUI.friend:
                    MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.None);
                    // The friend branch sets the panels and tab sprites directly and leaves
                    // infoType unchanged.
                    BuddiesProtocol.GetIns().getBuddyDetailData(UserNum);
                    panel_Char.SetActive(true);
                    panel_Rank.SetActive(false);
                    tab_Char.transform.GetComponent<Image>().sprite = SelectTabSprite(true);
                    tab_Rank.transform.GetComponent<Image>().sprite = SelectTabSprite(false);
                    break;
            }
        }
    }

    [EnumAction(typeof(InfoType))]
    public void ChangePanel(int Index)
    {
        ChangePanel((InfoType)Index);
    }

    void ChangePanel(InfoType Type, bool IsForced = false)
    {
        // Switching to the tab already shown does nothing unless forced.
        if (Type != infoType || IsForced)
        {
            infoType = Type;
            panel_Char.SetActive(infoType == InfoType.Char);
            panel_Rank.SetActive(infoType == InfoType.Rank);
            tab_Char.transform.GetComponent<Image>().sprite = SelectTabSprite(infoType == InfoType.Char);
            tab_Rank.transform.GetComponent<Image>().sprite = SelectTabSprite(infoType == InfoType.Rank);

            switch (infoType)
            {
                case InfoType.Char:
                    // The player's data is rebuilt from PlayerManager on each switch to this tab.
                    panel_Char.GetComponent<ScrollCharInfo>().Show(Target, MyselfInfo());
                    break;
                case InfoType.Rank:
                    panel_Rank.SetActive(true);
                    break;
            }
        }
    }

    Sprite SelectTabSprite(bool TF)
    {
        return TF ? sprite_Tab : sprite_TabBack;
    }

    void SetPreviousPanel()
    {
        // Scans indexes 0 to 4 in FindPanel order (town, equip, social, map, PVP) and takes the
        // first active one; if none is active, town (0) is used. The chosen panel is then hidden.
        index_Previous = -1;

        for (byte i = 0; i < 5; i++)
        {
            if (FindPanel(i).activeSelf)
            {
                index_Previous = i;
                break;
            }
        }

        if (index_Previous == -1)
            index_Previous = 0;

        FindPanel((byte)index_Previous).SetActive(false);
    }

    GameObject FindPanel(byte Index)
    {
        // Any index outside 0 to 4 falls back to the town panel.
        switch (Index)
        {
            case 0:
                return MenuUI.ins().panel_Town.gameObject;
            case 1:
                return MenuUI.ins().panel_Equip.gameObject;
            case 2:
                return MenuUI.ins().panel_Social.gameObject;
            case 3:
                return MenuUI.ins().panel_Map.gameObject;
            case 4:
                return MenuUI.ins().panel_PVP.gameObject;
            default:
                return MenuUI.ins().panel_Town.gameObject;
        }
    }

    public void Close()
    {
        // Restores the actor block to suit the reopened panel: town, equip and PVP show model and
        // info, social shows neither, and the map shows only the info board.
        switch (index_Previous)
        {
            case 0:
            case 1:
            case 4:
                MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.All);
                break;
            case 2:
                MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.None);
                break;
            case 3:
                MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.Info);
                break;
        }
        FindPanel((byte)index_Previous).SetActive(true);
        gameObject.SetActive(false);
    }

    public struct InfoStruct
    {
        public int Hp;
        public float Mass;
        public float Size;
        public int PVPScore;
        public int PVP_Win;
        public int PVP_Lose;
        public int PVP_RecentWin;
        public int PVP_RecentLose;
        public int PVF_Win;
        public int PVF_Lose;
        public int Rank;
        public string Racial;
        public string[] SkillItems;
        public int SkillCount;
        public string Guild;
        public InfoStruct(int Hp, float Mass, float Size, int PVPScore, int PVP_Win, int PVP_Lose, int PVP_RecentWin, int PVP_RecentLose, int PVF_Win, int PVF_Lose, int Rank, string Racial, string[] SkillItems, int SkillCount, string Guild)
        {
            this.Hp = Hp;
            this.Mass = Mass;
            this.Size = Size;
            this.PVPScore = PVPScore;
            this.PVP_Win = PVP_Win;
            this.PVP_Lose = PVP_Lose;
            this.PVP_RecentWin = PVP_RecentWin;
            this.PVP_RecentLose = PVP_RecentLose;
            this.PVF_Win = PVF_Win;
            this.PVF_Lose = PVF_Lose;
            this.Rank = Rank;
            this.Racial = Racial;
            this.SkillItems = SkillItems;
            this.SkillCount = SkillCount;
            this.Guild = Guild;
        }

        public int ConvertMass()
        {
            // 120 plus (Mass - 1) * 1000 rounded; adding 0.5 before the int cast rounds halves up
            // for non-negative offsets. Mass 1 gives 120, and Mass 1.0375 gives 37.5 + 0.5 = 38,
            // so 158.
            return 120 + (int)((Mass - 1) * 1000 + .5f);
        }
    }

    InfoStruct MyselfInfo()
    {
        PlayerManager Man = PlayerManager.ins();
        // Racial and Guild are empty for the player; rank comes from UserRankId, and the skill
        // count from the full skills list, while SkillItems holds only equipped skills.
        return new InfoStruct(Man.CharHp, Man.CharMass, Man.CharSize, Man.PVPScore, Man.PVP_Win, Man.PVP_Lose, Man.PVP_RecentWin, Man.PVP_RecentLose, Man.PVF_Win, Man.PVF_Lose, Man.UserRankId, string.Empty, MyselfSkill(), Man.skills.Count, string.Empty);
    }

    string[] MyselfAvatar()
    {
        // One string per equipped avatar, its lid, in list order.
        List<InventorySys.AvatarItem> Avatar = PlayerManager.ins().equipAvatars;
        string[] Result = new string[Avatar.Count];
        for (int i = 0; i < Avatar.Count; i++)
        {
            Result[i] = Avatar[i].lid.ToString();
        }
        return Result;
    }

    string[] MyselfSkill()
    {
        // Ids of the currently equipped skills, in list order.
        List<InventorySys.SkillItem> Skill = PlayerManager.ins().GetCurrentEquipSkills();
        string[] Result = new string[Skill.Count];
        for (int i = 0; i < Skill.Count; i++)
        {
            Result[i] = Skill[i].id;
        }
        return Result;
    }

    public void SetFriendData(ISFSObject data)
    {
        InfoBar.SetActive(true);
        ActorPos.gameObject.SetActive(true);
        // Keys read here: "r" is the rank, "n" the name and "l" the level.
        img_Rank.sprite = SpriteManager.ins().LoadRankIcon(data.GetInt("r"));
        txt_FriendName.text = Util.GetStringFromSFSObject(data, "n");
        txt_FriendLv.text = data.GetShort("l").ToString();
        InfoStruct Info = FriendInfo(data);

        panel_Char.GetComponent<ScrollCharInfo>().Show(Target, Info);

        Debug.Log("Get Actor Racial ID = " + Info.Racial + ";");

        // The body prefab name comes from the character table row keyed by the racial id, which is
        // the "b" value.
        Dictionary<string, string> racialInfo = TableManager.ins().get_Characater(Info.Racial);

        Debug.Log("Create Actor Racial Body ID = " + racialInfo["body_id"] + ";");

        GameObject RES = (GameObject)Resources.Load("Prefabs/Game/Actor/" + racialInfo["body_id"], typeof(GameObject));
        // The first four "aa" entries, one per avatar slot, read by position.
        string[] Avatars = AnalysisData(data.GetSFSArray("aa"), 4);

        // Assigning through the Actor property destroys any model from an earlier call.
        Actor = Object.Instantiate(RES);
        Actor.transform.SetParent(ActorPos, false);
        // The model is turned 180 degrees about Y, and the rotate button is wired to it.
        Actor.transform.Rotate(new Vector3(0, 180, 0));
        Actor.SetActive(true);
        btn_Rotate.target = Actor.transform;
        btn_Rotate.racialID = Info.Racial;
        btn_Rotate.actor = Actor.transform;

        for (int j = 0; j < Avatars.Length; j++)
        {
            Debug.Log("Get Actor Equip Avatar ID = " + Avatars[j] + ", Parts = " + (ItemType)(j + 1) + ";");
            // An empty slot ("0") wears nothing.
            if (Avatars[j] == "0" || string.IsNullOrEmpty(Avatars[j]))
                continue;

            Dictionary<string, string> avatarInfo = TableManager.ins().get_Avatar_Data(Avatars[j]);

            Debug.Log("Create Actor Equip Avatar Model ID = " + avatarInfo["model_id"] + ";");

            // Slot j maps to ItemType j + 1, so slot 0 becomes the first part type.
            InventorySys.AvatarItem item = new InventorySys.AvatarItem((ItemType)j + 1, avatarInfo["model_id"]);

            AvatarManager.ins().LoadAvatar(Actor.transform, item);
            
        }

        // The scale uses Size from the level table row for the friend's level.
        Actor.transform.localScale = new Vector3(Info.Size, Info.Size, Info.Size);
        Actor.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/StandBy", typeof(RuntimeAnimatorController));

        // Starts the idle chain and removes the loading label now that the data is shown.
        DoIdleAnim();
        txt_Loading.gameObject.SetActive(false);
    }

    InfoStruct FriendInfo(ISFSObject data)
    {
        // Hp, mass and size come from the level table for the friend's level; the other stats come
        // from the server keys, the five skill slots from "sa", the skill count from "k" and the
        // guild from "gn".
        Dictionary<string, string> Config = TableManager.ins().get_Level(data.GetShort("l").ToString());
        return new InfoStruct(int.Parse(Config["hp"]), float.Parse(Config["mass"]), float.Parse(Config["size"]), data.GetInt("s"), data.GetInt("w"), data.GetInt("lc"), data.GetInt("wr"), data.GetInt("lcr"), data.GetInt("fw"), data.GetInt("fl"), data.GetInt("r"), data.GetShort("b").ToString(), AnalysisData(data.GetSFSArray("sa"), 5), data.GetInt("k"), Util.GetStringFromSFSObject(data, "gn"));
    }

    string[] AnalysisData(ISFSArray data, int Count)
    {
        // Always returns Count entries, read by position from the array.
        string[] row = new string[Count];
        for (int i = 0; i < Count; i++)
        {
            row[i] = Util.GetStringFromSFSArray(data, i);
        }
        return row;
    }

    void DoIdleAnim()
    {
        // The idle value is picked before the wait; each RandomIdle starts the next one after
        // applying it, so one chain keeps running while the panel is enabled.
        StartCoroutine(RandomIdle(Random.Range(0, 3)));
    }

    IEnumerator RandomIdle(int Value)
    {
        // Waits a whole number of seconds from 7 to 14.
        yield return new  WaitForSeconds(Random.Range(7, 15));
        Actor.GetComponent<Animator>().SetInteger("IdleValue", Value);
        DoIdleAnim();
    }

    void OnDisable()
    {
        // Hiding the panel destroys the friend's model and resets the attribute pool.
        Destroy(Actor);
        GameCore.GetSystem<AttributeManager>().ResetAttrPool();
    }
}
