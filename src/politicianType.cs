/// <summary>
/// The three politicians, by id minus 10001.
/// </summary>
public enum politicianType
{
    politician_10001 = 0,
    politician_10002 = 1,
    politician_10003 = 2,
}

/// <summary>
/// How players are paired in the politician matchmaking.
/// </summary>
public enum politicianMatchType
{
    AccMean,
    Mainstream,
}
