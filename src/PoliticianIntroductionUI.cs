/*
 * Shows the politician picked in the carousel. On each activation it spawns the actor under
 * actorPos and fills name, party colour and symbol, first skill and story from the tables. The
 * vote button is shown only if the user's stored vote is a different politician. Deactivation
 * destroys the actor so repeated activations do not pile up copies. Dialog talk events fire a
 * random gesture trigger on that actor, and the two static helpers turn the party's hex colour
 * into a lightened board colour.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PoliticianIntroductionUI : MonoBehaviour
{
    // 演員實體化的位置
    public Transform actorPos;

    // 控制實體化的演員轉動
    public RotateObjectBYUI rotateObjByUI;

    // 演員資料欄位[開始]
    public Image img_ActorInfoBoard;
    public Image img_PoliticialSymbol;
    public Text txt_ActorName;
    public Text txt_SkillName;
    public Image img_Skill;
    public Text txt_SkillInfo;
    public RectTransform rect_PoliticianStory;
    public ContentSizeFitter sizeFitter_Politician;
    public Text txt_PoliticianStory;
    public GameObject btn_Vote;
    // 演員資料欄位[結束]

    // 記錄被實體化的GameObject(演員角色)
    private GameObject obj_Actor;

    // Animator
    private Animator anim = null;

    // Notifies: add
    private void Awake()
    {
        // Subscribed once for the object's lifetime; PlayAnimator uses anim, which OnEnable
        // assigns.
        rotateObjByUI.panel_Dialog.OnTalk += PlayAnimator;
    }

    // ========================================
    // ========================================
    // ========================================

    private void OnEnable()
    {
        // Uses PlayerManager's selected ID, while enemyID and racialID below come from the
        // carousel's centre panel, so the two agree only while the centre matches the selection.
        Dictionary<string, string> enemy = TableManager.ins().get_Enemy(PlayerManager.ins().selectPoliticianID);

        // 重置角色旋轉
        rotateObjByUI.ResetRot();

        // 演員實體化[開始]
        string id = MenuExUI.ins().panel_ChoosePolitician.GetCenterNode().Value.GetChild(0).name;

        GameObject asset = (GameObject)Resources.Load("Prefabs/Game/Actor/" + enemy[EnemyDataTable.Table().ID], typeof(GameObject));
        obj_Actor = GameObject.Instantiate(asset, actorPos, false);

        obj_Actor.transform.rotation = Quaternion.Euler(new Vector3(0, 180.0f, 0.0f));
        obj_Actor.transform.localScale = Vector3.one;

        anim = obj_Actor.GetComponent<Animator>();
        anim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/Sumo", typeof(RuntimeAnimatorController));
        // 演員實體化[結束]

        // #n政黨
        var symbol_id = enemy["symbol_id"];
        var callerT = TableManager.ins().get_Symbol_ID_All();
        // The party's hex background colour is parsed and lightened for the info board.
        img_ActorInfoBoard.color = ColorLighten(StringToColor32(callerT[symbol_id]["background_color"]));
        img_PoliticialSymbol.sprite = SpriteManager.ins().LoadPoliticialSymbol(callerT[symbol_id]["icon_id"]);

        txt_ActorName.text = enemy[EnemyDataTable.Table().NAME];

        Dictionary<string, string> skillD = TableManager.ins().get_Skill_Data(enemy["s_id_1"]);
        var sk = new InventorySys.SkillItem(enemy["s_id_1"], 0, 1);

        txt_SkillName.text = Localization.ins().StringProcess(skillD["name"]);
        img_Skill.sprite = SpriteManager.ins().LoadSkillIcon(skillD["icon"], sk.type);

        txt_SkillInfo.text = Localization.ins().StringProcess(skillD["info"]);

        txt_PoliticianStory.text = Localization.ins().StringProcess(enemy["annotation"]);

        // Returns the story to its top position each time the panel opens.
        rect_PoliticianStory.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);

        // 將改動過的位置刷新
        StartCoroutine(IRefreshRectSize());

        rotateObjByUI.enemyID = MenuExUI.ins().panel_ChoosePolitician.GetCenterNode().Value.name;                       // 被選中的人物 ID
        rotateObjByUI.racialID = MenuExUI.ins().panel_ChoosePolitician.GetCenterNode().Value.GetChild(0).name;         // 被選中的人物的種族 ID

        // Hidden when the user's vote is already this politician.
        btn_Vote.SetActive(!(ExScoreManager.GetIns().iUserVote == PlayerManager.ins().selectPoliticianID));
    }

    private void OnDisable()
    {
        // Removes the actor spawned in OnEnable so the next activation does not add a second one.
        Destroy(obj_Actor);
    }

    /// <summary>
    /// Parses hex pairs as R, G, B, A after removing '#'; missing channels stay 255 and an odd
    /// trailing digit is ignored, so "#FF8000" gives (255, 128, 0, 255).
    /// </summary>
    public static Color32 StringToColor32(string code)
    {
        // The 4 parts of the color: RGBA
        byte[] bytes = new byte[4];

        // Remove unwanted characters
        code = code.Replace("#", string.Empty);

        // Default alpha
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = 255; //alpha must be 255 default
        }

        // Update known parts
        for (int i = 0; i < code.Length / 2; i++)
        {
            string byteString = code.Substring(i * 2, 2);
            bytes[i] = Convert.ToByte(byteString, 16);
        }

        // Return the color
        return new Color32(bytes[0], bytes[1], bytes[2], bytes[3]);
    }

    /// <summary>
    /// Scales the channels so the brightest maps to lightenTo, then adds 255 - lightenTo; with 63,
    /// (200, 100, 0) becomes (255, 224, 192). Alpha is left as is.
    /// </summary>
    public static Color32 ColorLighten(Color32 oColor, byte lightenTo = 63)
    {
        byte max = 0;

        if (oColor.r > max) max = oColor.r;

        if (oColor.g > max) max = oColor.g;

        if (oColor.b > max) max = oColor.b;

        float lightenScale = (float)max / lightenTo;

        // Adding 0.9999 before the truncating cast rounds up: 100 / 3.1746 = 31.5, plus 192.9999,
        // gives 224.
        oColor.r = (byte)(oColor.r / lightenScale + 0.9999f + (255 - lightenTo));
        oColor.g = (byte)(oColor.g / lightenScale + 0.9999f + (255 - lightenTo));
        oColor.b = (byte)(oColor.b / lightenScale + 0.9999f + (255 - lightenTo));

        return oColor;
    }

    private IEnumerator IRefreshRectSize()
    {
        // Waits a frame so the new story text is in place before the story rect's layout is
        // rebuilt immediately.
        yield return null;

        LayoutRebuilder.ForceRebuildLayoutImmediate(rect_PoliticianStory);
    }

    // ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 =====

    public void Cancel()
    {
        MenuExUI.ins().OpenPanel(MenuExUI.PanelOption.ChoosePolitician);
    }

    public void Confirm()
    {
        MenuExUI.ins().OpenPanel(MenuExUI.PanelOption.ChooseOpponent);
    }

    public void VoteForHim()
    {
        // Hides the button right after recording the vote, in line with the check in OnEnable.
        ExScoreManager.GetIns().SetUserVote(PlayerManager.ins().selectPoliticianID);
        btn_Vote.SetActive(false);
    }

    // ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 ===== 演員選擇系統 =====

    private void PlayAnimator()
    {
        string[] pose = new string[]
        {
            "hdp_001",
            "shf_001",
            "thl_001",
            "thr_001",
            "fak_001",
            "mcof_001",
            "mcol_001",
            "mcor_001",
            "sub_001",
            "mhf_001",
            "thum_001",
            "sub_001",
            "sub_001"
        };

        // Picks a random entry; "sub_001" appears three times, so it fires about 3 times in 13.
        anim.SetTrigger(pose[(int)(UnityEngine.Random.value * pose.Length)]);
    }
}
