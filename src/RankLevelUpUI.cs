/*
 * Plays the rank-change ceremony. It checks that both ranks lie between 1 and 10 and borrows the
 * menu's actor panel and actor. It then starts the level-up animation and voice loop and tweens
 * the rank icon from the old rank to the new one. The first click, or the tweens finishing on
 * their own, puts the icon in its final state and sets step to 1, and the next click closes. Close
 * restores the actor panel's earlier display option and raises OnClose once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public partial class RankLevelUp: MonoBehaviour, IPointerClickHandler
{
    public delegate void OnCloseHandler();
    public event OnCloseHandler OnClose
    {
        add { cat += value; }
        remove { cat -= value; }
    }

    GameObject Actor;
    Animator actorAnim;
    public GameObject effect;
    public RectTransform img_Rank;
    int step = 0;
    ActorUI.DisplayOption actorDisOpt;
    public int originalRank;
    public int newRank;

    /// <summary>
    /// Holds the OnClose subscribers; they are invoked and cleared together.
    /// </summary>
    event OnCloseHandler cat;

    private void OnEnable()
    {
        step = 0;
        // When a rank is out of range, the object is deactivated and subscribers are still
        // notified straight away, without Close running.
        if (originalRank < 1 || originalRank > 10 || newRank < 1 || newRank > 10)
        {
            Debug.LogError("Original Rank " + originalRank + ", Variety Rank " + newRank);
            this.gameObject.SetActive(false);
            if (cat != null) cat();
            cat = null;
            return;
        }

        // Saved so that Close can return the actor panel to its earlier display option.
        actorDisOpt = MenuUI.ins().panel_Actor.GetDisplayState();
        CatchActor(true);
        StartCoroutine(LevelUpReplay());
        RankDisplay();
    }
    /// <summary>
    /// Must be called before the object is enabled, because OnEnable reads and validates these
    /// fields.
    /// </summary>
    public void SetRankVariety(byte originalRank, byte newRank)
    {
        this.originalRank = originalRank;
        this.newRank = newRank;
    }

    private void CatchActor(bool isCatch = true)
    {
        if (isCatch)  MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.Actor);
        MenuUI.ins().panel_Actor.actorPos.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 168.71f, 0));

        Actor = MenuUI.ins().panel_Actor.actorObject;
        // Catching moves the actor to (1, 0, 5) for the ceremony; releasing puts it back at the
        // local origin.
        Actor.transform.localPosition = isCatch == false ? Vector3.zero : new Vector3(1, 0, 5);
        actorAnim = Actor.GetComponent<Animator>();
    }


    private IEnumerator LevelUpReplay()
    {
        OptionSetting.ins().setAudio.PlayLevelUp_Referee();
        // Unlike the character level-up screen, the animation starts at once without waiting for
        // the referee clip.
        actorAnim.SetBool("LevelUp", true);

        while (true)
        {
            AudioClip Clip = EffectManager.ins().GetActorVoice(PlayerManager.ins().RoleId, (byte)VoiceType.takebyeff3);
            float duration = 0.5f;
            if (Clip != null)
            {
                duration += Clip.length;
                OptionSetting.ins().setAudio.PlayActorSpeak(Clip);
            }
            yield return new WaitForSeconds(duration);
        }
    }
    private void RankDisplay()
    {
        effect.SetActive(false);

        img_Rank.GetComponent<Image>().sprite = SpriteManager.ins().LoadRankIcon((byte)originalRank);
        img_Rank.localScale = normalSize;

        // The icon shrinks to zero over 1.5 s, then switches to the new rank's sprite and grows
        // back over 2 s with a strong overshoot. It finishes in RankDisplayEnding.
        img_Rank.DOScale(Vector3.zero, 1.5f).SetEase(Ease.InBack, 2f).OnComplete(() =>
        {
            effect.SetActive(true);
            img_Rank.GetComponent<Image>().sprite = SpriteManager.ins().LoadRankIcon((byte)newRank);
            img_Rank.localScale = Vector3.zero;
            img_Rank.DOScale(normalSize, 2f).SetEase(Ease.OutBack, 5f).OnComplete(() =>
            {
                RankDisplayEnding();
            });
        });
    }
    private void RankDisplayEnding()
    {
        img_Rank.GetComponent<Image>().sprite = SpriteManager.ins().LoadRankIcon((byte)newRank);
        // Pauses the running tween so that a click during the animation leaves the new sprite at
        // full size.
        img_Rank.DOPause();
        img_Rank.localScale = normalSize;
        // Setting step to 1 means the next click increments it to 2 and closes, whether the ending
        // came from the tween or from a click.
        step = 1;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        ++step;
        switch (step)
        {
            case 1:
                RankDisplayEnding();
                break;
            case 2:
                Close();
                break;
        }
    }
    public void Close()
    {
        StopAllCoroutines();
        CatchActor(false);
        MenuUI.ins().panel_Actor.Display(actorDisOpt);

        actorAnim.SetBool("LevelUp", false);
        this.gameObject.SetActive(false);
        // The rank-change notice is closed only when step has reached 2 through the clicks.
        if(step==2) RankGameProtocol.GetIns().closeRankChangeNotice();
        if (cat != null) cat();
        cat = null;
    }
}
