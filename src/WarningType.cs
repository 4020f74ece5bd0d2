/// <summary>
/// What the open warning is about, so the retry button knows what to redo.
/// </summary>
public enum WarningType
{
    None,
    Connection,
    FileLost,
}
