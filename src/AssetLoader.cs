/*
 * Loads prefabs, audio clips, text data and sprites out of asset bundles through a GameUpdater.
 * SetUpdater must run before any load, because every loader calls the stored updater. Most methods
 * load a bundle, take one or more assets, then release it at once with DestroyAssetBundle. The
 * audio loaders and LoadSpritesFileBundle leave their bundle loaded. The audio ones pair with
 * EffectSFXLoadComplete or ActorSELoadComplete to release it.
 */
using System.Collections.Generic;
using System;

using Updater;
using UnityEngine;

/// <summary>
/// Assetbundle所有的函數
/// </summary>
public class AssetLoader : MonoBehaviour
{
    public Transform OptionCanvas;
    GameUpdater updater;

    private static AssetLoader pIns;

    public static AssetLoader ins()
    {
        // Null until Awake runs; a later instance's Awake replaces it.
        return pIns;
    }
    void Awake()
    {
        pIns = this;
    }
    public void SetUpdater(GameUpdater updater)
    {
        this.updater = updater;
    }

    GameObject panel_CreateRole;

    public Transform panel_Updater;
    public Transform panel_CreateActor;
    public GameObject[] actors;
    int actorsAmount = 3;

    public void LoadCreateRolePanel()
    {
        // Hides the updater panel and shows the actor-creation panel.
        panel_Updater.gameObject.SetActive(false);
        panel_CreateActor.gameObject.SetActive(true);
    }

    public void LoadScene(string stageNum,string levelNum)
    {
        // Bundle "scene/stg_" + stageNum holds prefab "stg_" + stageNum, so stageNum "01" gives
        // "scene/stg_01". The instance stays in the scene and is not returned; GetScene does the
        // same but hands back the instance.
        GameObject effect = Instantiate(updater.LoadAssetBundle("scene/stg_" + stageNum, true).LoadAsset("stg_" + stageNum, typeof(GameObject)) as GameObject);
        updater.DestroyAssetBundle("scene/stg_" + stageNum, false);
    }

    public void LoadScene(string stageID)
    {
        GameObject effect = Instantiate(updater.LoadAssetBundle("scene/" + stageID, true).LoadAsset(stageID, typeof(GameObject)) as GameObject);
        updater.DestroyAssetBundle("scene/" + stageID, false);
    }

    public GameObject GetScene(string stageNum)
    {
        GameObject effect = Instantiate(updater.LoadAssetBundle("scene/" + stageNum, true).LoadAsset(stageNum, typeof(GameObject)) as GameObject);
        updater.DestroyAssetBundle("scene/" + stageNum, false);
        return effect;
    }

    public Dictionary<string, GameObject> LoadEffect(List<string> effectIDList)
    {
        Dictionary<string, GameObject> dictionary = new Dictionary<string, GameObject>();
        AssetBundle assetBundle = updater.LoadAssetBundle("effect", true);
        for (int i = 0; i < effectIDList.Count; i++)
        {
            try
            {
                // Assets missing from the bundle come back null and are skipped silently. An
                // exception, such as a duplicate ID making Dictionary.Add throw, is logged and the
                // loop goes on.
                GameObject gameObject = assetBundle.LoadAsset(effectIDList[i], typeof(GameObject)) as GameObject;
                if (gameObject != null)
                    dictionary.Add(effectIDList[i], gameObject);
            }
            catch (Exception)
            {
                Debug.LogError("Load Asset Not Find Effect, ID = " + effectIDList[i]);
            }
        }
        // The bundle is released only after every ID has been tried.
        this.updater.DestroyAssetBundle("effect", false);
        return dictionary;
    }

    public AudioClip LoadEffectSFX(string name)
    {
        try
        {
            // The name is lowercased before lookup. The bundle stays loaded so later clips can
            // reuse it until EffectSFXLoadComplete. Any exception returns null without logging.
            AudioClip clip = updater.LoadAssetBundle("effectsound", true).LoadAsset(name.ToLower(), typeof(AudioClip)) as AudioClip;
            return clip;
        }
        catch (Exception)
        {
        }
        return null;
    }

