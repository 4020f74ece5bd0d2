// Stand-in for the master-server library's player profiles (Barebones.MasterServer): ObservableServerProfile with its properties
// (ObservableInt), the demo's profile factory DemoPlayerProfiles (coins under key 777, starting at 0) and Msf.Server.Profiles.
// FillProfileValues loads the values the master keeps for the player (none yet: the defaults stay) and from then on sends each
// change of a property back to the master, so the next profile of that player starts from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Barebones.Networking;

namespace Barebones.MasterServer
{
    /// <summary>
    /// Only string forms exist here; the library's properties also carry byte forms and batched
    /// updates.
    /// </summary>
    public interface IObservableProperty
    {
        short Key { get; }
        event Action<IObservableProperty> OnDirty;
        string SerializeToString();
        void DeserializeFromString(string value);
    }

    public class ObservableInt : IObservableProperty
    {
        int value;

        public ObservableInt(short key, int defaultValue = 0)
        {
            Key = key;
            value = defaultValue;
        }

        public short Key { get; }
        public int Value => value;
        public event Action<IObservableProperty> OnDirty;

        public void Set(int newValue)
        {
            if (value == newValue) return;
            value = newValue;
            OnDirty?.Invoke(this);
        }

        public void Add(int amount) => Set(value + amount);

        public string SerializeToString() => value.ToString(CultureInfo.InvariantCulture);
        public void DeserializeFromString(string text) { value = int.Parse(text, CultureInfo.InvariantCulture); }
    }

    public class ObservableServerProfile
    {
        readonly Dictionary<short, IObservableProperty> properties = new Dictionary<short, IObservableProperty>();

        public ObservableServerProfile(string username) { Username = username; }

        public string Username { get; }
        public event Action<IObservableProperty> PropertyChanged;

        public void Add(IObservableProperty property)
        {
            properties[property.Key] = property;
            property.OnDirty += p => PropertyChanged?.Invoke(p);
        }

        public T GetProperty<T>(short key) where T : class, IObservableProperty
            => properties.TryGetValue(key, out IObservableProperty p) ? p as T : null;

        internal void Load(Dictionary<short, string> values)
        {
            foreach (KeyValuePair<short, string> v in values)
                if (properties.TryGetValue(v.Key, out IObservableProperty p)) p.DeserializeFromString(v.Value);
        }
    }

    public static class DemoPlayerProfiles
    {
        public const short CoinsKey = 777;

        public static ObservableServerProfile CreateProfileInServer(string username)
        {
            var profile = new ObservableServerProfile(username);
            profile.Add(new ObservableInt(CoinsKey, 0));
            return profile;
        }
    }

    public class MsfProfilesServer
    {
        public delegate void SuccessCallback(bool isSuccessful, string error);

        readonly ClientSocket connection;
        public MsfProfilesServer(ClientSocket connection) { this.connection = connection; }

        public void FillProfileValues(ObservableServerProfile profile, SuccessCallback callback)
        {
            if (!connection.IsConnected)
            {
                callback(false, "Not connected to the master server");
                return;
            }
            connection.SendMessage(MsfOpCodes.FillProfile, profile.Username, (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    callback(false, response.AsString());
                    return;
                }
                profile.Load((Dictionary<short, string>)((IncommingMessage)response).Data);
                profile.PropertyChanged += p =>
                {
                    if (connection.IsConnected)
                        connection.SendMessage(MsfOpCodes.UpdateProfile, new ProfileValue { Username = profile.Username, Key = p.Key, Value = p.SerializeToString() }, null);
                };
                callback(true, null);
            });
        }
    }
}
