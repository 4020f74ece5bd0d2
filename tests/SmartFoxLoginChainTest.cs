using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Servers;
using Xunit;

public class SmartFoxLoginChainTest
{
    [Fact]
    public void LoginZoneKeyOpensGameZoneAndCommandIsAnswered()
    {
        using (SmartFoxServer server = SmartFoxServer.Start(0))
        {
            var events = new List<BaseEvent>();
            var login = new SmartFox(true);
            foreach (string type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN_ERROR, SFSEvent.EXTENSION_RESPONSE })
                login.AddEventListener(type, events.Add);
            login.Connect("127.0.0.1", server.Port);
            login.ProcessEvents();
            Assert.True((bool)events[0].Params["success"]);

            ISFSObject loginParams = SFSObject.NewInstance();
            loginParams.PutInt("t", 0);
            loginParams.PutUtfString("p", "pwd");
            login.Send(new LoginRequest("device-1", "", server.LoginZone, loginParams));
            login.ProcessEvents();
            Assert.Equal("gzl2c", events[1].Params["cmd"]);
            ISFSObject zone = ((SFSObject)events[1].Params["params"]).GetSFSObject("d");
            Assert.Equal(server.Port, zone.GetInt("p"));
            login.Disconnect();

            events.Clear();
            var game = new SmartFox(true);
            foreach (string type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.LOGIN_ERROR, SFSEvent.EXTENSION_RESPONSE })
                game.AddEventListener(type, events.Add);
            game.Connect(zone.GetUtfString("i"), zone.GetInt("p"));
            ISFSObject key = SFSObject.NewInstance();
            key.PutUtfString("p", zone.GetUtfString("k"));
            game.Send(new LoginRequest(zone.GetUtfString("u"), "", zone.GetUtfString("z"), key));
            string skill = server.Account("device-1").Skills[2].Id;
            ISFSObject change = SFSObject.NewInstance();
            change.PutInt("t", 0);
            change.PutInt("i", 4);
            change.PutUtfString("s", skill);
            game.Send(new ExtensionRequest("cukc2z", change));
            game.ProcessEvents();

            Assert.Equal(new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.EXTENSION_RESPONSE }, events.ConvertAll(e => e.Type));
            ISFSObject reply = (SFSObject)events[2].Params["params"];
            Assert.Equal("cukz2c", events[2].Params["cmd"]);
            Assert.Equal(0, reply.GetInt("r"));
            Assert.Equal(skill, reply.GetSFSObject("d").GetUtfStringArray("u")[4]);
            Assert.Equal(4, server.RequestsOf("cukc2z")[0].Params.GetInt("i"));
            game.Disconnect();
        }
    }
}
