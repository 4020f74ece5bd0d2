/*
 * Shows pop-up numbers and images for a player and turns buff ids into stat changes. Value pop-ups
 * either go through FloatingTextController or spawn a pooled PopUpValueUI under the game UI.
 * PopUpImage instantiates one directly and records its sprite in a decision list that is cleared
 * each time the component is enabled. AddBuff reads the buff's table row by id, parses its
 * direction type and, for most types, adds a StatBuff component bound to playerControl; retaliate
 * triggers a counter attack instead.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class PopUpState : MonoBehaviour
{
    /// <summary>
    /// Must be set before AddBuff runs, since buff amounts and every StatBuff it creates read this
    /// player's data.
    /// </summary>
    [HideInInspector]
    public PlayerControl playerControl;

    public GameObject popUpValuePref;
    public List<Sprite> statSprite = new List<Sprite>();
    public float flyDistance = 5;

    private Transform canvas;
    private GameObject popUpValue;
    private List<Sprite> decisionSprites = new List<Sprite>();
    private Dictionary<string, string> buffInfo = new Dictionary<string, string>();

    /// <summary>
    /// value indexes statSprite, so it must lie between 0 and statSprite.Count - 1.
    /// </summary>
    public void AddDecision(int value)
    {
        decisionSprites.Add(statSprite[value]);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes by the caller show up here.
    /// </summary>
    public List<Sprite> GetDecisionSprite()
    {
        return decisionSprites;
    }

    void Start()
    {
        // The canvas field stays null until Start runs, and the pool spawns and PopUpImage use it
        // as the parent.
        canvas = GameUI.ins().transform;
    }

    void OnEnable()
    {
        decisionSprites.Clear();
    }

    public void PopUpValue(float value, int atkCount, HitType beenHitType)
    {
        // Anchors the floating text at this component's own transform.
        FloatingTextController.CreateFloatingText(value,transform, beenHitType);
    }

    /// <summary>
    /// The parameter named transform hides the component's transform, so the text appears at the
    /// given transform.
    /// </summary>
    public void PopUpValue(float value, Transform transform, HitType beenHitType)
    {
        FloatingTextController.CreateFloatingText(value, transform, beenHitType);
    }

    public void PopUpText(int value, HitType beenHitType = HitType.Normal)
    {
        // This local canvas shadows the field: the spawn below uses the cached field through
        // this.canvas, and the local one becomes the final parent.
        Transform canvas = GameUI.ins().transform;
        if (GameUI.ins().panel_PopUpValue != null)
        {
            // panel_PopUpValue is preferred over the UI root as parent whenever that panel exists.
            canvas = GameUI.ins().panel_PopUpValue.transform;
        }
        var PopUp = PoolManager.Pools["PopUpValue"].Spawn(popUpValuePref, this.canvas).GetComponent<PopUpValueUI>();
        PopUp.Init(value, transform, beenHitType, 0.25f, true);
        // Re-parenting happens after Init, moving the pop-up from the cached canvas to the chosen
        // parent.
        PopUp.transform.SetParent(canvas);
    }
    
    /// <summary>
    /// Same as the overload above, but anchors the pop-up at the given transform instead of this
    /// object's.
    /// </summary>
    public void PopUpText(int value, Transform transform, HitType beenHitType = HitType.Normal)
    {
        Transform canvas = GameUI.ins().transform;
        if (GameUI.ins().panel_PopUpValue != null)
        {
            canvas = GameUI.ins().panel_PopUpValue.transform;
        }
        var PopUp = PoolManager.Pools["PopUpValue"].Spawn(popUpValuePref, this.canvas).GetComponent<PopUpValueUI>();
        PopUp.Init(value, transform, beenHitType, 0.25f, true);
        PopUp.transform.SetParent(canvas);
    }

    /// <summary>
    /// Like PopUpText, but returns the spawned pop-up and passes the caller's isEndHide to Init.
    /// </summary>
    public PopUpValueUI GetPopUpText(int value, HitType beenHitType = HitType.Normal, bool isEndHide = true)
    {
        Transform canvas = GameUI.ins().transform;
        if (GameUI.ins().panel_PopUpValue != null)
        {
            canvas = GameUI.ins().panel_PopUpValue.transform;
        }
        var PopUp = PoolManager.Pools["PopUpValue"].Spawn(popUpValuePref, this.canvas).GetComponent<PopUpValueUI>();
        PopUp.Init(value, transform, beenHitType, 0.25f, isEndHide);
        PopUp.transform.SetParent(canvas);
        return PopUp;
    }

    public void PopUpImage(int value)
    {
        // Creates a new instance rather than a pooled one; popUpValue keeps only the latest.
        popUpValue = Instantiate(popUpValuePref, Vector3.zero, Quaternion.identity) as GameObject;
        popUpValue.transform.SetParent(canvas);
        PopUpValueUI valueUI = popUpValue.GetComponent<PopUpValueUI>();
        valueUI.Init(statSprite[value]);
        AddDecision(value);
    }

    public void AddBuff(int buffid, float duration, float force, int damage, int addRage, string effectId)
    {
        // buffInfo is replaced by this id's row, and direction_type must name a BuffType member or
        // Enum.Parse throws.
        buffInfo = TableManager.ins().get_Status_Effect(buffid);
        BuffType buffType = (BuffType)System.Enum.Parse(typeof(BuffType), buffInfo["direction_type"]);

        float buffValue = 0;
        Debug.Log("buffid 1 " + buffid);
        switch (buffType)
        {
            case BuffType.hp:
                // Hp and rage amounts are a fraction of the player's maximum, truncated: maxHealth
                // 200 with hp 0.25 gives 50. They are built with repeatTime 1, so StatBuff applies
                // them every second, while the other types pass 0 and apply once.
                buffValue = (int)(playerControl.data.maxHealth * (float.Parse(buffInfo["hp"])));
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 1, buffValue, effectId, playerControl);
                break;
            case BuffType.rage:
                buffValue = (int)(playerControl.data.maxRage * (float.Parse(buffInfo["rage"])));
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 1, buffValue, effectId, playerControl);
                break;
            case BuffType.atk:
                buffValue = (float.Parse(buffInfo["atk"]));
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 0, buffValue, effectId, playerControl);
                break;
            // This type, like friction and elasticity below, adds no buff.
            case BuffType.feeling:
                break;
            case BuffType.force:
                buffValue = (float.Parse(buffInfo["force"]));
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 0, buffValue, effectId, playerControl);
                break;
            case BuffType.mass:
                buffValue = float.Parse(buffInfo["mass"]);
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 0, buffValue, effectId, playerControl);
                break;
            case BuffType.friction:
                break;
            case BuffType.elasticity:
                break;
            case BuffType.giddy:
                buffValue = int.Parse(buffInfo["giddy"]);
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 0, buffValue, effectId, playerControl);
                break;
            case BuffType.retaliate:
                buffValue = (float.Parse(buffInfo["retaliate"]));
                // Force, damage and rage are each scaled by the table value and truncated before
                // the counter attack runs immediately: force 10 with 0.5 gives 5.
                GetComponent<PlayerSkill>().DoCounterAttack((int)(force * buffValue), (int)(damage * buffValue), (int)(addRage * buffValue), 1);
                break;
            case BuffType.speed:
                buffValue = (float.Parse(buffInfo["speed"]));
                gameObject.AddComponent<StatBuff>().Init(buffType, duration, 0, 0, buffValue, effectId, playerControl);
                break;
            default:
                break;
        }
    }



}
