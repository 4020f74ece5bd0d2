/*
 * Holds JSON text loaded from Resources and turns it into arrays of serializable row types.
 * JSONReader keeps a TextAsset's whole text after ReadAllTable and can write new text to a .json
 * file under Assets/Resources. TableManagerJSON is a singleton whose ReadTables fills five
 * readers; each getter parses its reader's text again through JsonHelper.getJsonArray on every
 * call, so ReadTables must run before any getter.
 */
using System;
using UnityEngine;

/// <summary>
/// JsonUtility fills public fields whose names match the JSON keys; keys absent from the JSON leave
/// 0 or null, and the same holds for the other row classes here.
/// </summary>
[Serializable]
public class EnemyContent
{
    public int id;
    public int actorid;
    public string name;
    public int lv;
    public int skill_id_1;
    public int skill_id_2;
    public int skill_id_3;
    public int skill_id_4;
    public int skill_id_5;

    public EnemyContent() { }
}

[Serializable]
public class StageEnemyContent
{
    public int id;
    public int lv;
    public int s1_amount;
    public int s2_amount;
    public int s3_amount;

    public int enemy_id_1;
    public int enemy_id_2;
    public int enemy_id_3;
    public int boss_id_1;
    public int boss_id_2;
    public int boss_id_3;

    public StageEnemyContent() { }
}

[Serializable]
public class StageNameContent
{
    public int id;
    public string name;
    public string s1_name;
    public string s2_name;
    public string s3_name;

    public StageNameContent() { }
}

[Serializable]
public class SkillContent
{
    public int id;
    public int lv;
    public int exp;
    public string name;
    public string type;
    public int equip;
    public float force;
    public int atk;
    public int self_rc;
    public int rarget_ra;
    public float cd;
    public int target;
    public int icon;
    public string info;
    public int anim_id;
    public int effect_id;
    public int sound_id;

    public SkillContent() { }
}

[Serializable]
public class EquipContent
{
    public int id;
    public int lv;
    public int exp;
    public string name;
    public string type;
    public int force;
    public int atk;
    public int self_rc;
    public int rarget_ra;
    public float cd;
    public int target;
    public int icon;
    public string info;
    public int anim_id;
    public int effect_id;

    public EquipContent() { }
}

[Serializable]
public class ItemContent
{
    public int id;
    public int lv;
    public int exp;
    public string name;
    public string type;
    public int force;
    public int atk;
    public int self_rc;
    public int rarget_ra;
    public float cd;
    public int target;
    public int icon;
    public string info;
    public int anim_id;
    public int effect_id;
    public int sound_id;

    public ItemContent() { }
}

public class JSONReader
{
    private bool isLoaded;
    /// <summary>
    /// Matches a comma only when an even number of double quotes follows it to the end of the text,
    /// meaning the comma lies outside any quoted field: in a,"b,c",d only the first and last commas
    /// match.
    /// </summary>
    private string SPLIT_RE = ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";
    /// <summary>
    /// Two-character breaks come first in the alternation, so \r\n or \n\r counts as one break
    /// rather than two.
    /// </summary>
    private string LINE_SPLIT_RE = "\\r\\n|\\n\\r|\\n|\\r";
    private char[] TRIM_CHARS = { '\"' };
    private string text;

    public JSONReader() { }

    public bool IsLoaded()
    {
        return isLoaded;
    }

    public void ReadAllTable(string file)
    {
        // Resources.Load takes a path under a Resources folder without an extension. A missing
        // asset is reported through ErrorLog and, like text of one character or less, leaves
        // isLoaded and text unchanged (false and null on a new reader).
        TextAsset mytxtData = Resources.Load(file) as TextAsset;
        if (mytxtData == null)
        {
            ErrorLog.ins().PrintCommand(ErrorLog.Result.FileNull);
        }
        else
        {
            string json = mytxtData.text;
            if (json.Length <= 1) { return; }
            else
            {
                text = json;
                isLoaded = true;
            }
        }
    }

