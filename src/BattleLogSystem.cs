/*
 * Collects battle statistics in one static instance made by create: a highest combo count, a
 * let-enemy-jump counter, and frame-stamped lists of skill uses, positions and character states.
 * The recording methods only append to or update these in memory. GetAllLog packs just the two
 * counters into an SFSObject under key "i", and ReadBattleLog restores them from the same layout.
 * Because create calls init, which clears every counter and list, a new instance always starts
 * from zero.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Entities.Data;

public partial class BattleLogSystem
{
    public partial class PositionLog
    {
        public long lFrame;
        /// <summary>
        /// Stores the frame together with both characters' position and rotation; Vector3 and
        /// Quaternion are structs, so these are copies.
        /// </summary>
        public PositionLog(long frame, Vector3 selfPos, Quaternion selfRotation, Vector3 enemyPos, Quaternion enemyRotation)
        {
            lFrame = frame; 
            vec3SelfPos = selfPos;
            qtnSelfRotation = selfRotation;
             
            vec3EnemyPos = enemyPos;
            qtnEnemyRotation = enemyRotation;
        }
    }
    public class CharacterStateLog
    {
        public long lFrame;
        public int iSelfHP;
        public int[] aSelfBuffs;
        public int iEnemyHP;
        public int[] aEnemyBuffs;
        /// <summary>
        /// The buff arrays are stored by reference, so later changes to the caller's arrays show up
        /// in the log.
        /// </summary>
        public CharacterStateLog(long frame, int selfHP, int[] selfBuffs, int enemyHP, int[] enemyBuffs)
        {
            lFrame = frame;
            iSelfHP = selfHP;
            aSelfBuffs = selfBuffs;
            iEnemyHP = enemyHP; 
            aEnemyBuffs = enemyBuffs; 
        }
    }
    public class UseSkillLog
    {
        public long lFrame;
        public string strSkillId;
        public UseSkillLog(long frame, string skillId)
        {
            lFrame = frame;
            strSkillId = skillId;
        }
    }


    private static BattleLogSystem pIns;
    private int iComboTimes;
    private int iLetEnemyJumpTimes;
    private ArrayList pSelfSkillLog = new ArrayList();
    private ArrayList pEnemySkillLog = new ArrayList();
    private ArrayList pCharactersPos = new ArrayList();
    private ArrayList pCharactersState = new ArrayList();
     

    /// <summary>
    /// Null until create has run.
    /// </summary>
    public static BattleLogSystem GetIns()
    {
        return pIns;
    }
    public static void create()
    {
        BattleLogSystem.pIns = new BattleLogSystem();
        BattleLogSystem.pIns.init();
    }
    public void init()
    {
        iComboTimes = 0;
        iLetEnemyJumpTimes = 0;
        pSelfSkillLog.Clear();
        pEnemySkillLog.Clear();
        pCharactersPos.Clear();
        pCharactersState.Clear();
    }

    /// <summary>
    /// Keeps only the highest value: after 3 and then 2 it stays 3, and after 5 it becomes 5.
    /// </summary>
    public void setComboTimes(int times)
    {
        if (times > iComboTimes)
            iComboTimes = times;
    }

    public void addLetEnemyJumpTimes()
    {
        iLetEnemyJumpTimes++;
    }
     
    //[儲存]用技能記錄
    public void addUseSkillLog(bool isSelf, long frame, string skillId)
    {
        if (isSelf)
        {
            pSelfSkillLog.Add(new UseSkillLog(frame, skillId));
        }
        else
        {
            pEnemySkillLog.Add(new UseSkillLog(frame, skillId));
        }
    }
    
    //[儲存]使用技能時的位置記錄
    public void setCharacterPos(long frame, Vector3 selfPos, Quaternion selfRotation, Vector3 enemyPos, Quaternion enemyRotation)
    {
        pCharactersPos.Add(new PositionLog(frame, selfPos, selfRotation, enemyPos, enemyRotation));
    }
    
    //[儲存]角色狀態記錄
    public void setCharacterState(long frame, int selfHP, int[] selfBuffs, int enemyHP, int[] enemyBuffs)
    {
        pCharactersState.Add(new CharacterStateLog(frame, selfHP, selfBuffs, enemyHP, enemyBuffs));
    }

    public ISFSObject GetAllLog()
    {
        ISFSObject dataObj = SFSObject.NewInstance();

        // Index 0 is the combo count and index 1 the jump counter; ReadBattleLog relies on this
        // order.
        dataObj.PutIntArray("i", new int[] { iComboTimes, iLetEnemyJumpTimes }); //Skill+LetEnemy
        return dataObj;
    }

    public void ReadBattleLog(ISFSObject data)
    {
        // Expects at least two elements; a shorter array throws IndexOutOfRangeException.
        int[] iData = data.GetIntArray("i");
        iComboTimes = iData[0];
        iLetEnemyJumpTimes = iData[1];
    }

 
}
