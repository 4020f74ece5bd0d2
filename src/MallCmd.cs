/// <summary>
/// The shop's SmartFox commands and the keys of their requests and replies. Every mall command
/// string is here, so the zone server can list them. The keys are one to three letters, as in
/// the other protocols.
/// </summary>
public static class MallCmd
{
    /// <summary>
    /// The store list. The reply's "d" holds a MessageKey.Reply object with the fields of Answer.
    /// </summary>
    public static class MallItems
    {
        public const string REQ = "gmic2z";
        public const string RES = "gmiz2c";

        public static class Answer
        {
            public const string EndTime = "t";
            public const string AnotherItems = "a";
            public const string Items = "i";
            public const string Chests = "c";
        }
    }

    /// <summary>
    /// A purchase. A successful reply (MALL_END) holds any of the Answer keys.
    /// </summary>
    public static class BuyMallItem
    {
        public const string REQ = "bmic2z";
        public const string RES = "bmiz2c";

        public static class Request
        {
            public const string ItemType = "t";
            public const string ItemID = "i";
            public const string Amount = "a";
            public const string Receipt = "r";
        }

        public static class Answer
        {
            public const string Skill = "sk";
            public const string SkillTime = "st";
            public const string Avatar = "av";
            public const string Item = "it";
            public const string Chest = "cd";
            public const string Point = "p";
            public const string Silver = "v";
            public const string EnergyBuy = "e";
        }

        /// <summary>
        /// The fields of the Answer.Item object.
        /// </summary>
        public static class BuyItem
        {
            public const string ID = "i";
            public const string Amount = "a";
            public const string Type = "t";
            public const string Start = "s";
            public const string Period = "pd";
        }
    }
}

/// <summary>
/// Keys shared by the replies.
/// </summary>
public static class MessageKey
{
    public const string Reply = "v";
}

/// <summary>
/// Keys of the fields an entry carries, such as a chest in the store list.
/// </summary>
public static class Property
{
    public const string Id = "i";
    public const string Amount = "a";
}
