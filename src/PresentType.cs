 /// <summary>
 /// 贈送類型
 /// </summary>
 public enum PresentType
 {
	/// <summary>
	/// NONE comes first, so a default-initialized value is NONE.
	/// </summary>
	NONE,
	CHEST,
	AVATAR,
	ITEM,
	EMOTICONS,
	GOLD,
	ENERGY,
	BONUS,
	RUBY,
	SKILL,
	SKILLS_EXP,
 }
