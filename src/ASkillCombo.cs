/*
 * Counts one fighter's consecutive normal hits and clears the count when no new normal hit lands
 * within the combo window. Init hooks OnAttack to the fighter's skill attack event and sets the
 * window length. Each normal hit raises comboCount and restarts the countdown. Update runs the
 * countdown down and then zeroes the count, and every change is sent to the local or target side
 * of the HUD depending on isPlayer.
 */
using UnityEngine;

public class ASkillCombo : MonoBehaviour 
{
	public PlayerControl playerControl;
	public InventorySys.SkillItem skillItem;
	public float nowTime;
    public bool counting;
    public int comboCount;
    public float[] addCritDamages;
    public float cd = 3f;

	public void Init(PlayerControl playerControl, float comboTime)
    {
		this.playerControl = playerControl;
        // This is the window length in seconds; each normal hit sets nowTime back to this value.
        cd = comboTime;
        this.playerControl.skill.OnAttack += OnAttack;
    }

	void OnDisable()
	{
        playerControl.skill.OnAttack -= OnAttack;
    }

    public int ComBoCount { get { return comboCount; } }

	void Update () 
    {
        if (counting)
        {
            if (nowTime > 0)
            {
                nowTime -= Time.deltaTime; //время через которое удаляем бонус			
             }
            else
            { 
                // The reset runs on the first frame where nowTime is at or below zero, so a window
                // lasts cd seconds plus up to one frame.
                comboCount = 0;
                counting = false;

                if (playerControl.isPlayer)
                {
                    GameUI.ins().Panel_HUD.SetLocalCombo(comboCount);
                }
                else
                {
                    GameUI.ins().Panel_HUD.SetTargetCombo(comboCount, true);
                }
            }
        }
    }

    void OnAttack(PlayerControl hitPlayer, HitType hitType)
    {
        if (hitType == HitType.Normal)
        {
            comboCount++;
            nowTime = cd;
            counting = true;

            if (playerControl.isPlayer)
            {
                GameUI.ins().Panel_HUD.SetLocalCombo(comboCount);
            }
            else
            {
                GameUI.ins().Panel_HUD.SetTargetCombo(comboCount, true);
            }
        }
    }
}
