/// <summary>
/// Reads a friend code from the link that opened the app (iOS). This build has no native side,
/// so there is never a code.
/// </summary>
public static class AddFriendCode
{
    public static string GetURLString()
    {
        return string.Empty;
    }
}
