// Stand-in for UNet's matchmaker client (UnityEngine.Networking.Match.NetworkMatch), the type of NetworkManager.matchMaker. The game
// uses the master server instead and only tests matchMaker against null; nothing starts a matchmaker here.
namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour
    {
    }
}
