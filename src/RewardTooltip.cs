/*
 * Queues rewards and shows them in a paged popup, reached through the static instance set in
 * Awake. AddReward looks up a name and icon for each reward type and appends it to the queue. Show
 * opens the panels, and Display fills the slots in obj_Items from the front of the queue and hides
 * any unused slots. Confirm shows the next page while items remain. Once the queue is empty it
 * raises OnClickConfirm and OnCloseChestID with the stored ChestID, clears that ID and hides the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardTooltip : MonoBehaviour {
    public static RewardTooltip _ins;

    public GameObject panel_Bg;
    public GameObject panel_Reel;
    public Sprite Img_Bonus;
    public Sprite Img_RiceBall;
    public Text txt_Name;
    
    public List<ObjectItemStruct> obj_Items;
    public Transform ItemContainer;

    private List<ItemStruct> items = new List<ItemStruct>();
    private int ItemCount;

    #region Event
    public delegate void handlerOnClickConfirm();
    public event handlerOnClickConfirm OnClickConfirm;

    public delegate void HandlerCloseChestID(string ID);
    public event HandlerCloseChestID OnCloseChestID;

    #endregion

    public static RewardTooltip ins() {
        return _ins;
    }

    void Awake() {
        _ins = this;
    }

    private void OnDisable() {
        ItemCount = 0;
    }

    #region Show

    public void Show() {
        panel_Bg.SetActive(true);
        panel_Reel.SetActive(true);
        Display();
    }

    void Display() {
        string texts = string.Empty;
        for (int i = 0; i < obj_Items.Count; i++) {
            // Example with 7 queued items and 5 slots: the first Display fills 5 and leaves 2;
            // Confirm fills slots 0–1 and hides 2–4; the next Confirm finds the queue empty and
            // closes.
            bool exist = items.Count > 0;
            var Value = obj_Items[i];
            obj_Items[i].Obj.SetActive(exist);
            if (exist) {
                Value.SetData(items[0]);
                // Slots are filled in order from index 0, so only the first name has no leading
                // comma.
                texts += (i == 0 ? string.Empty : ", ") + items[0].name;
                items.RemoveAt(0);
            }
        }
        txt_Name.text = Localization.ins().Get_Text("getreward") + " : " + texts;
    }

    public void Confirm() {
        if (items.Count == 0) {
            //確定後的整體事件處理
            if (OnClickConfirm != null) {
                OnClickConfirm();
            }

            if (OnCloseChestID != null) {
                OnCloseChestID(ChestID);
            }

            ChestID = string.Empty;
            panel_Bg.SetActive(false);
            panel_Reel.SetActive(false);
        } else {
            Display();
        }
    }

    #endregion

    public void AddReward(RewardType Type, string Object_ID, long Count = 1) {
        string txt = string.Empty;
        Sprite img = null;

        // Slots are built on the first AddReward if none were set on the component.
        if (obj_Items == null) {
            Init();
        }

        switch (Type) {
            case RewardType.Chest:
                //宝箱已经是直接发送到背包了，这里在做显示就等于点了一次
                return;
            case RewardType.Avatar:
                // An Object_ID of "gold" skips the avatar table and uses the "getavatarchangegold"
                // text with the gold icon.
                if (Object_ID != "gold") {
                    var avatar = TableManager.ins().get_Avatar_Data(Object_ID);
                    txt = avatar["name"];
                    img = SpriteManager.ins().LoadAvatarIcon(avatar["icon_id"], (ItemType)byte.Parse(avatar["type"]));
                } else {
                    txt = Localization.ins().Get_Text("getavatarchangegold");
                    img = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
                }
                break;
            // Tool and Emoticon are still queued, but with empty text and a null icon.
            case RewardType.Tool:
                break;
            case RewardType.Emoticon:
                break;
            case RewardType.Gold:
                txt = Localization.ins().Get_Text("gold");
                img = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
                break;
            case RewardType.Energy:
                txt = Localization.ins().Get_Text("riceball");
                img = Img_RiceBall;
                break;
            case RewardType.Bonus:
                txt = Localization.ins().Get_Text("bonus");
                img = Img_Bonus;
                break;
            case RewardType.Gem:
                txt = Localization.ins().Get_Text("gem");
                img = SpriteManager.ins().LoadGemIcon("ruby_mall_00");
                break;
            case RewardType.Skill:
                var skill = TableManager.ins().get_Skill_Data(Object_ID);
                txt = Localization.ins().Get_Text("name_" + Object_ID);
                // The skill type is parsed from an enum name, while the avatar type above is
                // parsed from a byte number.
                img = SpriteManager.ins().LoadSkillIcon(skill["icon"], (ItemType)System.Enum.Parse(typeof(ItemType), skill["type"]));
                break;
            case RewardType.Exp:
                txt = Localization.ins().Get_Text("exp");
                img = SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.ExpString);
                break;
        }
        items.Add(new ItemStruct(txt, Type, img, Count));
        ItemCount++;
    }

    void Init() {
        obj_Items = new List<ObjectItemStruct>();
        // The first five children of ItemContainer become the slots, so it needs at least five.
        for (int i = 0; i < 5; i++) {
            Transform _Item = ItemContainer.GetChild(i);
            obj_Items.Add(new ObjectItemStruct(_Item));
        }
    }

    #region Other

    //point to ChestUI
    string ChestID;

    /// <summary>
    /// The ID is kept until the last Confirm passes it to OnCloseChestID.
    /// </summary>
    public void SetChestID(string id) {
        ChestID = id;
    }


    #endregion

    public struct ItemStruct {
        public ItemStruct(string name, RewardType type, Sprite icon, long count) {
            this.name = name;
            this.type = type;
            this.icon = icon;
            this.count = count;
        }

        public string name;
        public RewardType type;
        public Sprite icon;
        public long count;
    }

    public class ObjectItemStruct {
        public string Name;
        GameObject Self;
        Image img_Icon;
        Text txt_Count;

        public ObjectItemStruct(Transform Item) {
            Self = Item.gameObject;
            img_Icon = Self.transform.Find("img_Icon").GetComponent<Image>();
            txt_Count = Self.transform.Find("txt_Count").GetComponent<Text>();
        }

        public GameObject Obj { get { return Self; } }

        /// <summary>
        /// Avatar, Tool and Emoticon show the count only when it is above 1, and Gold through Skill
        /// always show it. Exp and other types leave the label's visibility as it was, but its text
        /// is always updated.
        /// </summary>
        public void SetData(ItemStruct data) {
            img_Icon.sprite = data.icon;
            switch (data.type) {
                case RewardType.Avatar:
                case RewardType.Tool:
                case RewardType.Emoticon:

                    txt_Count.gameObject.SetActive(data.count > 1);
                    break;
                case RewardType.Gold:
                case RewardType.Energy:
                case RewardType.Bonus:
                case RewardType.Gem:
                case RewardType.Skill:
                    txt_Count.gameObject.SetActive(true);
                    break;
            }
            txt_Count.text = "x " + data.count;
        }
    }

    public enum RewardType : byte {
        None = 0,
        Chest = 1,
        Avatar = 2,
        Tool = 3,
        Emoticon = 4,
        Gold = 5,
        Energy = 6,
        Bonus = 7,
        Gem = 8,
        Exp = 9,
        /// <summary>
        /// Skill uses value 99, apart from the other values 0 to 9.
        /// </summary>
        Skill = 99,
    }
}
