/*
 * Holds a user's name, id, access token and raw text, each starting empty.
 */
namespace Heater.Facebook
{
    public class FBUser
    {
        public string Name = string.Empty;
        public string Id = string.Empty;
        public string AccessToken = string.Empty;
        public string raw = string.Empty;
    }
}
