/// <summary>
/// Holds string identifiers for events, one constant per event.
/// </summary>
public static class GPGSIds
{
    public const string event_test = "YOUR_EVENT_ID";
}
