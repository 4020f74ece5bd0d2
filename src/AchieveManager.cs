/*
 * Keeps achievement and daily-mission state built from table data, and picks reward icons. Awake
 * creates two MissionManager instances and fills each from its table through LoadAchievementTable.
 * It then disables every daily theme. Each MissionManager holds a MissionStruct that maps an
 * integer condition type to a ThemeStruct, which holds one shared progress value and the ItemInfo
 * entries keyed by ID. Most string-ID calls first find the theme with FindMissionID, treat 0 as
 * not found, then act on the matching ItemInfo. Claiming a reward takes two steps: RequestReward
 * records the ID and sends a request, and GetReward later marks that recorded ID as received.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 成就
/// </summary>
public class AchieveManager : MonoBehaviour
{
	/*{成就類別enum*/
	/// <summary>成就選項 0.無 1.邀請朋友數量 2.輸入邀請碼 3.擁有好友數量 4.技能 5.PVP勝利 6.等級 7.5分 8.擁有頭飾/水母 9.PVE 10.排位賽 11.排位賽積分</summary>
	public enum AchieveOption : byte
	{
		/// <summary>
		/// Numbering restarts at 1 at LoginReward, so every member from LoginReward through
		/// PVRF_ContinuousWin shares its value with a member of the first group; for example
		/// (int)WriteFriendCode and (int)SkillLvUp are both 2. The explicit values also leave 30
		/// and 40 unassigned and give PVA_Count 17 and PVT_Count 16.
		/// </summary>
		None,//0
		/// <summary>成就類別.邀請朋友數量</summary>
		InvitationFriend,//O
		/// <summary>成就類別.輸入邀請碼</summary>
		WriteFriendCode,//X
		/// <summary>成就類別.擁有好友數量</summary>
		Friends,//O
		/// <summary>成就類別.技能</summary>
		Skills,//O
		/// <summary>成就類別.PVP勝利</summary>
		PVPWin,//O
		/// <summary>成就類別.等級</summary>
		Level,//O
		/// <summary>成就類別.5分</summary>
		FiveScore,//X
		/// <summary>成就類別.擁有頭飾/水母</summary>
		Avatar,//O
		/// <summary>成就類別.PVE</summary>
		PVE,//X
		/// <summary>成就類別.排位賽</summary>
		Rank,//O
		/// <summary>成就類別.排位賽積分(最高)</summary>
		RankScore,//O
		/// <summary>成就類別.新手任務 O</summary>
		Novice,//0
		/*--*/

		/// <summary>登入的天數(以註冊天數做計算)</summary>
		LoginReward = 1,//1
		/// <summary>玩家等級</summary>
		SkillLvUp,//2
		/// <summary>PVE-累計勝場</summary>
		PVE_Count,//3
		/// <summary>PVP-累計勝場</summary>
		PVP_Count,//4
		/// <summary>PVF-累計勝場</summary>
		PVF_Count,//5
		/// <summary>獲得技能經驗值</summary>
		Get_SkillExp,//6
		/// <summary>新增好友數量</summary>
		AddFriend,//7
		/// <summary>PVE-最高連勝</summary>
		PVE_ContinuousWin,//8
		/// <summary>PVP-最高連勝</summary>
		PVP_ContinuousWin,//9
		/// <summary>PVF-最高連勝</summary>
		PVF_ContinuousWin,//10
		/// <summary>戰鬥輸出評價-S</summary>
		FightEvaluation,//11
		/// <summary>獲得頭飾種類數量</summary>
		GetAvatar,//12
		/// <summary>PVG-勝利-累計數量</summary>
		PVGA_WinCount,//13
		/// <summary>PVRF決賽-累計勝場</summary>
		PVRF_Count,//14
		/// <summary>PVRF決賽-最高連勝</summary>
		PVRF_ContinuousWin,//15
		/// <summary>PVA-累計勝場</summary>
		PVA_Count = 17,
		/// <summary>PVT-累計勝場</summary>
		PVT_Count = 16,
		/// <summary>消費金幣</summary>
		Cost_Gold = 18,
		/// <summary>消費寶石</summary>
		Cost_Gem,
		/// <summary>場地模式-推土勝利累計勝場</summary>
		WinMode_Push,
		/// <summary>場地模式-車輪戰累計勝場</summary>
		WinMode_Blood,
		/// <summary> 技能組合A-累計勝場</summary>
		SkillCombination_A,
		/// <summary>技能組合B-累計勝場</summary>
		SkillCombination_B,
		/// <summary>技能組合P-累計勝場</summary>
		SkillCombination_P,
		/// <summary>獲得金幣</summary>
		Get_Gold,
		/// <summary>場地模式-時間限制累計勝場</summary>
		WinCondition_Time,
		/// <summary>消費次數</summary>
		Consumption_Count,
		/// <summary>與敵人對話</summary>
		WithEnemy_Dialogue,
		/// <summary>領取時空寶箱</summary>
		Receive_TimeChest,
		/// <summary>連擊-達成數量</summary>
		Fight_Combo = 31,
		/// <summary>觀看其他玩家比賽-影片</summary>
		ObserveOtherPlayer,
		/// <summary>踢飛-達成數量</summary>
		KnockFly_Combo,
		/// <summary>體力消耗-次數</summary>
		Cost_Energy,
		/// <summary>觀看活動廣告-次數</summary>
		ObserveActive,
		/// <summary>場地模式-剩餘生命值(大於25%)累計勝場</summary>
		WinCondition_ResidueHP,
		/// <summary>場地模式-尋找相同子民累計勝場</summary>
		Finding_SameRacial,
		/// <summary>粉紅獅子-獲得寶石勝場</summary>
		Get_PVGA_Gem,
		/// <summary>場地模式-隨機兩技能-累計勝場</summary>
		WinCondition_RandomSkill,
		/// <summary>每日任務-達成數量</summary>
		DailyMission_Count = 41,
	}
	/*--*/
	/*{任務,成就類別*/
	/// <summary>任務-類別</summary>
	public enum MissionType
	{
		/// <summary>
		/// MissionManager.RequestReward switches on this value: DailyMission sends the daily-quest
		/// reward call, and Achievement sends the user-protocol achieve reward call.
		/// </summary>
		DailyMission,
		Achievement,
	}
	/*--*/
	/*{獎勵類別enum*/
	/// <summary>獎勵類別</summary>
	public enum RewardType : byte
	{
		/// <summary>無</summary>
		None,
		/// <summary>寶箱</summary>
		Chest,
		/// <summary>頭飾</summary>
		Avatar,
		/// <summary>道具</summary>
		Tool,
		/// <summary>表情</summary>
		Emoticon,
		/// <summary>金幣</summary>
		Gold,
		/// <summary>飯糰</summary>
		RiceBall,
		/// <summary>幸運之星</summary>
		Bonus,
		/// <summary>寶石</summary>
		Gem,
	}
	/*--*/

	/*{成就圖片*/
	private static AchieveManager _achievement;
	/// <summary>
	/// 取得靜態化的成就管理器
	/// </summary>
	/// <returns></returns>
	public static AchieveManager ins()
	{
		// Returns the instance stored by Awake; it is null until that Awake has run, and a later
		// AchieveManager's Awake replaces it.
		return _achievement;
	}

	/// <summary>
	/// Sprites assigned in the Inspector; of these, only Img_Bonus and Img_RiceBall are returned by
	/// GetSprite in this class.
	/// </summary>
	public Sprite Img_Bar;
	public Sprite Img_Bar_Gray;
	public Sprite Img_Progress;
	public Sprite Img_Progress_Gray;
	public Sprite Img_Bonus;
	public Sprite Img_RiceBall;
	public Sprite Img_ChestClose;
	public Sprite Img_ChestOpen;
	/*--*/
	/*{管理類別*/
	/// <summary>獨立成就管理</summary>
	public MissionManager Achievement;
	/// <summary>獨立每日任務管理</summary>
	public MissionManager DailyMission;
	/*--*/
	public class MissionManager
	{
		/// <summary>差異性 0.每日任務 1.成就</summary>
		public MissionType Type { get; private set; }
		/// <summary>成就、任務須求資料-管理</summary>
		public MissionStruct Mission = new MissionStruct();
		/// <summary>
		/// The type is fixed here and only decides which server call RequestReward makes; the
		/// MissionStruct starts empty until LoadAchievementTable adds items.
		/// </summary>
		public MissionManager(MissionType type)
		{
			Type = type;
		}
		/*{進度主題*/
		/// <summary>設定進度</summary>
		public void SetProgress(string AchieveID, long Progress)
		{
			// Finds the theme that holds this ID and sets that theme's progress, so every item of
			// the same theme sees the new value; an unknown ID logs an error and nothing changes.
			SetProgress(Mission.FindMissionID(AchieveID), Progress);
		}
		/// <summary>設定進度</summary>
		public void SetProgress(int Type, long Progress)
		{
			// 0 is FindMissionID's not-found result, so it is ignored. Any other Type must already
			// be a theme key; otherwise GetStruct returns null and the call throws
			// NullReferenceException.
			if (Type == 0)
				return;
			Mission.GetStruct(Type).SetProgress(Progress);
		}
		/// <summary>取得進度</summary>
		public long GetProgress(string AchieveID)
		{
			return GetProgress(Mission.FindMissionID(AchieveID));
		}
		/// <summary>取得進度</summary>
		public long GetProgress(int Type)
		{
			// Unknown IDs read as 0 progress instead of throwing.
			if (Type == 0)
				return 0;
			return Mission.GetStruct(Type).Progress;
		}
		/// <summary>取得進度比值</summary>
		public float GetProgressPercent(string AchieveID)
		{
			int Type = Mission.FindMissionID(AchieveID);
			if (Type == 0)
				return 0f;
			// Progress belongs to the theme while Demand belongs to the item, so the ratio is
			// theme progress over this item's demand: progress 3 against demand 10 gives 0.3, and
			// progress 15 gives 1.5, since nothing clamps it.
			return Mission.GetStruct(Type).GetProgressPercent(AchieveID);
		}
		/// <summary>(跨類別)集合-已完成項目 數量</summary>
		public int CompleteCount()
		{
			int count = 0;
			// Counts reached items, not received ones, across every theme of this manager; key 0
			// is skipped to match the not-found convention.
			foreach (int Type in Mission.GetKeys())
			{
				if (Type == 0)
					continue;
				List<MissionStruct.ItemInfo> all = Mission.GetStruct(Type).GetAll();
				for (int i = 0; i < all.Count; i++)
				{
					count += (all[i].IsReached) ? 1 : 0;
				}
			}
			return count;
		}
		/*--*/
		/*{是否達標*/
		/// <summary>是否達標</summary>
		public bool Reached(string AchieveID)
		{
			return Reached(Mission.FindMissionID(AchieveID), AchieveID);
		}
		/// <summary>是否達標</summary>
		public bool Reached(int Type, string AchieveID)
		{
			// Unknown IDs read as not reached.
			if (Type == 0)
				return false;
			return Mission.GetStruct(Type).GetDetail(AchieveID).IsReached;
		}
		/// <summary>(達標)</summary>
		public void SetReached(string AchieveID)
		{
			SetReached(Mission.FindMissionID(AchieveID), AchieveID);
		}
		/// <summary>(達標)</summary>
		public void SetReached(int Type, string AchieveID)
		{
			if (Type == 0)
				return;
			Mission.GetStruct(Type).GetDetail(AchieveID).Reached();
		}
		/*--*/
		/*{是否已領取*/
		/// <summary>是否已領取</summary>
		public bool IsReceive(string AchieveID)
		{
			return IsReceive(Mission.FindMissionID(AchieveID), AchieveID);
		}
		/// <summary>是否已領取</summary>
		public bool IsReceive(int Type, string AchieveID)
		{
			// Unlike Reached, an unknown ID reads as already received (true).
			if (Type == 0)
				return true;
			return Mission.GetStruct(Type).GetDetail(AchieveID).IsReceive;
		}
		/// <summary>(已領取)</summary>
		public void SetReceive(string AchieveID, bool IsReceive)
		{
			SetReceive(Mission.FindMissionID(AchieveID), AchieveID, IsReceive);
		}
		/// <summary>(已領取)</summary>
		public void SetReceive(int Type, string AchieveID, bool IsReceive)
		{
			if (Type == 0)
				return;
			// ItemInfo.SetReceive also marks the item reached, even when IsReceive is false.
			Mission.GetStruct(Type).GetDetail(AchieveID).SetReceive(IsReceive);
		}
		/*-*/
		private string requestRewardMissionID;
		/// <summary>(伺服器)請求獎勵</summary>
		public void RequestReward(string AchieveID)
		{
			// Stored so GetReward can find the ID when the server answers; a second RequestReward
			// before that overwrites it, so GetReward then marks only the newer ID.
			requestRewardMissionID = AchieveID;
			switch (Type)
			{
				case MissionType.DailyMission:
					DailyQuestProtocol.GetIns().getDailyQuestReward(AchieveID);
					break;
				case MissionType.Achievement:
					UserProtocol.GetIns().getAchieveReward(AchieveID);
					break;
			}
		}
		/*{設定為領取*/
		/// <summary>請求獎勵後(是否成功,由伺服器端決定)預設為「是成功」</summary>
		public void GetReward()
		{
			// Uses the stored ID rather than a parameter, so RequestReward must come first; with
			// no request yet the ID is null, FindMissionID logs an error and returns 0, and
			// nothing changes.
			string AchieveID = requestRewardMissionID;
			int Type = Mission.FindMissionID(AchieveID);
			if (Type == 0)
				return;
			// Receive sets both received and reached.
			Mission.GetStruct(Type).GetDetail(AchieveID).Receive();
		}
		/*--*/
		/// <summary>(資料)取得主題結構體</summary>
		public MissionStruct.ThemeStruct GetThemeStruct(int Type)
		{
			// Returns null when no item of that type was loaded; GetThemeAll and GetMission call
			// members on this result, so they throw for such a type.
			return Mission.GetStruct(Type);
		}
		/// <summary>(資料)取得所有項目</summary>
		public List<MissionStruct.ItemInfo> GetThemeAll(int Type)
		{
			return Mission.GetStruct(Type).GetAll();
		}
		/// <summary>(資料)取得成就、任務</summary>
		public MissionStruct.ItemInfo GetMission(int Type, string AchieveID)
		{
			return Mission.GetStruct(Type).GetDetail(AchieveID);
		}
		/// <summary>訂閱事項動態</summary>
		public OnDataChange OnRefresh;
		/// <summary>通知更新資料動態(須先訂閱事項動態)*/
		public void Refresh()
		{
			// Invokes every subscribed handler synchronously and does nothing when none is
			// subscribed. None of the setters above call it, so callers must call Refresh after
			// changing state.
			if (OnRefresh != null)
			{
				OnRefresh();
			}
		}
		public delegate void OnDataChange();
		/// <summary>管理成就、任務結構體</summary>
		public class MissionStruct
		{
			/// <summary>管理成就、任務類別，Int以AchieveOption轉換</summary>
			Dictionary<int, ThemeStruct> Theme;
			public MissionStruct()
			{
				Theme = new Dictionary<int, ThemeStruct>();
			}
			/// <summary>新增成就、任務</summary>
			public void Add(int Type, ItemInfo Achieve)
			{
				// Creates a theme on first use of a type, so themes exist only for types with at
				// least one item; a repeated item ID within one theme makes Dictionary.Add throw
				// ArgumentException.
				if (!Theme.ContainsKey(Type))
				{
					Theme.Add(Type, new ThemeStruct(Type));
				}
				Theme[Type].Add(Achieve);
			}
			/// <summary>取得主題結構</summary>
			public ThemeStruct GetStruct(int Type)
			{
				if (Theme.ContainsKey(Type))
					return Theme[Type];
				// Callers that skip the 0 check or pass a type with no loaded items get this null.
				return null;
			}
			/// <summary>搜尋成就、任務 類別ID</summary>
			public int FindMissionID(string ID)
			{
				if (!string.IsNullOrEmpty(ID))
				{
					// Scans themes in dictionary order and returns the first that holds the ID; an
					// ID present in two themes resolves to whichever is enumerated first.
					foreach (int Type in Theme.Keys)
					{
						ItemInfo item = Theme[Type].GetDetail(ID);
						if (item != null)
							return Type;
					}
				}
				// Reached for a null, empty or unknown ID: logs an error and returns 0, which
				// every caller above treats as no match.
				Debug.LogError("AchieveManager Not Find Achieve ID = " + ID + ";");
				return 0;
			}
			public Dictionary<int, ThemeStruct>.KeyCollection GetKeys()
			{
				return Theme.Keys;
			}

			/*{每日任務-初始化(單個類別)Enabled = false*/
			public void DailyMissionInit()
			{
				// Disables each theme that exists at the call; ItemInfo.IsEnabled is separate and
				// stays as loaded. It must run after the table is added, as Awake does.
				foreach (int Type in Theme.Keys)
				{
					Theme[Type].SetEnabled(false);
				}
			}
			/*--*/

			/// <summary>獎勵結構體</summary>
			public struct RewardInfo
			{
				/// <summary>
				/// Holds a byte cast of RewardType; GetSprite casts it back.
				/// </summary>
				public byte Type;
				public string Object_ID;
				public int Object_Num;

				public RewardInfo(RewardType Type, string Object_ID, int Object_Num)
				{
					this.Type = (byte)Type;
					this.Object_ID = Object_ID;
					this.Object_Num = Object_Num;
				}
			}
			/// <summary>成就、任務資訊 結構體</summary>
			public class ItemInfo
			{
				public string ID;
				public string Name;
				public string Icon_ID;
				public string Annotation;
				public long Demand;
				public RewardInfo Reward;
				/// <summary>
				/// Only Reached and SetReceive change this after construction, and both set it to
				/// true, so nothing here clears it.
				/// </summary>
				private bool _IsReached;
				public bool IsReceive;

				/// <summary>
				/// visible, visibleProgress and isEnabled come from the table flags "visible",
				/// "prompt_progress" and "sales" in LoadAchievementTable; a new item starts neither
				/// reached nor received.
				/// </summary>
				public ItemInfo(string id, string name, string icon_id, string annotation, long demand, RewardInfo reward, bool visible, bool visibleProgress, bool isEnabled = true)
				{
					ID = id;
					Name = name;
					Icon_ID = icon_id;
					Annotation = annotation;
					Demand = demand;
					Reward = reward;
					_IsReached = false;
					IsReceive = false;
					IsVisible = visible;
					IsVisibleProgress = visibleProgress;
					IsEnabled = isEnabled;
				}

				/// <summary>是否已達標</summary>
				public bool IsReached
				{
					get
					{
						return _IsReached;
					}
				}
				/// <summary>是否可視</summary>
				public bool IsVisible { get; internal set; }
				/// <summary>是否顯示[進度數]</summary>
				public bool IsVisibleProgress { get; internal set; }
				/// <summary>是否啟用(已開啟服務)</summary>
				public bool IsEnabled { get; private set; }

				/// <summary>[達標項目] → 已達標</summary>
				public void Reached()
				{
					_IsReached = true;
				}
				/// <summary>[達標項目] → 已領取(設定[已領取][已達標])</summary>
				public void Receive()
				{
					SetReceive(true);
				}
				/// <summary>[達標項目] → 設定已領取(TF)(設定[已領取][已達標])</summary>
				public void SetReceive(bool TF)
				{
					// Setting received implies reached, so SetReceive(false) still leaves the item
					// reached.
					_IsReached = true;
					IsReceive = TF;
				}
			}
			/// <summary>成就、任務 主題結構體</summary>
			public class ThemeStruct
			{
				/// <summary>成就、任務類別(同外部面板Theme參考位)</summary>
				private int Type;
				/// <summary>成就、任務資訊 - 部份(於細節位)</summary>
				private Dictionary<string, ItemInfo> Details;
				/// <summary>是否有啟用(有啟用其中一項)</summary>
				public bool IsEnabled { get; private set; }

				public ThemeStruct(int Type)
				{
					this.Type = Type;
					// Progress starts at 0 and IsEnabled at true; DailyMissionInit turns IsEnabled
					// off for daily themes.
					Progress = 0;
					IsEnabled = true;
					Details = new Dictionary<string, ItemInfo>();
				}
				/// <summary>此類別數量</summary>
				public int Count
				{
					get
					{
						return Details.Count;
					}
				}
				/// <summary>進行狀態(尚未增加額外顯示)</summary>
				public long Progress { get; private set; }
				/*{進度主題*/
				/// <summary>設定進度</summary>
				public void SetProgress(long Value)
				{
					Progress = Value;
				}
				/*--*/
				/// <summary>新增成就、任務</summary>
				public void Add(ItemInfo data)
				{
					Details.Add(data.ID, data);
				}
				/// <summary>取得任務成就細節</summary>
				public ItemInfo GetDetail(string ID)
				{
					if (Details.ContainsKey(ID))
						return Details[ID];

					return null;
				}
				/// <summary>(設定)啟用與否</summary>
				public void SetEnabled(bool isEnabled)
				{
					IsEnabled = isEnabled;
				}

				/// <summary>取得主題(成就、任務)的所有項目</summary>
				public List<ItemInfo> GetAll()
				{
					// Builds a new list on each call, so sorting does not touch stored state.
					// Items come back by Demand ascending: demands 50, 10, 30 return as 10, 30,
					// 50. List.Sort is not stable, so items with equal Demand have no fixed order.
					List<ItemInfo> list = new List<ItemInfo>();
					foreach (string key in Details.Keys)
					{
						list.Add(Details[key]);
					}
					list.Sort(delegate (ItemInfo a, ItemInfo b)
					{
						return a.Demand.CompareTo(b.Demand);
					});
					return list;
				}
				/// <summary>取得進度比值</summary>
				public float GetProgressPercent(string AchieveID)
				{
					ItemInfo item = GetDetail(AchieveID);
					if (item != null)
					{
						// Float division: a Demand of 0 gives infinity for nonzero progress and
						// NaN for zero progress.
						return (float)Progress / (float)item.Demand;
					}
					return 0f;
				}
			}
		}
	}

	/*{獎勵圖片選取*/
	public Sprite GetSprite(MissionManager.MissionStruct.RewardInfo Reward)
	{
		// Tool, Emoticon, None and any unlisted byte fall through to the null at the end.
		switch ((RewardType)Reward.Type)
		{
			case RewardType.Gold:
				// Gold and Gem ignore Object_ID and Object_Num and load one fixed icon each.
				return SpriteManager.ins().LoadGoldIcon("gold_mall_00");
			case RewardType.Bonus:
				return Img_Bonus;
			case RewardType.Gem:
				return SpriteManager.ins().LoadGemIcon("ruby_mall_00");
			case RewardType.RiceBall:
				return Img_RiceBall;
			case RewardType.Chest:
				// A chest ID of "0" has no icon. Other IDs look up the chest row and use its
				// closed icon and package number; int.Parse throws if package is not an integer.
				if (Reward.Object_ID == "0")
				{
					return null;
				}
				Dictionary<string, string> chestData = TableManager.ins().get_Chest_Reward(Reward.Object_ID);
				return SpriteManager.ins().LoadChestPackage(chestData["icon_id_close"], int.Parse(chestData["package"]), SpriteManager.ChestState.Close);
			case RewardType.Avatar:
				// Avatar rows supply the icon ID and an item type parsed as a byte; indexing the
				// returned dictionary throws KeyNotFoundException when a field is absent.
				Dictionary<string, string> avatarData = TableManager.ins().get_Avatar_Data(Reward.Object_ID);
				return SpriteManager.ins().LoadAvatarIcon(avatarData["icon_id"], (ItemType)byte.Parse(avatarData["type"]));
			case RewardType.Tool:
				break;
			case RewardType.Emoticon:
				break;
		}
		return null;
	}
	/*--*/
    /*{邀請碼*/
    public void SetRecommenderSuccess()
    {
        // Entering a code reaches the items of the enter-a-code theme; InvitationCodeUI shows them on Refresh.
        MissionManager.MissionStruct.ThemeStruct theme = Achievement.GetThemeStruct((int)AchieveOption.WriteFriendCode);
        // Null when no item of this type was loaded; Refresh is still called.
        if (theme != null)
        {
            foreach (MissionManager.MissionStruct.ItemInfo item in theme.GetAll())
                item.Reached();
        }
        Achievement.Refresh();
    }
    /*--*/
    private void Awake()
	{
        // The static instance is set before loading. TableManager and Localization must already be
        // available, since loading reads both.
        _achievement = this;
        Achievement = new MissionManager(MissionType.Achievement);
        DailyMission = new MissionManager(MissionType.DailyMission);
        LoadAchievementTable(TableManager.ins().get_AchievementAll(), Achievement);
        LoadAchievementTable(TableManager.ins().get_DailyMissionAll(), DailyMission);
        // Runs after the daily table is loaded, because it only disables themes that already
        // exist.
        DailyMission.Mission.DailyMissionInit();
    }
    private void LoadAchievementTable(Dictionary<string, Dictionary<string, string>> data, MissionManager manager)
    {
        foreach (string datakey in data.Keys)
        {
            // Each table row becomes one ItemInfo. Enum.Parse reads object_type as a
            // case-sensitive RewardType name or number and throws on anything else. object_number,
            // condition_type and condition_number are parsed as int or long, so a bad value throws
            // and the remaining rows are not loaded.
            MissionManager.MissionStruct.RewardInfo Reward = new MissionManager.MissionStruct.RewardInfo((RewardType)Enum.Parse(typeof(RewardType), data[datakey]["object_type"]), data[datakey]["object_id"], int.Parse(data[datakey]["object_number"]));
            // condition_type becomes the theme key compared against AchieveOption values; a row
            // with type 0 goes into a theme the string-ID methods cannot reach, because 0 is their
            // not-found value.
            int type = int.Parse(data[datakey]["condition_type"]);
            // Name and description come from Localization keys "name_" + id and "info_" + id, with
            // condition_number passed as the description's argument; Demand is the same
            // condition_number parsed as long.
            MissionManager.MissionStruct.ItemInfo ItemInfo = new MissionManager.MissionStruct.ItemInfo(data[datakey]["id"], Localization.ins().Get_Text("name_" + data[datakey]["id"], new string[0]), data[datakey]["icon_id"], Localization.ins().Get_Text("info_" + data[datakey]["id"], new string[] { data[datakey]["condition_number"] }), long.Parse(data[datakey]["condition_number"]), Reward, data[datakey]["visible"] == "1", data[datakey]["prompt_progress"] == "1", data[datakey]["sales"] == "1");
            manager.Mission.Add(type, ItemInfo);
        }
    }
}
