/*
 * Runs the startup patch step, then hands off to login. Awake registers this object as the shared
 * instance, gives the GameUpdater to the AssetLoader and reads local tables and text. Start picks
 * a patch address and starts the updater, whose events drive the progress bars, the status text
 * and the warning boxes. Once all bundles are done, it reads the full tables, icons and effects,
 * then reads login data from a downloaded data file. From that data it registers the servers,
 * enables the ProtocolManager and starts a guest login. A full check deletes the downloaded
 * publish folder and restarts the game.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Updater;
using System.IO;
using DG.Tweening;
using LitJson;
using System.Diagnostics;
using TMPro;
using Debug = UnityEngine.Debug;

public class CheckUpdate : MonoBehaviour
{
    /// <summary>
    /// Shown in the version label with a leading "v", so "0" displays as "v0".
    /// </summary>
    public string gameVersionNum = "0";
    public bool needUpdate;

    /// <summary>
    /// LoadPatchURL shows repoter, fps and option when this is true and hides them when it is
    /// false.
    /// </summary>
    [Header("Private Test")]
    public bool showLog;
    /// <summary>
    /// Chooses both the patch address and whether server addresses come from the downloaded login
    /// data or from the fixed ConnectionAddr values.
    /// </summary>
    public bool privateTest;
    public GameObject repoter;
    public GameObject fps;
    public GameObject option;

    private string url;
    /// <summary>
    /// Passed to DoUpdate together with the patch address.
    /// </summary>
    private const string key = "123456";


    [Header("Patch Update")]
    public GameObject panel_Patch;
    public UpdateConditionBtn btn_UpdateCondition;
    public Slider sl_ItemProgressBar;
    public Slider sl_MainProgressBar;
    public GameObject btn_UpdatePatch;
    public TMP_Text tx_Version;
    private ProtocolManager pm;
    Stopwatch stopwatch;
    GameUpdater updater;
    static CheckUpdate pIns;
    public GameUpdater GetUpdater()
    {
        return updater;
    }
    /// <summary>
    /// Returns the instance set in Awake; before Awake has run it falls back to a scene search,
    /// which gives null when no CheckUpdate exists.
    /// </summary>
    public static CheckUpdate ins()
    {
        if (pIns == null)
        {
            pIns = (CheckUpdate)FindObjectOfType(typeof(CheckUpdate));
        }
        return pIns;
    }
    void Awake()
    {
        pIns = this;
        updater = GameUpdater.instance;
        GetComponent<AssetLoader>().SetUpdater(updater);
        // Local tables and text are read here so they are usable before any bundle is updated; the
        // full tables are read again in OnAllUpdated.
        TableManager.ins().ReadLocalTables();
        Localization.ins().LoadLocalText();
    }

    void Start()
    {
        // LoadPatchURL also sets which debug objects are shown, so calling it has effects beyond
        // returning the address.
        url = LoadPatchURL();
        tx_Version.text = "v"+gameVersionNum;
        if (OptionSetting.ins().changeLanguage) {
        }
        StartUpdater();
        Debug.Log("===---=== change language? " + OptionSetting.ins().changeLanguage);
        Debug.Log("===---=== Address? " + Application.persistentDataPath + " tempAddress " + Application.temporaryCachePath);
    }

    public void StartUpdater()
    {
        updater.DoUpdate("publish/vc", url, key);
        updater.OnOneUpdated += OnOneUpdated;
        updater.OnAllUpdated += OnAllUpdated;
        updater.OnOneUpdating += OnOneUpdating;
        updater.OnOneFailed += OnOneFailed;
        updater.OnConnectFailed += OnConnectFailed;
    }
    //	讀取bundle中
    void OnOneUpdating(UpdateInfo info)
    {
        btn_UpdateCondition.ConditionMsg("Downloading item... " + info.bundleName);
        // The float cast makes the division fractional: 512 of 2048 bytes gives 0.25, not the 0
        // that integer division would give; a zero bundleSize gives NaN or infinity.
        sl_ItemProgressBar.value = (float)info.bundleSizeUpdated / info.bundleSize;
    }
    //	每讀完一個bundle
    void OnOneUpdated(UpdateInfo info)
    {
        Debug.Log("Bundle update completed!! Name: " + info.bundleName + " Size:" + info.bundleSize);
        // Same fraction over bundle counts: after 3 of 12 bundles the bar reads 0.25.
        sl_MainProgressBar.value = (float)info.numBundleUpdated / info.numBundle;

    }
    //	全部完成
    void OnAllUpdated(UpdateInfo info)
    {
        Debug.Log("All bundles update COMPLETE!!!");
        
        btn_UpdateCondition.ConditionMsg("Connecting to Server...");
        // These reads follow the update so that they see the freshly downloaded bundles;
        // PreLoadAssets then depends on that downloaded content.
        TableManager.ins().ReadTables();
        SpriteManager.ins().ReadAllIcons();
        EffectManager.ins().ReadEffects();
        PreLoadAssets();
        btn_UpdatePatch.SetActive(true);
    }
    void OnOneFailed(UpdateInfo info)
    {
        btn_UpdateCondition.ConditionMsg("Click to Continue");
        // With no info there is no bundle name, so a generic warning is shown; otherwise the
        // bundle name is placed before the localized error text.
        if (info == null)
        {
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_UpdateFile_Error);
        }
        else
        {
            WarningUI.Ins().BoxWarningMessage(info.bundleName + Localization.ins().Get_Text("warn_updatefile_error"));
        }
        btn_UpdatePatch.SetActive(true);
    }

    void OnConnectFailed()
    {
        btn_UpdateCondition.ConditionMsg("Click to Continue");
        // Unlike OnOneFailed, this does not show btn_UpdatePatch.
        WarningUI.Ins().BoxWarningMessage("網路異常, 請先確認網路正常後重試");

    }

    void PreLoadAssets()
    {
        // The asset is instantiated before its bundle is destroyed further down with a false flag.
        GameObject temp = (GameObject)Instantiate(updater.LoadAssetBundle("gameobject3", true).LoadAsset("Gameobject3"));

        TextAsset dataText = AssetLoader.ins().LoadData("_liinfo");
        // The parsed login data supplies the SFS servers, the PVP server and the web settings used
        // just below.
        LoginDataType LGDT = JsonMapper.ToObject<LoginDataType>(dataText.text);
        ConnectSFSServer(LGDT);
        ConnectGameServer(LGDT);
        WebSettings.SetWebUrls(LGDT.WebSetting);
        updater.DestroyAssetBundle("gameobject3", false);
        Localization.ins().LoadText();
        pm = GetComponent<ProtocolManager>();
        // The manager is enabled and handed to openIdSetting before GuestLogin, which uses it.
        pm.enabled = true;
        OptionSetting.ins().openIdSetting.pm = pm;
        OptionSetting.ins().openIdSetting.GuestLogin();
        SetPatchProgressPanel(false);
    }
    string LoadPatchURL()
    {
        if (!showLog)
        {
            repoter.SetActive(false);
            fps.SetActive(false);
            option.SetActive(false);
        }
        else
        {
            repoter.SetActive(true);
            fps.SetActive(true);
            option.SetActive(true);
        }

        if (!privateTest)
        {
            return "http://203.0.113.16/SumoExPatch/Android/publish/vc";
        }
        else
        {
            return "http://10.1.1.75:8085/SumoAssets/SumoExPrivatePatch/Android/publish/vc";
        }
    }

    void ConnectSFSServer(LoginDataType ldt)
    {
        if (!privateTest)
        {
            // Registers every SFS2X entry in order; an empty list registers none.
            for (int i = 0; i < ldt.SFS2XServer.Count; i++)
            {
                Debug.Log("----------------sfsip--------------" + ldt.SFS2XServer[i].ip);
                LoginServerManager.GetInstance().addServer(ldt.SFS2XServer[i].ip, ldt.SFS2XServer[i].port, ldt.SFS2XServer[i].fieldname);
            }
        }
        else
        { 
            // Private test ignores the login data and registers the single fixed ConnectionAddr
            // server.
            LoginServerManager.GetInstance().addServer(ConnectionAddr.PrivateSFSIP, ConnectionAddr.PrivateSFSPort, ConnectionAddr.PrivateSFSField); //目前配置所有資料放在Login
        }
    }

    void ConnectGameServer(LoginDataType ldt)
    {
        if (!privateTest)
        {
            // Only the first PVP entry is used, so the login data must contain at least one.
            OptionSetting.ins().SetPVP(ldt.PVPServer[0].ip, ldt.PVPServer[0].port);

        }
        else
        {
            OptionSetting.ins().SetPVP(ConnectionAddr.PrivateGSIP, ConnectionAddr.PrivateGSPort);
        }
    }

    public void SetPatchProgressPanel(bool value = false)
    {
        panel_Patch.SetActive(value);
    }

    public void RemovePatchFiles()
    {
        // Deletes the folder and everything inside it; if the folder is absent, an error is logged
        // and nothing is deleted.
        if (Directory.Exists(Application.persistentDataPath + "/publish"))
        {
            Directory.Delete(Application.persistentDataPath + "/publish", true);
        }
        else
        {
            Debug.LogError("???");
        }

        Debug.Log("removed patch file");
    }

    public void PatchCorrectWarning()
    {
        // Removing before adding keeps UpdatePatch subscribed once, even when this warning is
        // opened repeatedly.
        WarningUI.Ins().OnClickConfirm -= UpdatePatch;
        WarningUI.Ins().BoxWarningMessage("完整檢查需要較久的時間\n進行重新設定更新資料，\n確定要使用完整檢查嗎?", WarningUI.ButtonsOption.OkCancel);
        WarningUI.Ins().OnClickConfirm += UpdatePatch;
    }

    /// <summary>
    /// Runs only after confirmation: the files are deleted before the restart, so the next run of
    /// the updater has no local patch data.
    /// </summary>
    public void UpdatePatch()
    {
        RemovePatchFiles();
        OptionSetting.ins().RestartGame();
        SceneTransition.ins.LoadScene(1);
    }
}
