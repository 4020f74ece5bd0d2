using UnityEngine;

/// <summary>
/// A fighter's voice: the lines of its _enemy_se rows (by its enemy or racial id), drawn through
/// EffectManager by status (VoiceType) and spoken from the fighter through the voice channel.
/// </summary>
public class ActorVoices : MonoBehaviour
{
    private string voiceId;
    private bool win;
    private AudioSource speaker;
    private AudioClip resultClip;

    public void Init(string racialOrEnemyId, bool isPlayer)
    {
        voiceId = racialOrEnemyId;
        if (speaker == null)
        {
            speaker = gameObject.AddComponent<AudioSource>();
            speaker.playOnAwake = false;
            // Through the speech source's mixer group, so the voice switch governs it.
            if (OptionSetting.ins() != null && OptionSetting.ins().setAudio != null && OptionSetting.ins().setAudio.audioSource_Speak != null)
                speaker.outputAudioMixerGroup = OptionSetting.ins().setAudio.audioSource_Speak.outputAudioMixerGroup;
        }
    }

    public void Cast_Skill(Skill_Type type)
    {
        switch (type)
        {
            case Skill_Type.ASkill:
                Speak(VoiceType.askill);
                break;
            case Skill_Type.BSkill:
                Speak(VoiceType.bskill);
                break;
            case Skill_Type.PSkill:
                Speak(VoiceType.pskill);
                break;
        }
    }

    /// <summary>
    /// Hit by the opponent's P skill.
    /// </summary>
    public void BeCast_P()
    {
        Speak(VoiceType.becastp);
    }

    /// <summary>
    /// The end of the fight: the win or the lose line, remembered for Result().
    /// </summary>
    public void Result(bool win)
    {
        this.win = win;
        Result();
    }

    /// <summary>
    /// Says the last result's line again.
    /// </summary>
    public void Result()
    {
        resultClip = Speak(win ? VoiceType.win : VoiceType.lose);
    }

    public void StopResult()
    {
        if (speaker != null && resultClip != null && speaker.clip == resultClip)
            speaker.Stop();
        resultClip = null;
    }

    /// <summary>
    /// Draws a line of that status (a line may be skipped by its chance) and says it; returns the
    /// clip said, or null.
    /// </summary>
    AudioClip Speak(VoiceType type)
    {
        if (string.IsNullOrEmpty(voiceId) || speaker == null)
            return null;
        AudioClip clip = EffectManager.ins().GetActorVoice(voiceId, (byte)type);
        if (clip != null)
        {
            speaker.clip = clip;
            speaker.Play();
        }
        return clip;
    }
}
