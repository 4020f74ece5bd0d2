using UnityEngine;
using Barebones.Networking;
using Barebones.MasterServer;

public class CustomModule : ServerModuleBehaviour
{
    //MSF AuthModule
    private AuthModule _auth;

    private void Awake()
    {
        // Note that our custom module depends on AuthModule, so we need to add a dependency
        AddDependency<AuthModule>();
    }

    /// <summary>
    /// The AuthModule dependency declared in Awake lets GetModule return an initialized instance
    /// here.
    /// </summary>
    public override void Initialize(IServer server)
    {
        base.Initialize(server);

        Debug.Log("Custom Module initialized");

        // Getting instance of an auth module
        _auth = server.GetModule<AuthModule>();

        // Assigning custom request handler
        server.SetHandler((short)0, HandleGetOnlineCount);
    }

    /// <summary>
    /// Handles op code 0 and replies with the number of users AuthModule currently holds as logged
    /// in.
    /// </summary>
    private void HandleGetOnlineCount(IIncommingMessage msg)
    {
        // Return amount of users
        msg.Respond(_auth.LoggedInUsers.Count, ResponseStatus.Default);
    }
}
