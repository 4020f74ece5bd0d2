/// <summary>
/// Holds no state and no behaviour; its only member is an empty constructor.
/// </summary>
public class CheckEnemyPos
{
    public CheckEnemyPos()
    {
    }
}
