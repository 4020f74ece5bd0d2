/*
 * Drives background music, sound effects and voices through an AudioMixer and several
 * AudioSources. Init and the Set*Switch methods take the on/off flags from OptionSetting and move
 * each mixer group between its on and off values, and the Save* methods write the current flags
 * back. On each level load a coroutine keeps playing random BGM clips from a list chosen by scene
 * index. Sound effects and voices rotate through arrays of sources, so as many clips as there are
 * sources can overlap.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using PathologicalGames;
using System.Linq;
using DG.Tweening;
using System.Collections.Generic;

public class SetAudioSwitch : MonoBehaviour
{
    public AudioMixer mainMixer;
    public AudioMixerSnapshot volumeDown, volumeUp;

    /// <summary>
    /// Current switch states, which the Save methods copy to OptionSetting.
    /// </summary>
    bool musicIsOn, sfxIsOn, voiceIsOn;
    public AudioClip clip_Title;
    public AudioSource audioSource_BGM;
    public AudioClip[] BGM_Menu, BGM_Battle;

    [HeaderAttribute("==========    SFX   ==========")]
    public int onSFXVolume;
    public AudioSource[] audioSource_SFX;
    public AudioClip[] SFX_Menu, SFX_Battle;
    [HeaderAttribute("Novice")]
    public AudioClip SFX_MenuBell;
    [HeaderAttribute("Chest")]
    public AudioClip SFX_Gold;
    public AudioClip SFX_GetItem, SFX_OpenChest;

    [HeaderAttribute("==========  Voices  ==========")]
    public int onVoiceVolume;
    public AudioSource audioSource_Speak;
    public AudioSource[] audioSource_Voices;
    public AudioClip[] Talk_CountDown;
    public AudioClip Referee_LvUp;
    [HeaderAttribute("==========    BGM   ==========")]
    public int onBGMVolume = -20, offBGMVolume = -80;
    public int offSFXVolume = -80;
    public int offVoiceVolume = -80;

    /// <summary>
    /// Starting at -1 makes the first PlaySFX or PlayVoice call use index 0.
    /// </summary>
    int index_SFX = -1, index_VoicesSFX = -1;
    float fastFadeIn = 0.01f;

    Coroutine coro_BGMRnd;
    public void Init()
    {
        // Seeds Unity's random generator from a new GUID hash, so BGM and voice picks differ
        // between runs.
        UnityEngine.Random.InitState(System.Guid.NewGuid().GetHashCode());
        SetMusicSwitch(OptionSetting.ins().MusicSwitch);
        SetSfxSwitch(OptionSetting.ins().SfxSwitch);
        SetVoiceSwitch(OptionSetting.ins().VoiceSwitch);
        // SetMusicSwitch has already started whatever clip was assigned; this swaps in the title
        // clip and starts playback again.
        if (OptionSetting.ins().MusicSwitch)
        {
            audioSource_BGM.clip = clip_Title;
            PlayMusic();
        }
    }

    void OnLevelWasLoaded()
    {
        Debug.Log("sni " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // Stops the previous scene's loop, so that only one coroutine changes the BGM clip.
        if (coro_BGMRnd != null)
        {
            StopCoroutine(coro_BGMRnd);
        }
        coro_BGMRnd = StartCoroutine(BGMRandomPlay(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));

        if (OptionSetting.ins().MusicSwitch)
        {
            PlayMusic();
        }
    }

    IEnumerator BGMRandomPlay(int SceneIndex)
    {
        // Scenes 3 and 4 use the battle list, and every other index, including 2, uses the menu
        // list.
        AudioClip[] clip = BGM_Menu;
        if (SceneIndex == 2)
        {
            clip = BGM_Menu;
        }
        else if (SceneIndex == 3 || SceneIndex == 4)
        {
            clip = BGM_Battle;
        }

        while (true)
        {
            // Random.value is scaled by the clip count and truncated: 4 clips and 0.6 give index
            // 2. The loop then waits one clip length and picks again, even while music is switched
            // off.
            audioSource_BGM.clip = clip[(int)(clip.Length * UnityEngine.Random.value)];
            if (OptionSetting.ins().MusicSwitch)
            {
                PlayMusic();
            }
            yield return new WaitForSeconds(audioSource_BGM.clip.length);
        }
    }

    public void SetMusicSwitch(bool isOn)
    {
        musicIsOn = isOn;

        if (isOn)
        {
            // Switching on sets the level at once, then PlayMusic starts a one-second tween to
            // that same level.
            mainMixer.SetFloat("musicVol", onBGMVolume);
            PlayMusic();
        }
        else
        {
            // Switching off sets the off level, then StopMusic starts a one-second tween of
            // musicVol toward -40 and stops the source.
            mainMixer.SetFloat("musicVol", offBGMVolume);
            StopMusic();
        }
    }

    public void SaveMusicSwitchSetting()
    {
        OptionSetting.ins().MusicSwitch = musicIsOn;
    }

    public void SetSfxSwitch(bool isOn)
    {
        sfxIsOn = isOn;

        if (isOn)
        {
            // The SFX and voice switches change only mixer volume, and their sources keep playing.
            mainMixer.SetFloat("sfxVol", onSFXVolume);
        }
        else
        {
            mainMixer.SetFloat("sfxVol", offSFXVolume);
        }
    }

    public void SaveSfxSwitchSetting()
    {
        OptionSetting.ins().SfxSwitch = sfxIsOn;
    }

    public void SetVoiceSwitch(bool isOn)
    {
        voiceIsOn = isOn;

        if (isOn)
        {
            mainMixer.SetFloat("voiceVol", onVoiceVolume);
        }
        else
        {
            mainMixer.SetFloat("voiceVol", offVoiceVolume);
        }
    }

    public void SaveVoiceSwitchSetting()
    {
        OptionSetting.ins().VoiceSwitch = voiceIsOn;
    }

    public void PlayMusic()
    {
        audioSource_BGM.Play();
        FadeUp();
    }

    public void StopMusic()
    {
        FadeDown();
        audioSource_BGM.Stop();
    }

    #region SFX
    public void PlayMenuSFX(int? Index)
    {
        // A null index plays nothing, and index 1 also starts IGameStart after its sound.
        if (Index != null)
        {
            PlaySFX(SFX_Menu[Index.Value]);
        }
        if (Index.HasValue && Index.Value == 1)
        {
            StartCoroutine(IGameStart());
        }
    }

    IEnumerator IGameStart()
    {
        // Waits 5% of the index-1 menu clip's length before picking a voice.
        float delay = SFX_Menu[1].length * 0.05f;
        yield return new WaitForSeconds(delay);

        List<Dictionary<string, string>> enemyTable = TableManager.ins().get_Enemy_All();

        // Tries up to ten random enemies and speaks the first clip shorter than 1.5 seconds; if
        // none qualifies, nothing is spoken.
        for (int i = 0; i < 10; i++)
        {
            int rndEnemyIndex = (int)(enemyTable.Count * UnityEngine.Random.value);
            int enemyID = int.Parse(enemyTable[rndEnemyIndex]["id"]);

            List<Dictionary<string, string>> table = TableManager.ins().get_EnemySE_All();
            // seCount is the number of distinct status values among this enemy's rows, and rndSE
            // scales it and adds 1: 3 statuses and 0.5 give 2.
            int seCount = table.Where(t => int.Parse(t["enemy_id"]) == enemyID).GroupBy(t => t["status"]).Count();

            int rndSE = (int)(seCount * UnityEngine.Random.value + 1);
            string voiceKey = EffectManager.ins().GetActorVoiceKey(enemyID.ToString(), (byte)rndSE);
            AudioClip clip = EffectManager.ins().GetActorVoice(voiceKey);

            if (clip != null && clip.length < 1.5f)
            {
                PlayActorSpeak(clip);
                yield break;
            }
        }
    }

    void PlaySFX(AudioClip clip)
    {
        // Rotates through the sources: with 3 sources the index runs 0, 1, 2, 0.
        index_SFX = (index_SFX + 1) % audioSource_SFX.Length;
        audioSource_SFX[index_SFX].clip = clip;
        audioSource_SFX[index_SFX].Play();
    }

    void PlayVoice(AudioClip clip)
    {
        index_VoicesSFX = (index_VoicesSFX + 1) % audioSource_Voices.Length;
        audioSource_Voices[index_VoicesSFX].clip = clip;
        audioSource_Voices[index_VoicesSFX].Play();
    }

    public void PlayMenuBellSFX()
    {
        PlaySFX(SFX_MenuBell);
    }

    public void PlayBattleSFX(int Index)
    {
        PlaySFX(SFX_Battle[Index]);
    }

    public void PlayCountDown(byte Num)
    {
        // Num is capped at 3, so Talk_CountDown needs four clips for that index. SFX takes
        // precedence, voice plays only when SFX is off, and with both off nothing plays.
        if (Num > 3)
            Num = 3;
        if (sfxIsOn)
            PlaySFX(Talk_CountDown[Num]);
        else if (voiceIsOn)
            PlayVoice(Talk_CountDown[Num]);
    }

    public void PlayLevelUp_Referee()
    {
        PlayVoice(Referee_LvUp);
    }

    public void PlayActorSpeak(AudioClip clip)
    {
        audioSource_Speak.clip = clip;
        audioSource_Speak.Play();
    }

    public enum ChestOption
    {
        Gold,
        GetItem,
        OpenChest,
    }

    public void PlayChestSFX(ChestOption opt)
    {
        AudioClip clip = null;

        switch(opt)
        {
            case ChestOption.Gold:
                clip = SFX_Gold;
                break;
            case ChestOption.GetItem:
                clip = SFX_GetItem;
                break;
            case ChestOption.OpenChest:
                clip = SFX_OpenChest;
                break;
        }

        PlaySFX(clip);
    }

    #endregion

    #region Fade
    public void FadeUp()
    {
        // Tweens musicVol over one second with DOTween: FadeUp goes to the on volume and FadeDown
        // to a fixed -40.
        mainMixer.DOSetFloat("musicVol", onBGMVolume, 1.0f);
    }

    public void FadeDown()
    {
        mainMixer.DOSetFloat("musicVol", -40f, 1.0f);
    }

    /// <summary>
    /// These overloads switch to mixer snapshots instead of tweening musicVol.
    /// </summary>
    public void FadeUp(float fadeTime)
    {
        volumeUp.TransitionTo(fadeTime);
    }

    public void FadeDown(float fadeTime)
    {
        volumeDown.TransitionTo(fadeTime);
    }

    #endregion
}
