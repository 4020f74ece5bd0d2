/*
 * Plays the reward screen for an opened chest as a tap-driven state machine. A caller picks one
 * Init overload, which clears all earlier state, then adds score, currencies, level data, skills
 * and avatars through the Set and Update methods before enabling the object. OnEnable turns the
 * recorded skills and avatars into item tiles and makes the first ClickNext call. From then on
 * each ClickNext, whether from a tap, a chest button or the end of an animation, moves through
 * score, chest choice, opening, currency count-up, one card per item and a result list. Steps
 * names the stage and StepsDetails counts sub-steps within it, while FixedUpdate animates
 * whichever sub-step is current using a static timer that restarts at every sub-step change.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIOpenChest : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Its first score children are revealed one by one, so it needs at least as many children as
    /// the score value.
    /// </summary>
    public Transform scoreContent;
    public Transform rankScoreContent;
    public Text txt_Score;
    public GameObject img_Gold;
    public GameObject img_Gem;
    public GameObject img_Bonus;
    public GameObject img_Energy;
    public GameObject img_Exp;
    public Text tx_Gold;
    public Text tx_Gem;
    public Text tx_Bonus;
    public Text tx_Energy;
    public Text tx_Exp;
    public UpdateItem updateCard;
    /// <summary>
    /// Children are read by index: 0 gold, 1 gem, 2 bonus, 3 energy, 4 exp.
    /// </summary>
    public Transform panel_Coins;

    /// <summary>
    /// Template cloned once per collected skill or avatar into panel_Container; ShowItem later
    /// reads those clones back by child index.
    /// </summary>
    public GameObject simpleItem;
    public Transform panel_Container;
    public Button Btn_Close;

    public GameObject prefabChest;
    /// <summary>
    /// Three chest instances built in Awake. Fan chests show all three, and other types use only
    /// index 0.
    /// </summary>
    private GameObject[] Chest;

    public enum ChestType : int
    {
        FightChest,
        TimeChest,
        FanChest,
    }

    /// <summary>
    /// Sub-step counter within the current stage. In ShowItem it also encodes the item index, in
    /// blocks of StepsDetailsGroup.
    /// </summary>
    private int _stepsDetails = 0;

    /// <summary>
    /// Every write zeroes the timer but keeps its duration, so each sub-step's animation starts
    /// from progress 0.
    /// </summary>
    private int StepsDetails
    {
        get
        {
            return _stepsDetails;
        }

        set
        {
            _stepsDetails = value;
            CustomTimer.Refresh();
        }
    }

    /// <summary>
    /// The declaration order is the play order, because ClickNext advances with Steps += 1.
    /// </summary>
    private enum StepType : byte
    {
        Score,
        SelectChset,
        OpenChest,
        FloatCash,
        ShowItem,
        Result,
        Ending,
    }

    public delegate void CloseChestHandler();

    public event CloseChestHandler OnCloseChest;

    public delegate void CloseChestIDHandler(string ID);

    public event CloseChestIDHandler OnCloseChestID;

    private StepType _steps;

    /// <summary>
    /// Changing the stage always restarts its sub-step count at 0, which in turn restarts the
    /// timer.
    /// </summary>
    private StepType Steps
    {
        get
        {
            return _steps;
        }

        set
        {
            _steps = value;
            StepsDetails = 0;
        }
    }

    private static bool isSkip;
    /// <summary>
    /// Cleared while the three fan chests wait for a pick, so a tap on the background cannot
    /// advance past the choice.
    /// </summary>
    private bool isCanClick = true;

    public ChestType Type;
    /// <summary>
    /// Key into the chest reward table for sprites. Refresh clears it, so SetChestID must come
    /// after Init.
    /// </summary>
    private string ChestID;

    /// <summary>
    /// Buttons are added here but stay disabled until a fan chest choice. The 400 by 400 Vector3 is
    /// narrowed to a Vector2 sizeDelta.
    /// </summary>
    void Awake()
    {
        Chest = new GameObject[3];
        for (int i = 0; i < Chest.Length; i++)
        {
            Chest[i] = Instantiate(prefabChest, transform);
            Chest[i].name = "Chest_" + (i + 1);
            Chest[i].AddComponent<Button>();
            AddListener(i);
            Chest[i].GetComponent<Button>().enabled = false;
            Chest[i].GetComponent<RectTransform>().localScale = Vector3.one;
            Chest[i].GetComponent<RectTransform>().sizeDelta = new Vector3(400, 400, 0);
            Chest[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each call captures its own Index parameter. Capturing the loop variable i directly would
    /// hand all three lambdas the same final value, 3.
    /// </summary>
    void AddListener(int Index)
    {
        Chest[Index].GetComponent<Button>().onClick.AddListener(delegate { ClickChest((byte)Index); });
    }

    /// <summary>
    /// Tiles are built before the first step. The 1 second timer duration set here also times the
    /// rank count-up, the chest slide and the currency count-up, since nothing changes it before
    /// ShowItem.
    /// </summary>
    void OnEnable()
    {
        CollectResult();
        CustomTimer.Reset(1f);
        isCanClick = true;

        if (score > 0)
        {
            scoreContent.gameObject.SetActive(true);
            StartCoroutine(PlayScore());
            // A negative rank score shows in cyan and any other value in yellow.
            rankScoreContent.gameObject.SetActive(rankScore != null);
            if (rankScore != null)
                txt_Score.color = (int)rankScore < 0 ? new Color(0, 1, 1) : new Color(1, 1, 0);
        }

        // Moves StepsDetails from 0 to 1, which starts the Score stage, or skips it when score is
        // 0.
        ClickNext();
    }

    /// <summary>
    /// Like the other Init overloads, this one wipes everything through Refresh, so two Init calls
    /// cannot be combined. Use one Init followed by Set calls.
    /// </summary>
    public void Init(byte Score, int? RankScore = null)
    {
        Refresh();
        SetScore(Score, RankScore);
    }

    public void SetScore(byte Score, int? RankScore = null)
    {
        score = Score;
        rankScore = RankScore;
    }

    public void Init(long Gold, int? Gem = null, int? Bonus = null, int? Energy = null, int? Exp = null)
    {
        Refresh();
        SetGold(Gold);
        SetGem(Gem);
        SetBonus(Bonus);
        SetEnergy(Energy);
        SetExp(Exp);
    }

    /// <summary>
    /// Amounts add to the running total. The gold icon is shown even when the total is 0, unlike
    /// the other currencies.
    /// </summary>
    public void SetGold(long Gold)
    {
        gold += Gold;
        img_Gold.SetActive(true);
    }

    /// <summary>
    /// A null argument leaves both the total and the icon untouched. Otherwise the icon follows
    /// whether the total is above 0.
    /// </summary>
    public void SetGem(int? Gem)
    {
        if (Gem.HasValue)
        {
            gem += Gem.Value;
            img_Gem.SetActive(gem > 0);
        }
    }

    public void SetBonus(int? Bonus)
    {
        if (Bonus.HasValue)
        {
            bonus += Bonus.Value;
            img_Bonus.SetActive(bonus > 0);
        }
    }

    public void SetEnergy(int? Energy)
    {
        if (Energy.HasValue)
        {
            energy += Energy.Value;
            img_Energy.SetActive(energy > 0);
        }
    }

    public void SetExp(long? Exp)
    {
        if (Exp.HasValue)
        {
            exp += Exp.Value;
            img_Exp.SetActive(exp > 0);
        }
    }

    /// <summary>
    /// Without a level the exp argument is ignored, and CheckLevelUp then skips the level update.
    /// </summary>
    public void SetNowLvExp(short? Lv, long Exp)
    {
        if (Lv.HasValue)
        {
            nowLv = Lv;
            nowExp = Exp;
        }
    }

    /// <summary>
    /// Sets the chest type after Refresh has reset it to TimeChest.
    /// </summary>
    public void Init(ChestType Type = ChestType.TimeChest)
    {
        Refresh();
        this.Type = Type;
    }

    public void SetChestID(string ChestID)
    {
        this.ChestID = ChestID;
    }

    /// <summary>
    /// Each entry holds skill ID (string), recorded exp (long) and whether it is a new skill
    /// (bool).
    /// </summary>
    List<object[]> getSkill = new List<object[]>();
    /// <summary>
    /// Each entry holds lid (long), owner (int), item ID (string) and create date (long). Only the
    /// item ID is read here.
    /// </summary>
    List<object[]> getAvatar = new List<object[]>();
    int? rankScore = 0;

    /// <summary>
    /// A repeat ID is dropped when any earlier entry with that ID was not new. For example,
    /// recording "A" as not new and then "A" again keeps one entry, while a first "A" marked new
    /// lets a second "A" through.
    /// </summary>
    public void UpdateSkill(string skillID, long skillExp, bool isNewSkill = false)
    {
        for (int t = 0; t < getSkill.Count; t++)
        {
            if (skillID == (string)getSkill[t][0] && !(bool)getSkill[t][2])
            {
                return;
            }
        }

        object[] skill = new object[]
        {
            skillID,
            skillExp,
            isNewSkill
        };

        getSkill.Add(skill);
    }

    public void UpdateAvatar(long lid, int iOwner, string iItemId, long lCreateDate)
    {
        object[] avatar = new object[]
        {
            lid,
            iOwner,
            iItemId,
            lCreateDate
        };

        getAvatar.Add(avatar);
    }

    public void UpdateItem()
    {

    }

    /// <summary>
    /// Builds one tile per skill, then one per avatar. This order must match ItemCount and the
    /// child order that ShowItem reads by index. For fan chests it runs again when the chest opens.
    /// </summary>
    void CollectResult()
    {
        StructResult result;
        for (int i = 0; i < getSkill.Count; i++)
        {
            string SkillID = getSkill[i][0].ToString();
            Dictionary<string, string> mSkillData = TableManager.ins().get_Skill_Data(SkillID);

            ItemType type = (ItemType)Enum.Parse(typeof(ItemType), mSkillData["type"]);
            string iconID = mSkillData["icon"];
            // The amount shown is the player's current exp minus the recorded exp. For example, a
            // recorded 120 and a current 150 show "x 30". If the player lacks the skill, the
            // amount comes out as 0.
            long skillExp = (long)getSkill[i][1];
            if (PlayerManager.ins().FindCertainSkill(SkillID) != null)
            {
                skillExp = PlayerManager.ins().FindCertainSkill(SkillID).exp;
            }
            result = new StructResult(SkillID, ItemType.Skill, iconID, type, skillExp - (long)getSkill[i][1], (bool)getSkill[i][2]);
            AddResult(result);
        }

        for (int i = 0; i < getAvatar.Count; i++)
        {
            Debug.Log("Open Chest Get " + getAvatar[i][2]);
            string AvatarID = getAvatar[i][2].ToString();
            Dictionary<string, string> mAvatarData = TableManager.ins().get_Avatar_Data(AvatarID);

            ItemType type = (ItemType)Enum.Parse(typeof(ItemType), mAvatarData["type"]);
            string iconID = mAvatarData["icon_id"];

            // Avatars always count 1 and are flagged new, so their tile shows the localized name
            // in orange at size 36.
            result = new StructResult(AvatarID, ItemType.Avatar, iconID, type, 1, true);
            AddResult(result);
        }
    }

    /// <summary>
    /// The clone is parented without keeping world position, so it takes the container's layout.
    /// </summary>
    void AddResult(StructResult data)
    {
        GameObject o = Instantiate(simpleItem, panel_Container, false);
        SimpleItem item = o.GetComponent<SimpleItem>();
        o.SetActive(true);

        item.img_Icon.sprite = data.Sprite;
        item.txt_Amount.text = data.Text;
        item.txt_Amount.fontSize = data.FontSize;
        item.txt_Amount.color = data.FontColor;
        item.isNewItem = data.isNewItem;
    }

    /// <summary>
    /// Display data for one tile. Category chooses the icon loader and text, while type is passed
    /// through to the sprite loader.
    /// </summary>
    class StructResult
    {
        public StructResult(string itemID, ItemType category, string spriteID, ItemType type, long getCount = 1, bool isNewItem = false)
        {
            this.itemID = itemID;
            this.category = category;
            this.spriteID = spriteID;
            this.type = type;
            this.getCount = getCount;
            this.isNewItem = isNewItem;
        }

        string itemID = string.Empty;
        ItemType category = ItemType.None;
        string spriteID = string.Empty;
        ItemType type = ItemType.None;
        long getCount = 1;
        public bool isNewItem { get; private set; }

        public Sprite Sprite
        {
            get
            {
                switch (category)
                {
                    case ItemType.Avatar:
                        return SpriteManager.ins().LoadAvatarIcon(spriteID, type);
                    case ItemType.Skill:
                        return SpriteManager.ins().LoadSkillIcon(spriteID, type);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// New items show a localized label, with the avatar's name from "name_" plus its ID. All
        /// other items show a count such as "x 30".
        /// </summary>
        public string Text
        {
            get
            {
                if (isNewItem)
                {
                    switch (category)
                    {
                        case ItemType.Avatar:
                            return Localization.ins().Get_Text("name_" + itemID);
                        case ItemType.Skill:
                            return Localization.ins().Get_Text("newskill");
                        default:
                            return string.Empty;
                    }
                }
                else
                    return "x " + getCount;
            }
        }

        public Color FontColor
        {
            get
            {
                return isNewItem ? new Color(1f, 0.5f, 0f) : Color.white;
            }
        }

        public int FontSize
        {
            get
            {
                switch (category)
                {
                    case ItemType.Avatar:
                        return 36;
                    default:
                        return 50;
                }
            }
        }
    }

    /// <summary>
    /// True when any currency total is above 0 or any skill or avatar was recorded. The Score stage
    /// uses it to jump straight to Ending.
    /// </summary>
    public bool IsHaveProps()
    {
        bool flag = false;
        flag |= gold > 0;
        flag |= gem > 0;
        flag |= bonus > 0;
        flag |= energy > 0;
        flag |= exp > 0;
        flag |= ItemCount() != 0;
        return flag;
    }

    public int ItemCount()
    {
        return getSkill.Count + getAvatar.Count;
    }

    /// <summary>
    /// Sends the chosen index, then disables all buttons so no second pick can go out, and leaves
    /// only the chosen chest visible. The ClickNext call moves SelectChset to sub-step 1, where
    /// FixedUpdate slides the chest to the center.
    /// </summary>
    public void ClickChest(byte Index)
    {
        UserProtocol.GetIns().OpenFanChest(Index);

        for (int i = 0; i < Chest.Length; i++)
        {
            Chest[i].GetComponent<Button>().enabled = false;
            Chest[i].SetActive(i == Index);
        }
        selectChest = Index;
        isCanClick = true;
        ClickNext();
    }

    /// <summary>
    /// When a level was supplied, the player's level and exp are always updated. If the level
    /// differs from the current one, closing waits for the level-up window's OnClose instead of
    /// happening now.
    /// </summary>
    void CheckLevelUp()
    {
        if (nowLv != null)
        {
            bool isLvUp = (short)nowLv != PlayerManager.ins().CharLevel;
            PlayerManager.ins().UpdateCharLv((short)nowLv, nowExp);
            if (isLvUp)
            {
                OptionSetting.ins().charLvUpUI.OnClose += Close;
                return;
            }
        }

        Close();
    }

    /// <summary>
    /// The finally block hides the screen even if a handler throws. A throw in OnCloseChest skips
    /// OnCloseChestID, and the error is only logged.
    /// </summary>
    public void Close()
    {
        try
        {
            if (OnCloseChest != null)
                OnCloseChest();
            if (OnCloseChestID != null)
                OnCloseChestID(ChestID);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        finally
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isCanClick == true)
        {
            ClickNext();
        }
    }

    public void OnClickSkip()
    {
        isSkip = true;
    }

    /// <summary>
    /// Index of the chest being opened. It stays 0 for non-fan chests, which use Chest[0].
    /// </summary>
    private byte selectChest;

    /// <summary>
    /// Each item in ShowItem uses 11 sub-steps: 0 setup, 1 rise, 2 snap, 3 to 7 wobble, 8 hold, 9
    /// fade setup and 10 fade. Item 2, for example, occupies StepsDetails 22 to 32.
    /// </summary>
    private const byte StepsDetailsGroup = 11;

    #region Score
    int score;

    #endregion

    #region Reward
    long gold;
    int gem;
    int bonus;
    int energy;
    long exp;
    /// <summary>
    /// Level and exp that the player will be set to at Ending; null means no level change is
    /// handled.
    /// </summary>
    short? nowLv;
    long nowExp;

    void SetPosition(GameObject Obj, Vector3 Position)
    {
        Obj.GetComponent<RectTransform>().anchoredPosition3D = Position;
    }

    void MovePosition(GameObject Obj, Vector3 PositionStart, Vector3 PositionEnd)
    {
        SetPosition(Obj, Vector3.Lerp(PositionStart, PositionEnd, CustomTimer.Progress));
    }

    void ChangeSize(GameObject Obj, Vector3 originalSize, Vector3 NewSize)
    {
        Obj.GetComponent<RectTransform>().localScale = Vector3.Lerp(originalSize, NewSize, CustomTimer.Progress);
    }

    /// <summary>
    /// Looks up the chest's row and builds the sprite key from the lowercased state name, so
    /// ChestState.Close reads "icon_id_close".
    /// </summary>
    Sprite ChestSprite(SpriteManager.ChestState State)
    {
        Dictionary<string, string> mChestData = TableManager.ins().get_Chest_Reward(ChestID);

        int pkgNum = int.Parse(mChestData["package"]);
        string spriteID = mChestData["icon_id_" + State.ToString().ToLower()];

        return SpriteManager.ins().LoadChestPackage(spriteID, pkgNum, State);
    }

    /// <summary>
    /// Index 0, 1 and 2 give x of -400, 0 and 400, all at y 200. Index 1 is the center spot that
    /// the opened chest moves to.
    /// </summary>
    Vector3 ChestPosition(byte Index)
    {
        Vector3 Position = Vector3.zero;
        Position.x = -400f + 400f * Index;
        Position.y = 200f;
        Position.z = 0f;
        return Position;
    }

    /// <summary>
    /// Index 0 is the card's start point below center at y -200, and any other index is its resting
    /// point at y 100.
    /// </summary>
    Vector3 UpdateCardPosition(byte Index)
    {
        Vector3 Position = Vector3.zero;
        Position.x = 0f;
        Position.y = Index == 0 ? -200f : 100f;
        Position.z = 0f;
        return Position;
    }

    Vector3 UpdateCardSize(float Progress)
    {
        return new Vector3(Progress, Progress, Progress);
    }

    /// <summary>
    /// Wobble keyframes around a uniform scale of 2. Even indices stretch y and odd indices stretch
    /// x by 0.2 times (7 - Index). Frames 3 to 7 give x 2.8, y 2.6, x 2.4, y 2.2, then an even 2.
    /// </summary>
    Vector3 FloatSize(int Index)
    {
        float ratio = 0.2f;

        if (Index == 2)
        {
            return UpdateCardSize(2f);
        }
        else
        {
            float float_up = Index % 2 != 0 ? 0f : ratio * (7 - Index);
            float float_right = Index % 2 != 1 ? 0f : ratio * (7 - Index);
            return UpdateCardSize(2f) + new Vector3(float_right, float_up, 0f);
        }
    }

    Color ColorSetAlpha(float Alpha)
    {
        return new Color(1f, 1f, 1f, Alpha);
    }

    Color ColorStarSetAlpha(float Alpha)
    {
        return new Color(1f, 0.7529412f, 0f, Alpha);
    }

    /// <summary>
    /// Static, so every instance shares one timer. Reset sets the duration, and Refresh zeroes only
    /// the elapsed time.
    /// </summary>
    private static class CustomTimer
    {
        private static float Duration = 0f;
        private static float Timer = 0f;

        public static float Progress
        {
            get
            {
                return Duration != 0 ? Timer / Duration : 0;
            }
        }

        public static void Reset(float duration)
        {
            Duration = duration;
            Refresh();
        }

        /// <summary>
        /// Called from FixedUpdate, where Time.deltaTime is the fixed step. Clamping to Duration
        /// makes Progress reach exactly 1, which the == 1f checks depend on.
        /// </summary>
        public static void Update()
        {
            if (Timer < Duration)
                Timer += Time.deltaTime;
            if (Timer > Duration)
                Timer = Duration;
        }

        public static void Refresh()
        {
            Timer = 0f;
        }
    }

    /// <summary>
    /// Returns the screen to its pre-Score state and clears all rewards and items.
    /// </summary>
    public void Refresh()
    {
        Type = ChestType.TimeChest;
        ChestID = null;
        Steps = StepType.Score;
        scoreContent.gameObject.SetActive(false);
        rankScoreContent.gameObject.SetActive(false);
        txt_Score.text = " + 0";
        panel_Container.gameObject.SetActive(false);
        // Chest is null until Awake runs, and Unity delays Awake until the object is first active,
        // so Init can be called before it.
        if (Chest != null)
        {
            for (int i = 0; i < Chest.Length; i++)
            {
                Chest[i].SetActive(false);
                Chest[i].GetComponent<Image>().color = ColorSetAlpha(1f);
            }
        }
        for (int i = 0; i < panel_Coins.childCount; i++)
        {
            panel_Coins.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < scoreContent.childCount; i++)
        {
            scoreContent.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = panel_Container.childCount - 1; i >= 0; i--)
        {
            Destroy(panel_Container.GetChild(i).gameObject);
        }

        updateCard.gameObject.SetActive(false);
        updateCard.img_Slot.color = ColorSetAlpha(0f);
        updateCard.tx_getAmount.color = ColorSetAlpha(0f);

        Btn_Close.gameObject.SetActive(false);

        score = 0;
        rankScore = null;
        gold = 0;
        gem = 0;
        bonus = 0;
        energy = 0;
        exp = 0;
        nowLv = null;
        nowExp = 0;
        selectChest = 0;

        getAvatar.Clear();
        getSkill.Clear();

        CustomTimer.Refresh();
    }

    /// <summary>
    /// Animates only the sub-steps that have timed motion. Each branch that auto-advances calls
    /// ClickNext once Progress reaches 1; the others wait for a tap.
    /// </summary>
    void FixedUpdate()
    {
        switch (Steps)
        {
            case StepType.Score:
                // The rank count-up runs from 0 to rankScore and never advances by itself. A tap
                // in ClickNext shows the final value.
                if (StepsDetails == 1)
                {
                    if (rankScore != null)
                    {
                        CustomTimer.Update();
                        txt_Score.text = " " + ((int)rankScore < 0 ? "-" : "+") + " " + Mathf.Abs((int)Mathf.Lerp(0, (int)rankScore, CustomTimer.Progress));
                    }
                }
                break;
            // The chosen chest slides from its slot to the center spot, taking 1 second with the
            // duration set in OnEnable.
            case StepType.SelectChset:
                if (StepsDetails == 1)
                {
                    CustomTimer.Update();
                    MovePosition(Chest[selectChest], ChestPosition(selectChest), ChestPosition(1));
                    if (CustomTimer.Progress == 1f)
                        ClickNext();
                }
                break;
            // Currencies count up from 0. Reaching 1 calls ClickNext, which writes the exact final
            // totals and then waits for a tap.
            case StepType.FloatCash:
                if (StepsDetails == 1)
                {
                    CustomTimer.Update();
                    tx_Gold.text = "+ " + (int)Mathf.Lerp(0, gold, CustomTimer.Progress);
                    if (tx_Gem.gameObject.activeSelf)
                    {
                        tx_Gem.text = "+ " + (int)Mathf.Lerp(0, gem, CustomTimer.Progress);
                    }
                    if (tx_Bonus.gameObject.activeSelf)
                    {
                        tx_Bonus.text = "+ " + (int)Mathf.Lerp(0, bonus, CustomTimer.Progress);
                    }
                    if (tx_Energy.gameObject.activeSelf)
                    {
                        tx_Energy.text = "+ " + (int)Mathf.Lerp(0, energy, CustomTimer.Progress);
                    }
                    if (tx_Exp.gameObject.activeSelf)
                    {
                        tx_Exp.text = "+ " + (long)Mathf.Lerp(0, exp, CustomTimer.Progress);
                    }
                    if (CustomTimer.Progress == 1f)
                        ClickNext();
                }
                break;
            // The checks are separate ifs, so after the rise ends, ClickNext has already moved to
            // sub-step 3 and the wobble begins in the same fixed step.
            case StepType.ShowItem:
                if (StepsDetails % StepsDetailsGroup == 1)
                {
                    CustomTimer.Update();
                    MovePosition(updateCard.gameObject, UpdateCardPosition(0), UpdateCardPosition(1));
                    updateCard.gameObject.GetComponent<RectTransform>().localScale = UpdateCardSize(2f * CustomTimer.Progress);
                    if (CustomTimer.Progress == 1f)
                        ClickNext();
                }
                if (StepsDetails % StepsDetailsGroup >= 3 && StepsDetails % StepsDetailsGroup <= 7)
                {
                    CustomTimer.Update();
                    int tempFrame = StepsDetails % StepsDetailsGroup;
                    ChangeSize(updateCard.gameObject, FloatSize(tempFrame - 1), FloatSize(tempFrame));
                    if (CustomTimer.Progress == 1f)
                    {
                        // Frames 3 to 6 step to the next frame, and frame 7 hands over to
                        // ClickNext at the hold sub-step 8. The break keeps the later fade check
                        // from running in this step.
                        if (tempFrame < 7)
                            StepsDetails += 1;
                        else
                            ClickNext();
                        CustomTimer.Reset(0.1f);
                        break;
                    }
                }
                // Sub-step 10 fades the card's icon and text out over 0.25 seconds, then ClickNext
                // moves to the next item's block.
                if (StepsDetails % StepsDetailsGroup == StepsDetailsGroup - 1)
                {
                    CustomTimer.Update();
                    updateCard.img_Slot.color = ColorSetAlpha(1f - CustomTimer.Progress);
                    updateCard.tx_getAmount.color = ColorSetAlpha(1f - CustomTimer.Progress);
                    if (CustomTimer.Progress == 1f)
                        ClickNext();
                }
                break;
            case StepType.Result:
                // Fades the chest out over the 0.5 seconds set on entry to Result.
                if (StepsDetails == 1)
                {
                    CustomTimer.Update();
                    Chest[selectChest].GetComponent<Image>().color = ColorSetAlpha(1f - CustomTimer.Progress);
                    if (CustomTimer.Progress == 1f)
                        ClickNext();
                }
                break;
        }
    }

    /// <summary>
    /// Waits one frame, then reveals one score child every 0.2 seconds, so a score of 3 takes about
    /// 0.6 seconds. ClickNext stops it early on a tap.
    /// </summary>
    IEnumerator PlayScore()
    {
        yield return null;
        for (int i = 0; i < score; i++)
        {
            yield return new WaitForSeconds(0.2f);
            scoreContent.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The stage blocks are plain ifs in play order, so one call can cascade through several stages
    /// whenever a block changes Steps. Each block reads StepsDetails after the increment above.
    /// </summary>
    public void ClickNext()
    {
        StepsDetails += 1;
        if (Steps == StepType.Score)
        {
            if (score > 0)
            {
                // A tap during the count-up lands here: it finishes the reveal, then bumps to 3 so
                // the block below leaves the stage in the same call.
                if (StepsDetails == 2)
                {
                    StopAllCoroutines();

                    for (int i = 0; i < score; i++)
                    {
                        scoreContent.GetChild(i).gameObject.SetActive(true);
                    }
                    if (rankScore != null)
                        txt_Score.text = " " + ((int)rankScore < 0 ? "-" : "+") + " " + Mathf.Abs((int)rankScore);
                    StepsDetails += 1;
                }
                if (StepsDetails == 3)
                {
                    scoreContent.gameObject.SetActive(false);
                    rankScoreContent.gameObject.SetActive(false);
                    Steps += 1;

                    if (IsHaveProps() == false)
                    {
                        Steps = StepType.Ending;
                    }
                }
            }
            else
            {
                Steps += 1;
                // A fan chest is picked first; its content comes with the server's reply.
                if (IsHaveProps() == false && Type != ChestType.FanChest)
                {
                    Steps = StepType.Ending;
                }
            }
        }
        if (Steps == StepType.SelectChset)
        {
            if (Type == ChestType.FanChest)
            {
                // Entered with sub-step 0 straight from the Score stage. The pick then comes
                // through ClickChest, not through a tap.
                if (StepsDetails == 0)
                {
                    isCanClick = false;
                    for (int i = 0; i < Chest.Length; i++)
                    {
                        Chest[i].GetComponent<Image>().sprite = ChestSprite(SpriteManager.ChestState.Close);
                        Chest[i].GetComponent<RectTransform>().anchoredPosition3D = ChestPosition((byte)i);
                        Chest[i].SetActive(true);
                        Chest[i].GetComponent<Button>().enabled = true;
                    }
                }
                // Reached when the slide finishes. Snapping guards against an off-center end, and
                // the stage then moves to OpenChest at sub-step 0, waiting for a tap.
                if (StepsDetails == 2)
                {
                    SetPosition(Chest[selectChest], ChestPosition(1));
                    Steps += 1;
                }
            }
            else
            {
                // Non-fan chests skip the choice and put Chest[0] closed at the center, without a
                // button.
                Chest[0].GetComponent<Image>().sprite = ChestSprite(SpriteManager.ChestState.Close);
                Chest[0].GetComponent<RectTransform>().anchoredPosition3D = ChestPosition(1);
                Chest[0].SetActive(true);
                Chest[0].GetComponent<Button>().enabled = false;
                Steps += 1;
            }
        }
        if (Steps == StepType.OpenChest)
        {
            // Opening waits for a tap once the chest is in place. A fan chest's content came with the
            // reply to the pick, after OnEnable, so it is listed here.
            if (StepsDetails == 1)
            {
                if (Type == ChestType.FanChest)
                    CollectResult();
                Chest[selectChest].GetComponent<Image>().sprite = ChestSprite(SpriteManager.ChestState.Open);
                OptionSetting.ins().setAudio.PlayChestSFX(SetAudioSwitch.ChestOption.OpenChest);
                Steps += 1;
            }
        }
        // When no currency is above 0, this stage is skipped in the same call, and Result follows
        // directly when there are no items.
        if (Steps == StepType.FloatCash)
        {
            if (gold > 0 || gem > 0 || bonus > 0 || energy > 0 || exp > 0)
            {
                // Only the coin rows with a positive total are shown, and the bump to 1 starts the
                // count-up in FixedUpdate.
                if (StepsDetails == 0)
                {
                    OptionSetting.ins().setAudio.PlayChestSFX(SetAudioSwitch.ChestOption.Gold);
                    panel_Coins.gameObject.SetActive(true);
                    panel_Coins.GetChild(0).gameObject.SetActive(gold > 0);
                    panel_Coins.GetChild(1).gameObject.SetActive(gem > 0);
                    panel_Coins.GetChild(2).gameObject.SetActive(bonus > 0);
                    panel_Coins.GetChild(3).gameObject.SetActive(energy > 0);
                    panel_Coins.GetChild(4).gameObject.SetActive(exp > 0);
                    StepsDetails += 1;
                }
                // Reached either at the end of the count-up or by a tap during it. Either way it
                // writes exact totals and waits for the next tap.
                if (StepsDetails == 2)
                {
                    tx_Gold.text = "+ " + gold;
                    if (gem > 0)
                    {
                        tx_Gem.text = "+ " + gem;
                    }
                    if (bonus > 0)
                    {
                        tx_Bonus.text = "+ " + bonus;
                    }
                    if (energy > 0)
                    {
                        tx_Energy.text = "+ " + energy;
                    }
                    if (exp > 0)
                    {
                        tx_Exp.text = "+ " + exp;
                    }
                }
                if (StepsDetails == 3)
                {
                    panel_Coins.gameObject.SetActive(false);
                    Steps += 1;
                    if (ItemCount() == 0)
                    {
                        Steps = StepType.Result;
                    }
                }
            }
            else
            {
                Steps += 1;
                if (ItemCount() == 0)
                {
                    Steps = StepType.Result;
                }
            }
        }

        if (Steps == StepType.ShowItem)
        {
            // Integer division gives the item and the remainder gives the sub-step. For example,
            // StepsDetails 25 is item 2, sub-step 3.
            byte ItemIndex = (byte)(StepsDetails / StepsDetailsGroup);
            // Past the last item the card is hidden and the Result block runs in this same call.
            if (ItemIndex >= ItemCount())
            {
                updateCard.gameObject.SetActive(false);
                updateCard.img_Slot.color = ColorSetAlpha(0f);
                updateCard.tx_getAmount.color = ColorSetAlpha(0f);

                Steps += 1;
            }
            else
            {
                // Copies the tile for this item into the large card. New items use a smaller font,
                // 64 against 128, since they show text rather than a count.
                if (StepsDetails % StepsDetailsGroup == 0)
                {
                    CustomTimer.Reset(0.4f);
                    SimpleItem item = panel_Container.GetChild(ItemIndex).GetComponent<SimpleItem>();
                    updateCard.img_Slot.sprite = item.img_Icon.sprite;
                    updateCard.tx_getAmount.text = item.txt_Amount.text;
                    updateCard.tx_getAmount.color = item.txt_Amount.color;
                    updateCard.tx_getAmount.fontSize = item.isNewItem ? 64 : 128;

                    SetPosition(updateCard.gameObject, UpdateCardPosition(0));
                    UpdateCardSize(0f);
                    updateCard.gameObject.SetActive(true);
                    updateCard.slider_LvExp.gameObject.SetActive(false);
                    Thread.Sleep(200);
                    updateCard.img_Slot.color = Color.white;
                    OptionSetting.ins().setAudio.PlayChestSFX(SetAudioSwitch.ChestOption.GetItem);
                    StepsDetails += 1;
                }
                // Reached when the rise finishes or on a tap during it. It snaps the card to its
                // end state and starts the first wobble frame at 0.075 seconds.
                if (StepsDetails % StepsDetailsGroup == 2)
                {
                    CustomTimer.Reset(0.075f);
                    SetPosition(updateCard.gameObject, UpdateCardPosition(1));
                    updateCard.GetComponent<RectTransform>().localScale = UpdateCardSize(2f);
                    StepsDetails += 1;
                }
                // A tap during the wobble restores scale 2 and jumps to this item's sub-step 9,
                // which the check below then handles in the same call.
                if (StepsDetails % StepsDetailsGroup >= 4 && StepsDetails % StepsDetailsGroup <= 7)
                {
                    updateCard.GetComponent<RectTransform>().localScale = UpdateCardSize(2f);
                    StepsDetails = StepsDetailsGroup * ItemIndex + StepsDetailsGroup - 2;
                }
                if (StepsDetails % StepsDetailsGroup == 8)
                {
                    updateCard.GetComponent<RectTransform>().localScale = UpdateCardSize(2f);
                }
                // Starts the 0.25 second fade that FixedUpdate plays at sub-step 10.
                if (StepsDetails % StepsDetailsGroup == StepsDetailsGroup - 2)
                {
                    CustomTimer.Reset(0.25f);
                    StepsDetails += 1;
                }
                if (StepsDetails % StepsDetailsGroup == StepsDetailsGroup)
                {
                    updateCard.gameObject.SetActive(false);
                    updateCard.img_Slot.color = ColorSetAlpha(0f);
                    updateCard.tx_getAmount.color = ColorSetAlpha(0f);
                    StepsDetails += 1;
                }
            }
        }
        if (Steps == StepType.Result)
        {
            // Entered at sub-step 0 from FloatCash or ShowItem; it starts the chest fade at once.
            if (StepsDetails == 0)
            {
                CustomTimer.Reset(0.5f);
                StepsDetails += 1;
            }
            // After the fade the chest is hidden. With no items there is no list to show, so the
            // code goes straight to Ending.
            if (StepsDetails == 2)
            {
                Chest[selectChest].SetActive(false);
                StepsDetails += 1;
                if (ItemCount() == 0)
                {
                    Steps += 1;
                }
            }
            // Shows the list of all collected tiles and waits for a tap, which reaches sub-step 4
            // and moves to Ending.
            if (StepsDetails == 3)
            {
                panel_Container.gameObject.SetActive(true);
            }
            if (StepsDetails == 4)
            {
                Steps += 1;
            }
        }
        // Reached from Result, or directly from the Score stage when nothing was won.
        if (Steps == StepType.Ending)
        {
            CheckLevelUp();
        }
    }
    #endregion
}
