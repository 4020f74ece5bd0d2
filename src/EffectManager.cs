/*
 * Loads effect prefabs, their sound clips and enemy voice lines from tables, then serves them by
 * id. Call ReadEffects before any lookup: until then effect lookups find nothing, and the voice
 * and SFX calls hit null fields. ReadEffects fills the effect table, the prefab map and the sound
 * map, then builds the voice manager from the enemy sound-effect table. ActorVoicesManager stores
 * a clip and text per voice key. For each enemy id and status, it also keeps a list of candidate
 * keys with trigger chances, used for random picks. Clear drops the effect data but keeps the
 * voice manager.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class EffectManager
{
    static EffectManager pIns = new EffectManager();
    Dictionary<string, Dictionary<string, string>> table;
    Dictionary<string, GameObject> effect_Dic = new Dictionary<string, GameObject>();
    private Dictionary<string, AudioClip> effect_SFX;
    private ActorVoicesManager actorVoice;
    int effectAmount = 172;

    public EffectManager() { }

    public static EffectManager ins()
    {
        return pIns;
    }

    /// <summary> 讀取特效CSV </summary>
    public void ReadEffects()
    {
        table = TableManager.ins().get_Effect();
        effect_Dic = AssetLoader.ins().LoadEffect(EffectIDList());

        LoadSound();
        LoadActorVoices();
    }
    /// <summary> 取得特效ID List </summary>
    private List<string> EffectIDList()
    {
        // Prefab ids come from each row's id column, in dictionary enumeration order.
        List<string> key = table.Select(effectList => effectList.Value["id"]).ToList();

        return key;
    }
    /// <summary> 依照CSV的設定讀取音效 </summary>
    private void LoadSound()
    {
        // Grouping by sound_id loads each distinct sound once, even when many effects share it.
        // effect_SFX is rebuilt from scratch on every call.
        var sid = table.GroupBy(a => a.Value["sound_id"]).ToList();

        effect_SFX = new Dictionary<string, AudioClip>();
        for (int i = 0; i < sid.Count; i++)
        {
            effect_SFX.Add(sid[i].Key, AssetLoader.ins().LoadEffectSFX(sid[i].Key));
        }

        AssetLoader.ins().EffectSFXLoadComplete();
    }

    /// <summary> load 演員語音 </summary>
    private void LoadActorVoices()
    {
        actorVoice = new ActorVoicesManager();
        var voiceInfo = TableManager.ins().get_EnemySE_All();

        // Actor's SE
        var soundEffect = voiceInfo.GroupBy(t => t["se_id"]);
        // Only the first row of each se_id group is used, so a voice key's text comes from its
        // first occurrence and duplicate keys never reach Dictionary.Add.
        foreach (var voice in soundEffect)
        {
            foreach (var key in voice)
            {
                actorVoice.AddActorVoice(key["se_id"], key["content_information"]);
                break;
            }
        }
        AssetLoader.ins().ActorSELoadComplete();

        // Enemy's SE
        var enemyList = voiceInfo.GroupBy(a => a["enemy_id"]).ToList();
        // Builds, for each enemy, a map from status to a list of (se_id, chance). AddRacial runs
        // once per distinct enemy_id, so its Add cannot repeat.
        for (int i = 0; i < enemyList.Count; i++)
        {
            string enemyID = enemyList[i].Key;
            actorVoice.AddRacial(enemyID);
            var enemyState = voiceInfo.Where(t => t["enemy_id"] == enemyID).GroupBy(t=>t["status"]).ToList();

            for (int j = 0; j < enemyState.Count; j++)
            {
                // status must parse as an integer and chance as a float, otherwise Parse throws
                // FormatException.
                int type = int.Parse(enemyState[j].Key);
                actorVoice.AddState(enemyID, type);

                // Matching compares the row's status text with type.ToString(), so only statuses
                // written in plain integer form, such as 2, gather sounds here.
                var sound = voiceInfo.Where(t => t["enemy_id"] == enemyID && t["status"] == type.ToString()).GroupBy(t => t["se_id"]).ToList();
                for (int k = 0; k < sound.Count; k++)
                {
                    foreach (var info in sound[k])
                    {
                        actorVoice.AddSoundInfo(enemyID, type, info["se_id"], float.Parse(info["chance"]));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>演員說話</summary>
    public void PlayActorVoice(string enemyID, byte type)
    {
        // A null clip means no key was picked or the key had no loaded clip, and nothing plays.
        AudioClip clip = GetActorVoice(enemyID, type);
        if (clip != null)
            OptionSetting.ins().setAudio.PlayActorSpeak(clip);
    }

    /// <summary>傳出語音資訊</summary>
    /// <param name="type">enemy type</param>
    public AudioClip GetActorVoice(string enemyID, byte type)
    {
        string key = actorVoice.GetRandomVoiceKey(enemyID, type);
        return actorVoice.GetVoice(key);
    }

    public string GetActorVoiceKey(string enemyID, byte type)
    {
        return actorVoice.GetRandomVoiceKey(enemyID, type);
    }

    public AudioClip GetActorVoice(string key)
    {
        return actorVoice.GetVoice(key);
    }

    public string GetActorVoiceContent(string key)
    {
        return actorVoice.GetContent(key);
    }

    public GameObject LoadEffect(string id)
    {
        // Unknown ids log an error and return null, so callers must handle a missing prefab.
        if (effect_Dic.ContainsKey(id))
            return effect_Dic[id];
        else
            Debug.LogError("Load Effect Error: not contain this id : " + id);
        return null;
    }

    //for SFX
    public void SettingSFX(string id, ref GameObject Obj)
    {
        // Throws NullReferenceException if ReadEffects has not run. The AudioSource is added only
        // when the effect exists and its sound_id clip was loaded. It is routed through the mixer
        // group of the first SFX source, plays at half volume, and loops when sound_repeat is 1.
        if (table.ContainsKey(id) && effect_SFX.ContainsKey(table[id]["sound_id"]))
        {
            AudioSource sfx = Obj.AddComponent<AudioSource>();
            sfx.clip = effect_SFX[table[id]["sound_id"]];
            sfx.outputAudioMixerGroup = OptionSetting.ins().setAudio.audioSource_SFX[0].outputAudioMixerGroup;
            sfx.volume = 0.5f;
            sfx.playOnAwake = true;
            sfx.loop = table[id]["sound_repeat"] == "1";
        }
    }

    public void Clear()
    {
        // After this, LoadEffect and SettingSFX throw NullReferenceException until ReadEffects
        // runs again. Voice lookups keep working because actorVoice is kept.
        table = null;
        effect_Dic = null;
        effect_SFX = null;
    }

    public class ActorVoicesManager
    {
        private Dictionary<string, VoiceAndContent> actorVoices;
        private Dictionary<string, StateManager> enemySE;

        // Voice struct
        private struct VoiceAndContent
        {
            public AudioClip Clip;
            public string Content;
            public VoiceAndContent(AudioClip clip, string content)
            {
                Clip = clip;
                Content = content;
            }
        }

        // 管理AI語音的Channel
        private class StateManager
        {
            // 手動控制語音事件
            private Dictionary<int, List<SoundEffectInfo>> State;
            public StateManager()
            {
                State = new Dictionary<int, List<SoundEffectInfo>>();
            }
            // 加入可用來的※State
            public void AddState(int stateType)
            {
                State.Add(stateType, new List<SoundEffectInfo>());
            }
            // 將語音加入※State中
            public void AddInfo(int stateType, string key, float percent)
            {
                if (State.ContainsKey(stateType))
                    State[stateType].Add(new SoundEffectInfo(key, percent));
            }
            // 參數為※State
            public string GetRandomKey(int stateType)
            {
                if (State.ContainsKey(stateType) && State.Count > 0)
                {
                    // Picks one entry uniformly by scaling Random.value by the list length, then
                    // returns it only with its own chance. For example, three entries and a value
                    // of 0.5 give index 1; with Percent 0.3, a second draw below 0.3 returns its
                    // key, otherwise null.
                    int index = (int)(UnityEngine.Random.value * State[stateType].Count);
                    if (UnityEngine.Random.value < State[stateType][index].Percent)
                    {
                        return State[stateType][index].Key;
                    }
                }
                return null;
            }
            // 語音資訊
            internal struct SoundEffectInfo
            {
                public string Key;
                public float Percent;
                public SoundEffectInfo(string key, float percent)
                {
                    Key = key;
                    Percent = percent;
                }
            }
        }

        /// <summary>Actor Voice Manager's Constructor</summary>
        public ActorVoicesManager()
        {
            // Reseeds Unity's global random generator from a new Guid hash, which also changes the
            // sequence that any other code using UnityEngine.Random sees.
            UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
            actorVoices = new Dictionary<string, VoiceAndContent>();
            enemySE = new Dictionary<string, StateManager>();
        }
        /// <summary>加入演員音檔並加以記錄</summary>
        public void AddActorVoice(string clipName, string content)
        {
            AudioClip clip = AssetLoader.ins().LoadActorVoices(clipName);
            // Keys whose clip fails to load are not recorded, so GetVoice and GetContent later
            // return null for them.
            if (clip != null)
            {
                actorVoices.Add(clipName, new VoiceAndContent(clip, content));
            }
        }
        /// <summary>加入怪物種類並加以記錄</summary>
        public void AddRacial(string racial)
        {
            // Throws ArgumentException if the same enemy id is added twice.
            enemySE.Add(racial, new StateManager());
        }
        /// <summary>於怪物種類中加入情緒</summary>
        public void AddState(string racial, int state)
        {
            if (enemySE.ContainsKey(racial))
            {
                enemySE[racial].AddState(state);
            }
        }
        /// <summary>於怪物種類的情緒中加入音檔key與其觸發語音比例</summary>
        public void AddSoundInfo(string racial, int state, string key, float percent)
        {
            if (enemySE.ContainsKey(racial))
            {
                enemySE[racial].AddInfo(state, key, percent);
            }
        }
        /// <summary>隨機取得語音KEY值</summary>
        public string GetRandomVoiceKey(string enemyID, int type)
        {
            if (enemySE.ContainsKey(enemyID))
            {
                return enemySE[enemyID].GetRandomKey(type);
            }
            else
            {
                return null;
            }
        }
        /// <summary>取得演員音檔</summary>
        public AudioClip GetVoice(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;

            if (actorVoices.ContainsKey(key))
            {
                return actorVoices[key].Clip;
            }
            return null;
        }

        public string GetContent(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;

            if (actorVoices.ContainsKey(key))
            {
                return actorVoices[key].Content;
            }
            return null;
        }
    }
}
