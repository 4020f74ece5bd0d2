 using UnityEngine;
 
/// <summary>
/// Values start at 1, so a default of 0 names no member. SKILL_LEVEL (8) and LEVEL (14) share a
/// description but are distinct values.
/// </summary>
public enum AttributeType
{
	/// <summary>
	/// 類型
	/// </summary>
	TYPE = 1,
	/// <summary>
	/// 攻擊力
	/// </summary>
	ATK = 2,
	/// <summary>
	/// 力量
	/// </summary>
	FORCE = 3,
	/// <summary>
	/// 抗性
	/// </summary>
	SELF_RC = 4,
	/// <summary>
	/// 擊抗
	/// </summary>
	TARGET_RA = 5,
	/// <summary>
	/// 冷卻
	/// </summary>
	CD = 6,
	/// <summary>
	/// 成功機率
	/// </summary>
	PERCENT = 7,
	/// <summary>
	/// 等級
	/// </summary>
	SKILL_LEVEL = 8,
	/// <summary>
	/// 力量防禦百分比
	/// </summary>
	FORCE_DEFENSE = 9,
	/// <summary>
	/// 攻擊防禦百分比
	/// </summary>
	ATK_DEFENSE = 10,
	/// <summary>
	/// 體積
	/// </summary>
	SIZE = 11,
	/// <summary>
	/// 重量
	/// </summary>
	WIEGHT = 12,
	/// <summary>
	/// 血量
	/// </summary>
	HP = 13,
	/// <summary>
	/// 等級
	/// </summary>
	LEVEL = 14
}
