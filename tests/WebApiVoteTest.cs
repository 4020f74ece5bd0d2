using System.Net.Http;
using System.Text.Json;
using Xunit;

public class WebApiVoteTest
{
    [Fact]
    public void AllLogCountsLatestVotePerUserAndWins()
    {
        using (var web = Servers.WebApiServer.Start(0))
        using (var http = new HttpClient())
        {
            string Get(string path) => http.GetStringAsync(web.BaseUrl + path).Result;
            Get("exSetUserVote?User=a&Vote=10001");
            Get("exSetUserVote?User=b&Vote=10002");
            Get("exSetUserVote?User=a&Vote=10002");
            Get("exWriteLog?p1=10001&p2=10003&w=10003&r=1");
            Assert.Equal("10002", Get("exUserVote?User=a"));

            // The field names are those of ExScoreManager's AllBattleLogs, CandidateVoteCount and CandidateDatas.
            var all = JsonDocument.Parse(Get("exAllLog")).RootElement;
            Assert.Equal("[{\"Id\":10002,\"VoteCount\":2}]", all.GetProperty("vote").GetRawText());
            Assert.Equal("[{\"Id\":10003,\"TargetPlayer\":10001,\"WinCount\":1}]", all.GetProperty("data").GetRawText());
        }
    }
}