    public AudioClip LoadActorVoices(string name)
    {
        try
        {
            // Works like LoadEffectSFX but logs the exception; release the bundle with
            // ActorSELoadComplete.
            AudioClip clip = updater.LoadAssetBundle("chr_se", true).LoadAsset(name.ToLower(), typeof(AudioClip)) as AudioClip;
            return clip;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    public void EffectSFXLoadComplete() 
    {
        updater.DestroyAssetBundle("effectsound", false);
    }

    public void ActorSELoadComplete()
    {
        updater.DestroyAssetBundle("chr_se", false);
    }

    public TextAsset LoadData(string name)
    {
        TextAsset textAsset = updater.LoadAssetBundle("defaultdata/" + name, true).LoadAsset(name, typeof(TextAsset)) as TextAsset;
        updater.DestroyAssetBundle("defaultdata/" + name, false);
        return textAsset; 
    }

    public TextAsset LoadLanguageData(string path, string name)
    {
        TextAsset textAsset = updater.LoadAssetBundle(path + name, true).LoadAsset("text_" + name, typeof(TextAsset)) as TextAsset;
        updater.DestroyAssetBundle(path + name, false);
        return textAsset;
    }

    public UnityEngine.Object LoadSpritesFileBundle(string folderName)
    {
        Dictionary<string, Sprite> dictionary = new Dictionary<string, Sprite>();
        // Returns the bundle itself without releasing it, so the caller owns releasing it.
        UnityEngine.Object assetBundle = updater.LoadAssetBundle("iconui/" + folderName, true);
        return assetBundle;
    }

    public Dictionary<string, Sprite> LoadSpritesFile(string folderName, string spriteName, int amount, int digits = 0, bool fromZero = false,int start = 0,string spriteEndName = "")
    {
        Dictionary<string, Sprite> dictionary = new Dictionary<string, Sprite>();

        AssetBundle assetBundle = updater.LoadAssetBundle("iconui/"+ folderName, true);

        // Without fromZero the numbers run from start+1 to start+amount; with it, from start to
        // start+amount-1. With spriteName "icon_", amount 3, digits 2 and start 0 that gives
        // icon_01 to icon_03 versus icon_00 to icon_02. Sprites missing from the bundle are stored
        // as null values.
        if (!fromZero)
        {
            for (int k = start+1; k <= start+amount; k++)
            {
                string key = spriteName + Digits(k, digits) + spriteEndName;

                Sprite sprite = assetBundle.LoadAsset(key, typeof(Sprite)) as Sprite;
                dictionary.Add(key, sprite);
            }
        }
        else
        {
            for (int k = 0+ start; k < start + amount; k++)
            {
                string key = spriteName + Digits(k, digits) + spriteEndName;
                Sprite sprite = assetBundle.LoadAsset(key, typeof(Sprite)) as Sprite;

                dictionary.Add(key, sprite);
            }
        }

        updater.DestroyAssetBundle("iconui/" + folderName, false);
        return dictionary;
    }

    private string Digits(int number, int digits)
    {
        string text = string.Empty;
        int num = 0;
        // Builds digits from the right while fewer than digits characters are written or any value
        // remains, so it left-pads with zeros: Digits(7, 3) gives "007", Digits(123, 2) gives
        // "123", and Digits(0, 0) gives an empty string.
        while (num++ < digits || number != 0)
        {
            text = number % 10 + text;
            number /= 10;
        }
        return text;
    }

    public Sprite LoadSpriteFile(string folderName, string spriteName)
    {
        Sprite sprite = updater.LoadAssetBundle("iconui/" + folderName, true).LoadAsset(spriteName, typeof(Sprite)) as Sprite;
        updater.DestroyAssetBundle("iconui/" + folderName, false);
        return sprite;
    }

    public Sprite[] LoadSpritesFile(string name)
    {
        // Returns every Sprite sub-asset of the named asset, such as all slices of one sheet, then
        // releases the bundle.
        Sprite[] assetWithSubAssets = updater.LoadAssetBundle("iconui/" + name, true).LoadAssetWithSubAssets<Sprite>(name);
        updater.DestroyAssetBundle("iconui/" + name, false);
        return assetWithSubAssets;
    }

    public void LoadFile(string name)
    {
        TextAsset textAsset = updater.LoadAssetBundle("defaultdata/" + name, true).LoadAsset(name, typeof(TextAsset)) as TextAsset;
        updater.DestroyAssetBundle("defaultdata/" + name, false);
    }
}
