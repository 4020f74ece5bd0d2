using System.IO;
using UnityEngine;
using Xunit;

public class SaveDataTest
{
    [Fact]
    public void ClientDataSurvivesARestart()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sumo-test-" + Path.GetRandomFileName());
        ClientSaveDataManager first = new ClientSaveDataManager();
        Assert.Empty(first.getSkills().datas);
        first.addSkill("10101");
        first.addAvatar(1L << 40);
        first.SaveSkills();
        first.SaveAvatars();

        ClientSaveDataManager second = new ClientSaveDataManager();
        Assert.Equal(new[] { "10101" }, second.getSkills().datas);
        Assert.Equal(new[] { 1L << 40 }, second.getAvatars().datas);
        Assert.Empty(second.getBuddies().datas);
        Directory.Delete(Application.persistentDataPath, true);
    }
}
