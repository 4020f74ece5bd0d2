/// <summary>
/// Why a player leaves the arena matchmaker: paired with a player, with a bot, with a PvP bot,
/// timed out, or cancelled by the player.
/// </summary>
public enum RemoveMatchType
{
    normal,
    bot,
    pvbot,
    timer,
    cancel,
}
