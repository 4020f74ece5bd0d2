/*
 * Drives a Unity UI inventory panel whose slots are the child objects of SlotContainer. Avatars
 * and skills are taken from PlayerManager each time the object is enabled. ReloadInventory sorts
 * the skills, filters the current type and fills slots packed from the first child onward, reusing
 * existing slots and creating more from a prefab when needed; UpdateEquipState then marks slots
 * whose item is among the player's equipped entries, and ReloadCurrentEquip fills the separate
 * EquipContainer. A second group of methods treats the first child of each slot as an Item object,
 * keeping ItemsInInventory in step with those objects and showing stack amounts. slotType,
 * filterType and sortingType persist between reloads, so callers may pass only the values that
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace InventorySys
{
    // 取得此腳本的物件就變成Inventory
    public class Inventory : MonoBehaviour
    {
        public delegate void ItemDelegate(Item item);
        public delegate void InventoryOpened();
        /// <summary>
        /// These events are static, so every Inventory instance raises the same events and a
        /// subscriber hears all of them; each raising method checks for null first, so raising with
        /// no subscribers does nothing.
        /// </summary>
        public static event ItemDelegate ItemConsumed;
        public static event ItemDelegate ItemEquip;
        public static event ItemDelegate UnEquipItem;
        public static event InventoryOpened InventoryOpen;

        List<string> index = new List<string>();
        Dictionary<string, string> contentCSV = new Dictionary<string, string>();

        /// <summary>
        /// Avatars and Skills are replaced in OnEnable by the lists PlayerManager returns, while
        /// Tools keeps the empty list made in Awake unless something else assigns it.
        /// </summary>
        public List<AvatarItem> Avatars;
        public List<SkillItem> Skills;
        public List<ToolItem> Tools;

        [SerializeField]
        GameObject prefabCanvasWithPanel;
        [SerializeField]
        public GameObject prefabSlot,
                          prefabSlot_Props;
        [SerializeField]
        GameObject prefabSlotContainer,
                   prefabItem,
                   prefabSkillItem,
                   prefabDraggingItemContainer,
                   prefabPanel;
        [SerializeField]
        ItemDataBaseList itemDatabase;
        [SerializeField]
        string inventoryTitle;  //面板名稱

        [SerializeField]
        RectTransform PanelRectTransform;

        [SerializeField]
        Image PanelImage;

        [SerializeField]
        public ScrollRect inventoryScrollRect;

        [SerializeField]
        public RectTransform SlotContainer;

        [SerializeField]
        public RectTransform EquipContainer;

        [SerializeField]
        GameObject DraggingItemContainer;

        [SerializeField]
        GridLayoutGroup SlotGridLayout; //面板的設置

        [SerializeField]
        RectTransform SlotGridRectTransform;

        [SerializeField]
        public bool mainInventory;

        [SerializeField]
        public ItemType slotType;    //slot item type

        /// <summary>
        /// filterType and sortingType are not serialized; they are set in Start and then only
        /// change through ReloadInventory, which keeps the last values when its arguments are null.
        /// </summary>
        ItemType filterType;    //filter item type
        SortingType sortingType;    //sorting type

        [SerializeField]
        public bool stackable;

        [SerializeField]
        public int positionNumberX, positionNumberY;    //個數顯示 位置

        /// <summary>
        /// Rebuilt from the scene by updateItemList, and appended to by addItemToInventory, so its
        /// order follows slot order only right after a rebuild.
        /// </summary>
        [SerializeField]
        public List<Item> ItemsInInventory = new List<Item>();

        private EquipUI equipUI;

        void Awake()
        {
            // Fresh lists here keep ItemCount and the display loop from hitting null if anything
            // reads them before OnEnable replaces them.
            Avatars = new List<AvatarItem>();
            Skills = new List<SkillItem>();
            Tools = new List<ToolItem>();

            // getPrefabs also calls setImportantVariables, so SlotContainer must already be
            // assigned in the Inspector before Awake runs.
            getPrefabs();
        }

        // 物件啟動後執行
        void OnEnable()
        {
            // 從PlayerManager獲取頭貼和技能
            Avatars = PlayerManager.ins().avatars;
            // Each item's sortingIndex is set to its current list position, which is what
            // SortingType.None sorts on, so that choice restores the order PlayerManager supplied
            // even after a sort by another key. For example, three skills in order A, B, C get 0,
            // 1, 2, and a later None sort puts them back as A, B, C.
            Skills = PlayerManager.ins().skills;
            // 循環遍歷Avatars頭貼列表
            for (int i = 0; i < Avatars.Count; i++)
            {
                // 設置排序索引
                Avatars[i].sortingIndex = i;
            }
            // 循環遍歷Skills技能列表
            for (int i = 0; i < Skills.Count; i++)
            {
                // 設置排序索引
                Skills[i].sortingIndex = i;
            }
        }

        /// <summary>
        /// Unity runs Start once, after the first OnEnable, so these defaults are applied only on
        /// the first enable; later re-enables run only OnEnable and keep whatever type, filter and
        /// sorting the last ReloadInventory left.
        /// </summary>
        void Start()
        {
            // 預設值 = 技能 !!!在上述OnEnable之後被調用!!!
            slotType = ItemType.Skill;       // 設定目前視窗開啟的Type
            // Setting the filter equal to the slot type means the display loop shows every skill
            // rather than one subtype.
            filterType = ItemType.Skill;     // 設定目前過濾器顯示的Type
            sortingType = SortingType.None;  // 設定目前使用的排序方式
            // 如果MenuUI實例不為空
            if (MenuUI.ins() != null)
            {
                // 設定equipUI為MenuUI的panel_Equip
                equipUI = MenuUI.ins().panel_Equip;
            }
            // 如果NoviceUI實例不為空
            else if (NoviceUI.ins() != null)
            {
                // 設定equipUI為NoviceUI的panel_Equip
                equipUI = NoviceUI.ins().panel_Equip;
            }
        }

        // 取得Slot在Slot集合中的Index
        public int? SlotIndex(Slot slot)
        {
            // 找出Slot的位置Index
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                // 如果位置與父底下的第i個位置中的子元件相同
                if (slot == SlotContainer.GetChild(i).GetComponent<Slot>())
                {
                    // 回傳i
                    return i;
                }
            }
            // 如果都不符合，則回傳null
            return null;
        }

        /// <summary>
        /// Counts children whose own active flag is set, so a slot that is active itself but under
        /// an inactive parent still counts.
        /// </summary>
        public int SlotActiveCount()
        {
            //紀錄目前開啟數量
            int count = 0;
            //搜尋子元件
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                //如果該元件已開啟
                if (SlotContainer.GetChild(i).gameObject.activeSelf)
                {
                    // 開啟計數++
                    count++;
                }
            }
            // 傳回開啟計數
            return count;
        }

        /// <summary>
        /// Every slot is cleared and hidden; ShowInventoryItems then re-activates only the slots it
        /// fills, which leaves the active slots as a contiguous run from index 0.
        /// </summary>
        private void AllSlotReset()
        {
            // 循環遍歷Slot容器中的所有子物件
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                // 重置Slot的道具圖片
                SlotContainer.GetChild(i).GetComponent<Slot>().Reset();
                // 轉關閉顯示該欄位
                SlotContainer.GetChild(i).gameObject.SetActive(false);
            }
        }

        //有指定顯示的item type的欄位才進行更新
        public void ReloadInventory(ItemType? Type = null, ItemType? Filter = null, SortingType? Sorting = null)
        {
            // A null argument keeps the remembered value, so ReloadInventory(Filter: f) changes
            // only the filter and reuses the current type and sorting.
            if (Type != null) { slotType = (ItemType)Type; }
            if (Filter != null) { filterType = (ItemType)Filter; }
            if (Sorting != null) { sortingType = (SortingType)Sorting; }
            ShowInventoryItems(slotType, filterType, sortingType);
            // Stopping the scroll velocity and moving SlotContainer to anchored (0, 20) returns
            // the list to its starting scroll position, so a new filter is not shown mid-scroll or
            // still drifting.
            inventoryScrollRect.velocity = Vector2.zero;
            SlotContainer.anchoredPosition = new Vector2(0, 20);
        }

        // 並且設置欄位的佈置
        private void ShowInventoryItems(ItemType Type, ItemType Filter, SortingType Sorting)
        {
            // 重置所有欄位
            AllSlotReset();

            // Only skills are re-sorted; avatar, tool and emoticon lists keep their current order.
            switch (Type)
            {
                case ItemType.Avatar:
                    break;
                case ItemType.Skill:
                    switch (Sorting)
                    {
                        case SortingType.None:
                            // Ascending by sortingIndex, which restores the order recorded in
                            // OnEnable.
                            Skills.Sort((SkillItem a, SkillItem b) => a.sortingIndex.CompareTo(b.sortingIndex));
                            break;
                        case SortingType.Atk:
                            // The minus sign reverses CompareTo, so this and the other negated
                            // keys sort highest first, e.g. atk values 3, 9, 5 end up as 9, 5, 3.
                            Skills.Sort((SkillItem a, SkillItem b) => -a.atk.CompareTo(b.atk));
                            break;
                        case SortingType.Atk_Defense:
                            Skills.Sort((SkillItem a, SkillItem b) => -a.atk_defense.CompareTo(b.atk_defense));
                            break;
                        case SortingType.Force:
                            Skills.Sort((SkillItem a, SkillItem b) => -a.force.CompareTo(b.force));
                            break;
                        case SortingType.Force_Defense:
                            Skills.Sort((SkillItem a, SkillItem b) => -a.force_defense.CompareTo(b.force_defense));
                            break;
                        case SortingType.Self_RC:
                            Skills.Sort((SkillItem a, SkillItem b) => -a.self_rc.CompareTo(b.self_rc));
                            break;
                        case SortingType.Target_RA:
                            // target_ra and cd are not negated, so they sort lowest first.
                            Skills.Sort((SkillItem a, SkillItem b) => a.target_ra.CompareTo(b.target_ra));
                            break;
                        case SortingType.CD:
                            Skills.Sort((SkillItem a, SkillItem b) => a.cd.CompareTo(b.cd));
                            break;
                        case SortingType.Percent:
                            Skills.Sort((SkillItem a, SkillItem b) => -a.percent.CompareTo(b.percent));
                            break;
                    }
                    break;
                case ItemType.Tool:
                    break;
                case ItemType.Emoticon:
                    break;
            }

            // itemPosition starts at -1 because the while condition pre-increments it, so the
            // first test checks index 0. slotPosition advances only for shown items, so hidden
            // items leave no gaps and the shown ones occupy slots 0, 1, 2 and so on.
            int itemPosition = -1, slotPosition = 0;
            // 檢查插入位置直到小於已擁有的物品數量
            while (++itemPosition < ItemCount(Type))
            {
                // 定義是否顯示
                bool IsDisplay = false;
                // 依Type判斷
                switch (Type)
                {
                    // 類型為頭貼
                    case ItemType.Avatar:
                        // The avatar branch compares Filter with the enum's zero value instead of
                        // with ItemType.Avatar, so it shows all avatars only when the filter holds
                        // that zero value; otherwise it shows those whose type equals the filter.
                        IsDisplay = (Filter == 0 || Avatars[itemPosition].type == Filter);
                        break;
                    // 類型為技能
                    case ItemType.Skill:
                        // 如果Filter類型為技能，或該技能招式類型與篩選類型一樣
                        IsDisplay = (Filter == ItemType.Skill || Skills[itemPosition].type == Filter);
                        break;
                    // 類型為道具
                    case ItemType.Tool:
                        // As with skills, a filter equal to the list's own type shows every tool,
                        // and any other filter keeps only tools of that type.
                        IsDisplay = (Filter == ItemType.Tool || Tools[itemPosition].type == Filter);
                        break;
                    // 類型為表情符號
                    case ItemType.Emoticon:
                        // ItemCount returns 0 for Emoticon, so the loop body never runs for that
                        // type and this branch is not reached from ShowInventoryItems.
                        IsDisplay = true;
                        break;
                }
                // 如果可以被展示
                if (IsDisplay)
                {
                    // 取得下一個欄位的Slot
                    Slot slot = GetSlot(slotPosition++);
                    // GetSlot may return a slot that AllSlotReset just hid, so it is activated
                    // before being filled.
                    slot.gameObject.SetActive(true);
                    // 依Type判斷
                    switch (Type)
                    {
                        // 類型為頭貼
                        case ItemType.Avatar:
                            // 把Slot的頭貼 = 實際資料的通過檢查頭貼項目
                            slot.avatarItem = Avatars[itemPosition];
                            // 呼叫是否為新項目，類型為頭貼，和頭貼項目的編號
                            slot.IsNewItem = CheckIsNewItem(ItemType.Avatar, Avatars[itemPosition].id);
                            break;
                        // 類型為技能
                        case ItemType.Skill:
                            // 把Slot的技能 = 實際資料的通過檢查技能項目
                            slot.skillItem = Skills[itemPosition];
                            // 呼叫是否為新項目，類型為技能，和技能項目的編號
                            slot.IsNewItem = CheckIsNewItem(ItemType.Skill, Skills[itemPosition].id);
                            break;
                        // 類型為道具
                        case ItemType.Tool:
                            // 重載Slot的道具項目
                            slot.toolItem = Tools[itemPosition];
                            // 呼叫是否為新項目，類型為道具，和道具項目的編號
                            slot.IsNewItem = CheckIsNewItem(ItemType.Tool, Tools[itemPosition].id);
                            break;
                        // 類型為表情符號
                        case ItemType.Emoticon:
                            break;
                    }
                    // 初始化該欄位
                    slot.Init(Type);
                }
            }
            // 更新道具裝備狀態
            UpdateEquipState();
        }

        // 更新道具裝備狀態
        public void UpdateEquipState()
        {
            // 依已裝備欄位數 迭代欄位數量次
            int FieldCount = this.FieldCount(slotType);
            // Only the slot list for slotType is checked, and for each active slot the item is
            // compared with the first FieldCount equipped entries from PlayerManager, e.g. indices
            // 0 to 4 for skills, so those arrays must hold at least that many entries.
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                // 檢查為開啟，如果該欄位沒有開啟就不理他了(因為是由前面排開始開啟)
                if (!SlotContainer.GetChild(i).gameObject.activeSelf) { break; }
                // 獲取欄位的Slot控制項
                Slot slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // 設置佈林變數，判斷是否已經被裝備，預設為false
                bool EquipLock = false;
                // EquipLock is overwritten on every pass, so the break on a match is what keeps it
                // true; without the break a later non-matching entry would reset it to false.
                for (int j = 0; j < FieldCount; j++)
                {
                    // 依Type判斷
                    switch (slotType)
                    {
                        // 類型為頭貼
                        case ItemType.Avatar:
                            EquipLock = (slot.avatarItem == PlayerManager.ins().equipAvatars[j]);
                            break;
                        // 類型為技能
                        case ItemType.Skill:
                            // Equality here uses the == operator of the item type, so a slot
                            // counts as equipped only when that comparison with the equipped entry
                            // holds, not when ids merely match.
                            EquipLock = (slot.skillItem == PlayerManager.ins().GetCurrentEquipSkills()[j]);
                            break;
                        // 類型為道具
                        case ItemType.Tool:
                            break;
                        // 類型為表情符號
                        case ItemType.Emoticon:
                            break;
                    }

                    //發現代表有裝備
                    if (EquipLock)
                    {
                        break;
                    }
                }
                // Tool and Emoticon never set EquipLock, so their slots are always shown
                // unequipped.
                slot.Equip(EquipLock);
            }
        }

        // 取得該項目類型中的數量（ex: Type = 頭貼 -> 所有頭貼計數）
        int ItemCount(ItemType Type)
        {
            // The count bounds the display loop in ShowInventoryItems; unknown types and Emoticon
            // give 0, which shows nothing.
            switch (Type)
            {
                case ItemType.Avatar:
                    return Avatars.Count;
                case ItemType.Skill:
                    return Skills.Count;
                case ItemType.Tool:
                    return Tools.Count;
                case ItemType.Emoticon:
                    return 0;
                default:
                    return 0;
            }
        }

        // 取得該項目類型中 可裝備的攜帶欄位數
        public byte FieldCount(ItemType Type)
        {
            // These are the numbers of equip positions per type used by UpdateEquipState,
            // ReloadCurrentEquip and UpdateSkill; default 0 means any other type checks no equip
            // entries and opens no equip slots.
            switch (Type)
            {
                case ItemType.Avatar:
                    // 回傳4
                    return 4;
                case ItemType.Skill:
                    return 5;
                case ItemType.Tool:
                    return 5;
                case ItemType.Emoticon:
                    return 5;
                default:
                    return 0;
            }
        }

        // 獲取遊戲物件的方法
        Slot GetSlot(int Index)
        {
            // 如果Index小於SlotContainer底下的物件數量
            if (Index < SlotContainer.childCount)
            {
                // 傳回第Index個底下的Slot控制項
                return SlotContainer.GetChild(Index).GetComponent<Slot>();
            }
            // When Index reaches childCount a new slot is built from prefabSlot_Props and
            // appended, so callers asking for indices in order grow the container one slot at a
            // time.
            GameObject newSlot = Instantiate(prefabSlot_Props);
            newSlot.transform.SetParent(SlotContainer);
            // 設置新的Slot的RectTransform
            RectTransform rect = newSlot.transform.GetComponent<RectTransform>();
            // After SetParent the new slot's local position and scale are reset so it sits and
            // sizes like the existing slots under the layout.
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            return newSlot.GetComponent<Slot>();
        }

        // 判斷是否為新項目
        private bool CheckIsNewItem(ItemType Type, string id)
        {
            // 初始化為false
            bool IsNewItem = false;
            // 依照Type分類
            switch (slotType)
            {
                // Type為頭貼
                case ItemType.Avatar:
                    break;
                // Type為技能
                case ItemType.Skill:
                    // 取得clientSkillData中的資料
                    SkillsClientData clientSkillData = ClientSaveDataManager.getIns().getSkills();
                    break;
                // Type為道具
                case ItemType.Tool:
                    break;
                // Type為表情符號
                case ItemType.Emoticon:
                    break;
            }
            return false;
        }

        // 重新載入目前裝備
        public void ReloadCurrentEquip()
        {
            // 依已裝備欄位數迭代
            int FieldCount = this.FieldCount(slotType);
            // 循環取得子元件
            for (int i = 0; i < EquipContainer.childCount; i++)
            {
                // 定義佈林變數 判斷是否開啟欄位
                bool isOpen = i < FieldCount;
                // 獲取到子元件的Slot控制項
                Slot slot = EquipContainer.GetChild(i).GetComponent<Slot>();
                // 轉關閉欄位
                slot.gameObject.SetActive(isOpen);
                // 清空Slot的Item集合
                slot.Reset();
                // 如果欄位有開啟
                if (isOpen)
                {
                    // 依Type分類
                    switch (slotType)
                    {
                        // Type為頭貼
                        case ItemType.Avatar:
                            // 取得了PlayerManager中的當前已裝備頭貼位置
                            slot.avatarItem = PlayerManager.ins().equipAvatars[i];
                            break;
                        // Type為技能
                        case ItemType.Skill:
                            // Equip slot i shows equipped entry i, so the order of PlayerManager's
                            // equipped lists decides the slot order.
                            slot.skillItem = PlayerManager.ins().GetCurrentEquipSkills()[i];
                            break;
                        // Type為道具
                        case ItemType.Tool:
                            break;
                        // Type為表情符號
                        case ItemType.Emoticon:
                            break;
                    }
                }
                // 初始化欄位
                slot.Init(slotType);
                // 裝備欄位
                slot.Equip(true);
            }
        }

        /// <summary>
        /// Linear search by id over the current Skills list; when no id matches, a new SkillItem is
        /// returned rather than null, so callers cannot test the result for null to detect a miss.
        /// </summary>
        public SkillItem FindSkill(string ID)
        {
            for (int i = 0; i < Skills.Count; i++)
            {
                if (Skills[i].id == ID)
                {
                    return Skills[i];
                }
            }
            return new SkillItem();
        }

        /// <summary>
        /// Returns the position of the first entry equal by == to skillItem, or null when Skills is
        /// null or nothing matches, so callers must check HasValue before indexing.
        /// </summary>
        public int? SkillFindIndex(SkillItem skillItem)
        {
            if (Skills == null)
            {
                return null;
            }
            for (int i = 0; i < Skills.Count; i++)
            {
                if (skillItem == Skills[i])
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the matching entry in Skills and then, only when equipUI exists and shows the
        /// skill tab, redraws the one visible slot whose skill id matches, leaving the rest of the
        /// panel alone.
        /// </summary>
        public void UpdateSkill(SkillItem skillItem)
        {
            int? FindIndex = SkillFindIndex(skillItem);
            if (FindIndex != null)
            {
                Skills[(int)FindIndex] = skillItem;
            }
            else
            {
                // A missing skill is only logged; the slot refresh below still runs, because it
                // matches slots by id rather than by list position.
                Debug.LogWarning("升級招式「" + skillItem.id + "」，但是找不到該技能");
            }
            //如果目前面板在技能上，就刷新一次
            if (equipUI != null && equipUI.tabType == EquipUI.TabType.Skill)
            {
                for (int i = 0; i < SlotContainer.childCount; i++)
                {
                    //找到當前項目
                    Slot slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                    // Slots are matched by id, so a slot holding an older object of the same skill
                    // is still found and given the new one.
                    if (slot.skillItem != null && slot.skillItem.id == skillItem.id)
                    {
                        // Reset before assigning clears what the slot showed, and Init then
                        // rebuilds it for the skill type.
                        slot.Reset();
                        slot.skillItem = skillItem;
                        slot.Init(ItemType.Skill);

                        //是否已經裝備
                        int FieldCount = this.FieldCount(slotType);
                        bool EquipLock = false;
                        for (int j = 0; j < FieldCount; j++)
                        {
                            EquipLock = (slot.skillItem == PlayerManager.ins().GetCurrentEquipSkills()[j]);
                            //發現代表有裝備
                            if (EquipLock)
                            {
                                break;
                            }
                        }
                        slot.Equip(EquipLock);
                        break;
                    }
                }
            }
        }

        //拿下裝備Slot
        public void NotEquipSelectItem(Item item)
        {
            // Unequips only the first slot whose item id matches; slots with no item are skipped
            // so the id read cannot hit null.
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).GetComponent<Slot>().item != null)
                {
                    if (SlotContainer.GetChild(i).GetComponent<Slot>().item.id == item.id)
                    {
                        SlotContainer.GetChild(i).GetComponent<Slot>().Equip(false);
                        break;
                    }
                }
            }
        }

        //拿下裝備Avatar
        public void NotEquipSelectItemAvatar(AvatarItem avatarItem)
        {
            // Same as above for avatars, matching on lid instead of id.
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).GetComponent<Slot>().avatarItem != null)
                {
                    if (SlotContainer.GetChild(i).GetComponent<Slot>().avatarItem.lid == avatarItem.lid)
                    {
                        SlotContainer.GetChild(i).GetComponent<Slot>().Equip(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the GameObject tag changes here; mainInventory keeps its value, and a true flag
        /// gives "Untagged" while a false one gives "MainInventory".
        /// </summary>
        public void setAsMain()
        {
            if (mainInventory)
            {
                this.gameObject.tag = "Untagged";
            }
            else if (!mainInventory)
            {
                this.gameObject.tag = "MainInventory";
            }
        }

        public void OnUpdateItemList()
        {
            updateItemList();
        }

        /// <summary>
        /// The object is activated before the event fires, so subscribers see the panel already
        /// active; activating also triggers OnEnable, which reloads avatars and skills.
        /// </summary>
        public void openInventory()
        {
            this.gameObject.SetActive(true);
            if (InventoryOpen != null)
            {
                InventoryOpen();
            }
        }

        public void ConsumeItem(Item item)
        {
            if (ItemConsumed != null)
                ItemConsumed(item);
        }

        public void EquiptItem(Item item)
        {
            if (ItemEquip != null)
                ItemEquip(item);
        }

        public void UnEquipItem1(Item item)
        {
            if (UnEquipItem != null)
                UnEquipItem(item);
        }

        /// <summary>
        /// Caches components from this object and from SlotContainer; SlotContainer must be
        /// assigned, or GetComponent is called on null.
        /// </summary>
        public void setImportantVariables()
        {
            PanelRectTransform = this.GetComponent<RectTransform>();

            SlotGridLayout = SlotContainer.GetComponent<GridLayoutGroup>();
            SlotGridRectTransform = SlotContainer.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Each prefab is loaded from Resources only when its field is still null, so values set in
        /// the Inspector win and repeated calls reload nothing already present.
        /// </summary>
        public void getPrefabs()
        {
            if (prefabCanvasWithPanel == null)
            {
                prefabCanvasWithPanel = Resources.Load("Prefabs/Canvas - Inventory") as GameObject;
            }
            if (prefabItem == null)
            {
                prefabItem = Resources.Load("Prefabs/Item") as GameObject;
            }
            if (prefabSlot == null)
            {
                prefabSlot = Resources.Load("Prefabs/Game/Inventory/Slot") as GameObject;
            }
            if (prefabSlot_Props == null)
            {
                prefabSlot_Props = Resources.Load("Prefabs/Game/Inventory/Slot_Props") as GameObject;
            }
            if (prefabDraggingItemContainer == null)
            {
                prefabDraggingItemContainer = Resources.Load("Prefabs/DraggingItem") as GameObject;
            }
            if (prefabPanel == null)
            {
                prefabPanel = Resources.Load("Prefabs/Panel - Inventory") as GameObject;
            }


            setImportantVariables();
        }

        /// <summary>
        /// Clears the list and rebuilds it from the first child of each slot, in slot order, so it
        /// matches what is in the scene; every occupied slot's first child must carry ItemOnObject.
        /// </summary>
        public void updateItemList()
        {
            ItemsInInventory.Clear();
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                Transform _slotOnInventory = SlotContainer.GetChild(i);
                if (_slotOnInventory.childCount != 0)
                {
                    ItemsInInventory.Add(_slotOnInventory.GetChild(0).GetComponent<ItemOnObject>().item);
                }
            }
        }

        /// <summary>
        /// True when an EquipmentSystem component is on this same object.
        /// </summary>
        public bool characterSystem()
        {
            if (this.GetComponent<EquipmentSystem>() != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the list, then adds itemValue to the first item with the same id whose total
        /// stays within maxStack; a full stack is skipped in favour of a later one. For example,
        /// exp 3 plus 2 with maxStack 5 gives 5 and returns true, while maxStack 4 moves on to the
        /// next matching item, and false means no stack could take the amount.
        /// </summary>
        public bool checkIfItemAllreadyExist(string itemID, int itemValue)
        {
            updateItemList();
            for (int i = 0; i < ItemsInInventory.Count(); i++)
            {
                if (ItemsInInventory[i].id == itemID)
                {
                    // The sum is computed as long before the maxStack check, so adding an int to
                    // the stored amount cannot overflow into a small value.
                    long newStack = ItemsInInventory[i].exp + itemValue;
                    if (newStack <= ItemsInInventory[i].maxStack)
                    {
                        ItemsInInventory[i].exp = newStack;
                        GameObject _itemInInventory = getItemGameObject(ItemsInInventory[i]);
                        if (_itemInInventory != null)
                        {
                            // When the item object has a duplicate, its copy of the item also
                            // receives the new amount so both show the same count.
                            if (_itemInInventory.GetComponent<ConsumeItem>().duplication != null)
                            {
                                _itemInInventory.GetComponent<ConsumeItem>().duplication.GetComponent<ItemOnObject>().item.exp = newStack;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each listed item gets its own object in the first empty slot, i.e. one with no child; if
        /// no empty slot remains the item is not placed, since no new slot is created here.
        /// </summary>
        public void addAllItemsToInventory()
        {
            for (int i = 0; i < ItemsInInventory.Count(); i++)
            {
                for (int j = 0; j < SlotContainer.childCount; j++)
                {
                    if (SlotContainer.GetChild(j).childCount == 0)
                    {
                        GameObject _itemObject = Instantiate(prefabItem);
                        _itemObject.GetComponent<ItemOnObject>().item = ItemsInInventory[i];
                        _itemObject.transform.SetParent(SlotContainer.GetChild(j));
                        RectTransform _rt = _itemObject.GetComponent<RectTransform>();
                        _rt.localPosition = Vector3.zero;
                        break;
                    }
                }
            }
            // Runs once after placing so every occupied slot's amount text is updated together.
            stackableSettings();
        }

        public GameObject addItemToInventory(string id, int value)
        {
            // index ends at the first empty slot, or at childCount when every slot is occupied, in
            // which case GetSlot below appends a new slot.
            int index;
            for (index = 0; index < SlotContainer.childCount; index++)
            {
                if (SlotContainer.GetChild(index).childCount == 0)
                {
                    break;
                }
            }
            // Called again here so prefabItem is loaded even if this runs before Awake.
            getPrefabs();

            GameObject _itemObject = Instantiate(prefabItem);
            ItemOnObject _itemOnObject;
            _itemOnObject = _itemObject.GetComponent<ItemOnObject>();
            // itemDatabase must be assigned in the Inspector, as getPrefabs does not load it, and
            // the returned item is given the requested amount in exp.
            _itemOnObject.item = itemDatabase.getItemByID(id);
            _itemOnObject.item.exp = value;

            _itemObject.transform.SetParent(GetSlot(index).transform);
            RectTransform _rt = _itemObject.GetComponent<RectTransform>();
            _rt.localPosition = Vector3.zero;
            _rt.localScale = Vector3.one;

            ItemsInInventory.Add(_itemOnObject.item);
            // indexItemInList records the item's position at the end of ItemsInInventory, valid
            // until the list is rebuilt or shortened.
            _itemOnObject.item.indexItemInList = ItemsInInventory.Count - 1;

            return _itemObject;
        }

        /// <summary>
        /// Destroys the first child of each slot but leaves ItemsInInventory untouched; Unity
        /// destroys objects at the end of the frame, so childCount still counts them until then.
        /// </summary>
        public void deleteAllItems()
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount != 0)
                {
                    Destroy(SlotContainer.GetChild(i).GetChild(0).gameObject);
                }
            }
        }

        /// <summary>
        /// For every occupied slot, child 1 of the item object must be a Text holding the amount;
        /// stackable items show their exp there, moved to (positionNumberX, positionNumberY), and
        /// the text is visible only when stackable is true.
        /// </summary>
        public void stackableSettings()
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount > 0)
                {
                    ItemOnObject _itemOnObject = SlotContainer.GetChild(i).GetChild(0).GetComponent<ItemOnObject>();
                    if (_itemOnObject.item.maxStack > 1)
                    {
                        RectTransform rt = SlotContainer.GetChild(i).GetChild(0).GetChild(1).GetComponent<RectTransform>();

                        Text _amount = SlotContainer.GetChild(i).GetChild(0).GetChild(1).GetComponent<Text>();

                        _amount.text = "" + _itemOnObject.item.exp;
                        _amount.enabled = stackable;

                        rt.localPosition = new Vector3(positionNumberX, positionNumberY, 0);
                    }
                    else {
                        // Items with maxStack 1 or less always hide the amount, whatever stackable
                        // says.
                        Text _amount = SlotContainer.GetChild(i).GetChild(0).GetChild(1).GetComponent<Text>();
                        _amount.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item object whose item is Equal to the argument, or null when no slot
        /// holds it.
        /// </summary>
        public GameObject getItemGameObject(Item item)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount != 0)
                {
                    GameObject _itemGameObject = SlotContainer.GetChild(i).GetChild(0).gameObject;
                    Item _item = _itemGameObject.GetComponent<ItemOnObject>().item;
                    if (_item.Equals(item))
                    {
                        return _itemGameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes matching entries from ItemsInInventory only; the item objects in the slots stay
        /// in the scene.
        /// </summary>
        public void deleteItem(Item item)
        {
            for (int i = 0; i < ItemsInInventory.Count; i++)
            {
                if (item.Equals(ItemsInInventory[i]))
                {
                    ItemsInInventory.RemoveAt(i);
                }
            }
        }

        public void deleteItemFromInventory(Item item)
        {
            for (int i = 0; i < ItemsInInventory.Count; i++)
            {
                if (item.Equals(ItemsInInventory[i]))
                {
                    ItemsInInventory.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes matching entries from the list, then destroys only the first slot object that
        /// holds an equal item.
        /// </summary>
        public void deleteItemFromInventoryWithGameObject(Item item)
        {
            for (int i = 0; i < ItemsInInventory.Count; i++)
            {
                if (item.Equals(ItemsInInventory[i]))
                {
                    ItemsInInventory.RemoveAt(i);
                }
            }

            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount != 0)
                {
                    GameObject _itemGameObject = SlotContainer.GetChild(i).GetChild(0).gameObject;
                    Item _item = _itemGameObject.GetComponent<ItemOnObject>().item;
                    if (_item.Equals(item))
                    {
                        Destroy(_itemGameObject);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the child index of the slot holding an equal item, or -1 when none does, so -1
        /// must be checked before using the result as an index.
        /// </summary>
        public int getPositionOfItem(Item item)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount != 0)
                {
                    Item _item = SlotContainer.GetChild(i).GetChild(0).GetComponent<ItemOnObject>().item;
                    if (item.Equals(_item))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Stored as a byte; None restores the sortingIndex order from OnEnable, CD and Target_RA
        /// sort lowest first, and the other keys sort highest first in ShowInventoryItems.
        /// </summary>
        public enum SortingType : byte
        {
            None,
            Atk,
            Atk_Defense,
            Force,
            Force_Defense,
            Self_RC,
            Target_RA,
            CD,
            Percent
        }
    }
}
