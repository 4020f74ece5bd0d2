/*
 * Checks that data saved on disk is read back by later code: skills and avatars written by one
 * ClientSaveDataManager are read by a new one, and tables and text load in the language stored in
 * the saved settings. Each test first points Application.persistentDataPath at a new temp folder
 * and deletes that folder at its end.
 */
using System.IO;
using UnityEngine;
using Updater;
using Xunit;

public class SaveDataTest
{
    static void UseFreshSaveFolder()
    {
        // A random file name gives each call its own folder, so no earlier run's saves are read.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sumo-test-" + Path.GetRandomFileName());
    }

    [Fact]
    public void ClientDataSurvivesARestart()
    {
        UseFreshSaveFolder();
        ClientSaveDataManager first = new ClientSaveDataManager();
        Assert.Empty(first.getSkills().datas);
        first.addSkill("10101");
        // 1L << 40 is beyond the int range, so the round trip shows an avatar id keeps all 64
        // bits.
        first.addAvatar(1L << 40);
        first.SaveSkills();
        first.SaveAvatars();

        // Only skills and avatars were added and saved, so the new manager finds those and an
        // empty buddy list.
        ClientSaveDataManager second = new ClientSaveDataManager();
        Assert.Equal(new[] { "10101" }, second.getSkills().datas);
        Assert.Equal(new[] { 1L << 40 }, second.getAvatars().datas);
        Assert.Empty(second.getBuddies().datas);
        Directory.Delete(Application.persistentDataPath, true);
    }

    [Fact]
    public void TablesAreReadInTheSavedLanguage()
    {
        EngineLoop.Reset();
        UseFreshSaveFolder();
        AssetRegistry.BundlesFolder = Path.Combine(System.AppContext.BaseDirectory, "Bundles");
        new GameObject("Patch").AddComponent<AssetLoader>().SetUpdater(GameUpdater.instance);
        // The language is saved under "GameSetting" before ReadTables and LoadText run, so both
        // read it as "eng".
        SaveDataSystem.SaveData(new InGameSetting { Language = "eng" }, "GameSetting");

        TableManager.ins().ReadTables();
        Localization.ins().LoadText();
        Assert.Equal("Trigger area", Localization.ins().Get_Text("skilltriggersign"));
        Directory.Delete(Application.persistentDataPath, true);
    }
}
