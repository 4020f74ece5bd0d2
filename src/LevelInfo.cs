/*
 * Fills one level button on the map with that level's stars, rank, energy cost, enemy name, skill
 * icon and "new" marker. The level number comes from the object's name, and the data comes from
 * whichever map is present: the main menu's or the novice UI's. Clicking the button opens battle
 * preparation for that level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;


public class LevelInfo : MonoBehaviour, IPointerClickHandler
{
    private int stageNum;
    private int levelNum;
    public Image img_Rank;
    public Text tx_EnemyName;
    public Text tx_EnergyCost;
    public Image img_SpecialSkill;
    public GameObject block;
    public GameObject obj_New;
    public Transform score;
    public int maxStar = 5;

    private Dictionary<string, object> levelInfo;
    private int grade;

    void OnEnable()
    {
        // Reads the number between the parentheses in the object name, so "Level (7)" gives 7.
        levelNum = int.Parse(transform.name.Split(new char[] { '(', ')' })[1]);

        if (MenuUI.ins() != null)
        {
            levelInfo = MenuUI.ins().panel_Map.GetLevelInfo(levelNum);
        }
        else if (NoviceUI.ins() != null)
        {
            levelInfo = NoviceUI.ins().panel_Map.GetLevelInfo(levelNum);
        }

        // Without data for this level, the button hides itself.
        if (levelInfo != null)
        {
            grade = Convert.ToInt32(levelInfo["grade"]);
            // Shows the first grade star objects. A grade of 0 or less hides all maxStar stars.
            if (grade > 0)
            {
                for (int i = 0; i < grade; i++)
                    score.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                for (int i = 0; i < maxStar; i++)
                score.GetChild(i).gameObject.SetActive(false);
            }

            img_Rank.sprite = (Sprite)levelInfo["rankIcon"];
            tx_EnergyCost.text = levelInfo["energyCost"].ToString();
            tx_EnemyName.text = levelInfo["ename"].ToString();
            img_SpecialSkill.sprite = (Sprite)levelInfo["skillIcon"];
            // The "new" marker shows when the level can be challenged.
            obj_New.SetActive((bool)levelInfo["iscanchallenge"]);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (MenuUI.ins() != null)
        {
            MenuUI.ins().panel_Map.ShowBattlePrepare(levelNum, levelInfo);
        }
        else if (NoviceUI.ins() != null)
        {
            // The novice map also opens the enemy data panel after preparing the battle.
            NoviceUI.ins().panel_Map.ShowBattlePrepare(levelNum, levelInfo);
            NoviceUI.ins().OpenEnemyData();
        }
    }
}