    public string getText()
    {
        return text;
    }

    public void SaveAllTable(string file, object obj)
    {
        // The path is relative to the process working directory, and FileMode.Create overwrites
        // any existing file.
        file = "Assets/Resources/" + file + ".json";

        // Writes obj.ToString(), so obj must be a JSON string or a type whose ToString yields
        // JSON; a plain object would write its type name.
        var jsonText = obj.ToString();
        using (var fs = new System.IO.FileStream(file, System.IO.FileMode.Create))
        {
            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(fs))
            {
                wr.Write(jsonText);
            }
        }
        // Updates text so the next parse sees the written content without reloading; isLoaded is
        // left as it was.
        text = jsonText;
    }
}

public class TableManagerJSON
{
    private JSONReader _skill;
    private JSONReader _enemy;
    private JSONReader _stage_enemy;
    private JSONReader _stage_name;

    private JSONReader skill;

    /// <summary>
    /// ins() returns this one instance; getText returns null until a read succeeds, so ReadTables
    /// must be called on it before any getter.
    /// </summary>
    private static TableManagerJSON pIns = new TableManagerJSON();
    public TableManagerJSON()
    {
    }

    public static TableManagerJSON ins()
    {
        return pIns;
    }

    public void ReadTables()
    {
        _enemy = new JSONReader();
        _enemy.ReadAllTable("DefaultData/json/_enemy");

        _stage_enemy = new JSONReader();
        _stage_enemy.ReadAllTable("DefaultData/json/_stage_enemy");

        _stage_name = new JSONReader();
        _stage_name.ReadAllTable("DefaultData/json/_stage_name");

        _skill = new JSONReader();
        _skill.ReadAllTable("DefaultData/json/_skill");

        skill = new JSONReader();
        skill.ReadAllTable("DefaultData/json/skill");
    }

    //取得敵人資料
    public EnemyContent[] get_Enemy()
    {
        // The asset must hold a top-level JSON array, which getJsonArray wraps before parsing.
        EnemyContent[] enemyContent = JsonHelper.getJsonArray<EnemyContent>(_enemy.getText());
        return enemyContent;
    }

    //取得關卡敵人參數
    public StageEnemyContent get_StageEnemy(int stage)
    {
        StageEnemyContent[] stageEnemyContent = JsonHelper.getJsonArray<StageEnemyContent>(_stage_enemy.getText());
        // stage is 1-based: stage 1 is element 0, and 0 or a value past the end throws.
        return stageEnemyContent[stage - 1];
    }
    public StageEnemyContent[] get_StageEnemy()
    {
        StageEnemyContent[] stageEnemyContent = JsonHelper.getJsonArray<StageEnemyContent>(_stage_enemy.getText());
        return stageEnemyContent;
    }
    //取得關卡名稱
    public StageNameContent get_StageName(int stage)
    {
        StageNameContent[] stageNameContent = JsonHelper.getJsonArray<StageNameContent>(_stage_name.getText());
        return stageNameContent[stage - 1];
    }
    public StageNameContent[] get_StageName()
    {
        StageNameContent[] stageNameContent = JsonHelper.getJsonArray<StageNameContent>(_stage_name.getText());
        return stageNameContent;
    }

    public SkillContent[] get_DefaultSkill()
    {
        SkillContent[] skillContent = JsonHelper.getJsonArray<SkillContent>(_skill.getText());
        return skillContent;
    }
    /// <summary>
    /// Reads the skill reader (DefaultData/json/skill), the one set_OwnerSkill rewrites, whereas
    /// get_DefaultSkill reads _skill.
    /// </summary>
    public SkillContent[] get_OwnerSkill()
    {
        SkillContent[] skillContent = JsonHelper.getJsonArray<SkillContent>(skill.getText());
        return skillContent;
    }

    public void set_OwnerSkill(object obj)
    {
        // Writes the file get_OwnerSkill reads and refreshes the text already held in
        // skill.
        skill.SaveAllTable("DefaultData/json/skill", obj);
    }
}
