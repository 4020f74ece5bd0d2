/// <summary>
/// Column names of the _enemy table.
/// </summary>
public class EnemyDataTable
{
    static readonly EnemyDataTable table = new EnemyDataTable();

    public static EnemyDataTable Table()
    {
        return table;
    }

    public readonly string ID = "id";
    public readonly string NAME = "name";
    public readonly string BODY_ID = "body_id";
}

/// <summary>
/// Column names of the _character table.
/// </summary>
public class CharacterTable
{
    static readonly CharacterTable table = new CharacterTable();

    public static CharacterTable Table()
    {
        return table;
    }

    public readonly string ID = "id";
}
