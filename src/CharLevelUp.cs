/*
 * Shows the character level-up screen. On enable it points the UI canvas at a dedicated level-up
 * camera and builds a copy of the player's actor wearing the equipped avatars. It animates each
 * stat's old value and its gain, using table rows for the previous and current level, and starts a
 * looping coroutine that plays a referee sound and then repeats an actor voice line. Clicks
 * advance Step, and the second click calls CloseLevelUp. CloseLevelUp resets the camera, destroys
 * the actor copy, raises OnClose once and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class CharLevelUp : MonoBehaviour, IPointerClickHandler
{
    public struct InfoStruct
    {
        public Info Old;
        public Info Now;
        /// <summary>
        /// Old is read from the table row for Level - 1, so the level table needs a row for the
        /// previous level as well as the current one.
        /// </summary>
        public InfoStruct(int Level)
        {
            Old = new Info(Level - 1);
            Now = new Info(Level);
        }
        /// <summary>
        /// Returns Now minus Old for the chosen stat. For Level this is always 1, because the
        /// constructor uses Level - 1 and Level. Any InfoType outside the four cases returns 0.
        /// </summary>
        public float Difference(InfoType Type)
        {
            switch (Type)
            {
                case InfoType.Level:
                    return Now.Lv - Old.Lv;
                case InfoType.Health:
                    return Now.Hp - Old.Hp;
                case InfoType.Size:
                    return Now.Size - Old.Size;
                case InfoType.Mass:
                    return Now.Mass - Old.Mass;
            }
            return 0;
        }
        public struct Info
        {
            public int Lv;
            public int Hp;
            public float Size;
            public float Mass;
            public Info(int Level)
            {
                Lv = Level;
                Dictionary<string, string> WHLv = TableManager.ins().get_Level(Lv.ToString());
                Hp = int.Parse(WHLv["hp"]);
                Size = float.Parse(WHLv["size"]);
                float mass = float.Parse(WHLv["mass"]);
                // The table mass is turned into a whole number offset from 120, with the cast
                // truncating. For example, 1.25 gives (0.25 * 1000) = 250, so Mass is 370.
                Mass = 120 + (int)((mass - 1) * 1000);
            }
        }
    }
    /// <summary>
    /// Members start at 1, so the default value 0 matches no case in Difference and yields 0.
    /// </summary>
    public enum InfoType { Level = 1, Health, Size, Mass }

    public Transform actorPos;
    public GameObject prefab_Attr;
    public Transform panel_Detail;
    private GameObject actor;
    private Animator actorAnim;
    /// <summary>
    /// Counts clicks since the screen opened; CloseLevelUp sets it back to 0.
    /// </summary>
    private byte Step;
    string attrField = "LvAttributeLabel";

    public delegate void OnCloseHandle();
    /// <summary>
    /// OnClose forwards add and remove to this delegate. CloseLevelUp invokes it and then clears
    /// it.
    /// </summary>
    event OnCloseHandle cal;
    public event OnCloseHandle OnClose
    {
        add { cal += value; }
        remove { cal -= value; }
    }

    public void OnEnable()
    {
        OptionSetting.ins().canvas.worldCamera = OptionSetting.ins().camera_LevelUp;
        OptionSetting.ins().camera_LevelUp.gameObject.SetActive(true);
        // The panel's Image must take raycasts, or OnPointerClick never fires and the screen
        // cannot close.
        transform.GetComponent<Image>().raycastTarget = true;
        CreateActor();
        DisplayInfo();
        StartCoroutine(LevelUpReplay());
    }
    private void CreateActor()
    {
        //不從ActorUI，因為佈屬到角色上的道具要特別設定，暫時無法獨立出來
        //目前在這裡先創一份一樣的角色出來

        //Create Actor
        GameObject tSource = (GameObject)Resources.Load("Prefabs/Game/Actor/" + PlayerManager.ins().BodyId, typeof(GameObject));
        actor = Instantiate(tSource);

        //Set Actor Parent  
        actor.transform.SetParent(actorPos, false);

        //Set actor size
        float CurrenSize = actor.transform.localScale.x;
        // Copies the X scale to all three axes, so the actor ends up uniformly scaled even if the
        // prefab's axes differ.
        actor.transform.localScale = new Vector3(CurrenSize, CurrenSize, CurrenSize);

        //Wear Avatars
        List<InventorySys.AvatarItem> Avatars = PlayerManager.ins().equipAvatars;
        for (int i = 0; i < Avatars.Count; i++)
        {
            AvatarManager.ins().LoadAvatar(actor.transform, Avatars[i]);
        }

        //Set animation
        actorAnim = actor.GetComponent<Animator>();

        //起手勢
        actorAnim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/StandBy", typeof(RuntimeAnimatorController));

    }
    private void DisplayInfo()
    {

        AttributeManager attr = GameCore.GetSystem<AttributeManager>();
        // attrField tags these labels, so CloseLevelUp can clear exactly this set from the shared
        // pool.
        attr.Init(prefab_Attr, panel_Detail);
        attr.ResetAttrPool(attrField);
        // Reads the current CharLevel, so that value must already hold the new level when the
        // screen is enabled.
        InfoStruct Info = new InfoStruct(PlayerManager.ins().CharLevel);

        attr.AnimAttribute(Info.Old.Lv.ToString(), Info.Difference(InfoType.Level).ToString(), AttributeType.LEVEL, attrField, (byte)1);
        attr.AnimAttribute(Info.Old.Hp.ToString(), Info.Difference(InfoType.Health).ToString(), AttributeType.HP, attrField, (byte)2);
        // Size and mass gains are formatted with two decimals; a mass gain of 250 shows as
        // "250.00".
        attr.AnimAttribute(Info.Old.Size.ToString(), Info.Difference(InfoType.Size).ToString("0.00"), AttributeType.SIZE, attrField, (byte)3);
        attr.AnimAttribute(Info.Old.Mass.ToString(), Info.Difference(InfoType.Mass).ToString("0.00"), AttributeType.WIEGHT, attrField, (byte)4);
    }
    private IEnumerator LevelUpReplay()
    {
        OptionSetting.ins().setAudio.PlayLevelUp_Referee();
        // The LevelUp animation starts only after the referee clip has played through.
        yield return new WaitForSeconds(OptionSetting.ins().setAudio.Referee_LvUp.length);
        actorAnim.SetBool("LevelUp", true);

        // Loops until CloseLevelUp calls StopAllCoroutines. Each pass waits 0.5 s plus the clip
        // length; when no clip is returned, it tries again every 0.5 s.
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
    public void OnPointerClick(PointerEventData eventData)
    {
        // Pre-increment means the first click makes Step 1 and the second makes it 2, which closes
        // the screen.
        if (++Step >= 2) CloseLevelUp();
    }
    public void CloseLevelUp()
    {
        Step = 0;
        GameCore.GetSystem<AttributeManager>().ResetAttrPool(attrField);
        OptionSetting.ins().canvas.worldCamera = null;
        OptionSetting.ins().camera_LevelUp.gameObject.SetActive(false);
        StopAllCoroutines();
        Destroy(actor);
        // Subscribers are called once and then removed, so each opening needs fresh subscriptions.
        if (cal != null) cal();
        cal = null;
        this.gameObject.SetActive(false);
    }
}
