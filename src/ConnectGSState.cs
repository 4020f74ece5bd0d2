/// <summary>
/// Tracks whether a game-server connection is in progress, established or lost.
/// </summary>
internal enum ConnectGSState
{
	connecting,
	connected,
	disconnected
}
