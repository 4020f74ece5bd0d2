using UnityEngine;

/// <summary>
/// Miss is 0, so a default HitType reads as Miss. The requirement kinds use -2 to -6.
/// </summary>
public enum HitType
{
	Normal = 1,
	Active = 2,
	Miss = 0,
	None = -1,
	/// <summary>
	/// 反擊
	/// </summary>
	CounterAttack = -2,
	/// <summary>
	/// 連段技需求
	/// </summary>
	Critical = -3,
	/// <summary>
	/// 衝刺技需求
	/// </summary>
	Sprint = -4,
	/// <summary>
	/// 踏步技需求
	/// </summary>
	Tread = -5,
	/// <summary>
	/// 抓人技需求
	/// </summary>
	Grab = -6
}
