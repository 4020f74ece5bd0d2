/// <summary>
/// 玩家連結伺服器相關位置與資訊
/// </summary>
public static class ConnectionAddr
{
    /// <summary>
    /// Web page base address; the four constants after it give each build platform's public patch
    /// location.
    /// </summary>
    public const string LoadWeb = "http://10.1.1.82/sumogmp/web/app/#/phones/";
    public const string WinUpdate = "http://203.0.113.16/SumoExPatch/StandaloneWindows/publish/vc";
    public const string OSXUpdate = "http://203.0.113.16/SumoExPatch/StandaloneOSXIntel/publish/vc";
    public const string AndroidUpdate = "http://203.0.113.16/SumoExPatch/Android/publish/vc";
    public const string iOSUpdate = "http://203.0.113.16/SumoExPatch/iOS/publish/vc";

	/// <summary>
	/// Private-patch counterparts of the public per-platform locations, served from a separate host
	/// and port.
	/// </summary>
	public const string PrivateWinUpdate = "http://10.1.1.75:8085/SumoAssets/SumoExPrivatePatch/StandaloneWindows/publish/vc";
	public const string PrivateOSXUpdate = "http://10.1.1.75:8085/SumoAssets/SumoExPrivatePatch/StandaloneOSXIntel/publish/vc";
	public const string PrivateAndroidUpdate = "http://10.1.1.75:8085/SumoAssets/SumoExPrivatePatch/Android/publish/vc";
	public const string PrivateiOSUpdate = "http://10.1.1.75:8085/SumoAssets/SumoExPrivatePatch/iOS/publish/vc";

	/// <summary>
	/// Private SFS host and port, plus the field name paired with them.
	/// </summary>
	public const string PrivateSFSIP = "10.1.1.75";
	public const int PrivateSFSPort = 9933;
	public const string PrivateSFSField = "LoginServer";

	/// <summary>
	/// Private game-server host and port, kept apart from the SFS settings above.
	/// </summary>
	public const string PrivateGSIP = "10.1.1.146";
	public const int PrivateGSPort = 5000;
}
