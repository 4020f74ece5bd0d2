/*
 * Runs the asset update at startup, shows its progress, and loads game data after the updater's
 * all-updated event. Start shows the version text and calls StartUpdater. StartUpdater hands the
 * shared GameUpdater to the AssetLoader on the same object, starts the update and attaches three
 * progress handlers. OnAllUpdated reads tables, icons and effects before enabling the skill test
 * manager, so that manager starts with the data already in place.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Updater;
using InventorySys;

public class SkillLoader : MonoBehaviour
{
    string url;
    private const string key = "YOUR_UPDATE_KEY";

    public GameObject panel_Patch;
    public UpdateConditionBtn btn_UpdateCondition;
    public Slider sl_ItemProgressBar;
    public Slider sl_MainProgressBar;

    public Text tx_GameVersion;
    public string gameVersionNum = "0"; 

    public SkillTestManager skillManager;

    GameUpdater updater;

    static SkillLoader pIns;

    public GameUpdater GetUpdater()
    {
        return updater;
    }

    /// <summary>
    /// Falls back to a scene search when called before Awake has set the instance, and returns null
    /// if no SkillLoader exists.
    /// </summary>
    public static SkillLoader ins()
    {
        if (pIns == null)
        {
            pIns = (SkillLoader)FindObjectOfType(typeof(SkillLoader));
        }
        return pIns;
    }

    void Awake()
    {
        pIns = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        url = "http://203.0.113.16/SumoExPatch/Android/publish/vc";
        tx_GameVersion.text = "v" + gameVersionNum;

        if (OptionSetting.ins().changeLanguage)
        {
        }

        
        StartUpdater();
        Debug.Log("===---=== change language? " + OptionSetting.ins().changeLanguage);
        Debug.Log("===---=== Address? " + Application.persistentDataPath + " tempAddress " + Application.temporaryCachePath);
    }

    public void StartUpdater()
    {
        updater = GameUpdater.instance;
        GetComponent<AssetLoader>().SetUpdater(updater);
        updater.DoUpdate("publish/vc", url, key);
        updater.OnOneUpdated += OnOneUpdated;
        updater.OnAllUpdated += OnAllUpdated;
        updater.OnOneUpdating += OnOneUpdating;
    }

    void OnOneUpdating(UpdateInfo info)
    {
        btn_UpdateCondition.ConditionMsg("Downloading item... " + info.bundleName);
        // Fraction of the current bundle downloaded; for example, 512 of 2048 gives 0.25.
        sl_ItemProgressBar.value = ((float)info.bundleSizeUpdated / (float)info.bundleSize);
    }
    void OnOneUpdated(UpdateInfo info)
    {
        Debug.Log("Bundle update completed!! Name: " + info.bundleName + " Size:" + info.bundleSize);
        // Share of bundles finished; for example, 3 of 4 gives 0.75.
        sl_MainProgressBar.value = ((float)info.numBundleUpdated / (float)info.numBundle);
    }

    void OnAllUpdated(UpdateInfo info)
    {
        TableManager.ins().ReadTables();
        SpriteManager.ins().ReadAllIcons();
        EffectManager.ins().ReadEffects();
        skillManager.gameObject.SetActive(true);
    }
}
