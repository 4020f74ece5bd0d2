/*
 * Builds a horizontally scrolling carousel of opponent characters and runs an endless random
 * speech-bubble exchange between the two slots nearest the centre. Awake creates one slot per
 * enemy table row, once. OnEnable lays the slots out again with the player's own politician
 * hidden, resets both bubbles and starts the dialogue coroutine. Dragging moves slots from one end
 * of the linked list to the other so the row wraps, and releasing tweens the container so the gap
 * between the two centre slots sits at its origin. A slot's fight button records that enemy's id
 * and starts a PVP match.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseOpponentUI : MonoBehaviour
{
    /// <summary>
    /// 設定滾動條
    /// </summary>
    public ScrollRect scrollView;

    /// <summary>
    /// 設定角色預置物父物件
    /// </summary>
    public Transform panel_RoleContainer;

    /// <summary>
    /// Indexed by speaker: 0 is placed left of the centre gap and any other index to the right;
    /// txt_Content holds the text for the same index.
    /// </summary>
    [Header("Dialog")]
    public RectTransform[] panel_Dialog;
    public Text[] txt_Content;
    /// <summary>
    /// Collapsed bubble size; sizeEnd is the open size, and its x also sets how far each bubble
    /// sits from centre. resizeDuration is the seconds one grow or shrink takes, and also the
    /// longest pause before a bubble closes.
    /// </summary>
    public Vector2 sizeStart;
    public Vector2 sizeEnd;
    public float resizeDuration;

    /// <summary>
    /// Read from the politician panel on every access; three times its x is the spacing between
    /// neighbouring slot centres.
    /// </summary>
    private Vector2 size_Role
    {
        get
        {
            return MenuExUI.ins().panel_ChoosePolitician.size_Role;
        }
    }

    /// <summary>
    /// Every slot made in CreateRole, in table order, including the one hidden for the player's own
    /// politician.
    /// </summary>
    private List<RectTransform> roles = new List<RectTransform>();
    /// <summary>
    /// Only the visible slots, in left-to-right screen order; OnDrag moves nodes between its ends
    /// so the row wraps.
    /// </summary>
    private LinkedList<RectTransform> link;
    /// <summary>
    /// True from the first drag event until release; the dialogue coroutine checks it to cut short
    /// the pause before a bubble closes.
    /// </summary>
    private bool isMoving;

    private Coroutine coro_Speak = null;

    private void Awake()
    {
        // Slots are built only here; OnEnable just repositions and filters them.
        CreateRole();

        EventTriggerListener.Get(scrollView.gameObject).onDrag = OnDrag;
        EventTriggerListener.Get(scrollView.gameObject).onEndDrag = OnEndDrag;
    }

    private void OnEnable()
    {
        // LoadRole must run first, because DialogResetAll and the dialogue read the centre node
        // from the list it rebuilds.
        LoadRole();
        DialogResetAll();
        coro_Speak = StartCoroutine(IStartDialogueDuration(duration: 0.25f));
    }

    private void CreateRole()
    {
        /// 撈取政治人物List
        List<Dictionary<string, string>> enemy = TableManager.ins().get_Enemy_All().Where(table => table["s_id_1"] != "0").ToList();

        float self = ((enemy.Count - 1) / 2) * -500;
        for (int RR = 0; RR < enemy.Count; RR++)
        {
            // Each slot is an empty RectTransform holding, in child order, the character model,
            // the name label and the fight button. The dialogue takes the Animator from child 0,
            // so the model must stay first.
            GameObject g_Role = new GameObject();
            // The display name comes from the first character row that shares this enemy's
            // body_id.
            string roleName = TableManager.ins().get_Character_All().Where(t => t["body_id"] == enemy[RR]["body_id"]).ToList()[0]["id"];
            // The slot is named by enemy id, which LoadRole compares with the player's selected
            // politician id.
            g_Role.name = enemy[RR]["id"];
            g_Role.transform.SetParent(panel_RoleContainer);
            g_Role.AddComponent<RectTransform>();
            g_Role.GetComponent<RectTransform>().sizeDelta = size_Role;
            g_Role.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            g_Role.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            g_Role.GetComponent<RectTransform>().localScale = Vector3.one * 2;
            roles.Add(g_Role.GetComponent<RectTransform>());

            // The actor prefab path is the enemy id. Every enemy gets the same Sumo controller,
            // which receives the triggers fired during dialogue.
            var characterObj = (GameObject)Resources.Load("Prefabs/Game/Actor/" + enemy[RR]["id"], typeof(GameObject));
            var character = Instantiate(characterObj, g_Role.transform, false);
            character.name = roleName;
            character.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            character.transform.localScale = Vector3.one * 110f;
            Animator anim = character.GetComponent<Animator>();
            anim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/Sumo", typeof(RuntimeAnimatorController));

            var textObj = new GameObject();
            textObj.transform.SetParent(g_Role.transform);
            textObj.AddComponent<RectTransform>();
            textObj.GetComponent<RectTransform>().localScale = Vector3.one;
            // Anchors span the full width at 85% of the slot's height; with zero sizeDelta and a
            // bottom pivot, the bottom-aligned name sits on that line.
            textObj.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.85f);
            textObj.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.85f);
            textObj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            textObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -200);
            textObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            // The label's own Canvas with override sorting at order 1 draws it above the rest of
            // the slot.
            textObj.AddComponent<Canvas>();
            textObj.GetComponent<Canvas>().overrideSorting = true;
            textObj.GetComponent<Canvas>().sortingOrder = 1;
            TMP_Text text = textObj.AddComponent<TextMeshProUGUI>();
            text.font = (Resources.Load("Fonts/noto/NotoSansMonoCJKtc-Bold SDF", typeof(TMP_FontAsset)) as TMP_FontAsset);
            text.fontMaterial = (Resources.Load("Fonts/noto/NotoSansMonoCJKtc-Bold SDF (Outline_Black)", typeof(Material)) as Material);
            text.fontSize = 36f;
            text.color = new Color(1, 1, 0);
            text.raycastTarget = false;
            text.alignment = TextAlignmentOptions.Bottom;
            text.text = enemy[RR]["name"];

            GameObject btn_FightObj = (GameObject)Resources.Load("prefabs/Game/SumoExUI/btn_Fight", typeof(GameObject));
            var btn_Fight = Instantiate(btn_FightObj.gameObject, g_Role.transform, false).GetComponent<Button>();
            btn_Fight.transform.SetParent(g_Role.transform);
            btn_Fight.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -200);
            btn_Fight.transform.GetChild(0).GetComponent<Text>().text = enemy[RR]["declare_war"];
            // The parsed id is passed as a value, so each button's listener keeps its own enemy's
            // id.
            AddListener(btn_Fight, int.Parse(enemy[RR]["id"]));
        }
    }

    private void AddListener(Button btn, int id)
    {
        btn.onClick.AddListener(() => { OnClickFight(id); });
    }

    private void LoadRole()
    {
        link = new LinkedList<RectTransform>();

        panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        var width = size_Role.x * 3f;

        // Starts the first visible slot so the row is centred. With size_Role.x = 100 and five
        // roles, width is 300 and (5 - 3) / 2 is 1 by integer division, so self is -450. The four
        // shown slots land at -450, -150, 150 and 450. roles.Count includes the hidden slot.
        float self = -(width / 2f) - (size_Role.x * 3) * ((roles.Count - 3) / 2);
        // R counts only shown slots, so a hidden one leaves no gap.
        for (int RR = 0, R = 0; RR < roles.Count; RR++)
        {
            var b_show = roles[RR].name != PlayerManager.ins().selectPoliticianID.ToString();
            roles[RR].gameObject.SetActive(b_show);

            if (b_show)
            {
                link.AddLast(roles[RR]);
                roles[RR].anchoredPosition3D = new Vector3(self + (size_Role.x * 3) * R++, 0, 0);
            }
        }
    }

    private void OnDrag(GameObject obj)
    {
        // Stops any snap tween still running from the last release so the drag controls the
        // container.
        panel_RoleContainer.GetComponent<RectTransform>().DOPause();
        isMoving = true;

        var FC_Node = link.First;
        var EC_Node = link.Last;

        var width = size_Role.x * 3f;
        // Wrap thresholds are applied to a slot's x plus the container's x. With four visible
        // slots and width 300, both are 600. Once the first slot passes that distance it goes one
        // spacing after the last and to the list's end; the last slot is handled the mirror way.
        var moveWidth = (width / 2f) + ((link.Count - 2) / 2) * width + (width / 2f);
        var moveWidth2 = (width / 2f) + ((link.Count - 1) / 2) * width + (width / 2f);

        if (Mathf.Abs(FC_Node.Value.anchoredPosition.x + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) > (moveWidth))
        {
            FC_Node.Value.anchoredPosition = new Vector2(EC_Node.Value.anchoredPosition.x + width, FC_Node.Value.anchoredPosition.y);
            var node = FC_Node;
            link.RemoveFirst();
            link.AddLast(node.Value);
        }

        if (Mathf.Abs(EC_Node.Value.anchoredPosition.x + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) > (moveWidth2))
        {
            EC_Node.Value.anchoredPosition = new Vector2(FC_Node.Value.anchoredPosition.x - width, EC_Node.Value.anchoredPosition.y);
            var node = EC_Node;
            link.RemoveLast();
            link.AddFirst(node.Value);
        }
    }

    private void OnEndDrag(GameObject obj)
    {
        isMoving = false;

        var width = size_Role.x * 3f;
        // Puts the midpoint between the centre-left slot and its right neighbour at the container
        // origin: a centre-left slot at -150 with width 300 gives targetX 0.
        var targetX = -1f * (GetCenterLeftNode().Value.anchoredPosition.x + (width / 2f));

        // Snap time is the remaining distance in role widths, capped at one second; 50 units with
        // size_Role.x = 100 takes 0.5 s.
        var endTime = Mathf.Abs(targetX + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) / size_Role.x;
        if (endTime > 1)
        {
            endTime = 1f;
        }
        panel_RoleContainer.GetComponent<RectTransform>().DOAnchorPosX(targetX, endTime);

        // A new dialogue loop starts only when none is recorded, delayed by half the snap time.
        if (coro_Speak == null)
        {
            coro_Speak = StartCoroutine(IStartDialogueDuration(endTime / 2f));
        }
    }

    /// <summary>
    /// Returns the node at zero-based position n / 2 - 1, or the first node when fewer than four
    /// slots are visible: four or five give the second node, six give the third. An empty list
    /// gives null.
    /// </summary>
    private LinkedListNode<RectTransform> GetCenterLeftNode()
    {
        int n = link.Count;
        int m = n / 2;
        LinkedListNode<RectTransform> tmpNode = link.First;

        for (int R = 1; R < m; R++)
        {
            tmpNode = tmpNode.Next;
        }
        return tmpNode;
    }

    public void Cancel()
    {
        // Switches the menu back to the introduction panel.
        MenuExUI.ins().OpenPanel(MenuExUI.PanelOption.Introduction);
    }

    /// <summary>
    /// Each turn picks a speaker and opens that side's bubble. Halfway through opening it plays a
    /// voice clip, an animation and the text. It waits for the clip, holds briefly and closes the
    /// bubble. The duration delays only the first turn.
    /// </summary>
    private IEnumerator IStartDialogueDuration(float duration)
    {
        yield return new WaitForSeconds(duration);

        RectTransform[] rect_Actor = new RectTransform[2];
        // Speakers are capped at two.
        int peopleNum = roles.Count;
        if (peopleNum > 2)
        {
            peopleNum = 2;
        }
        string[] voiceKey = new string[2];
        int index = 0;
        float timer = 0;
        int count = 1;
        // sub_001 appears three times, so it is chosen with weight 3/13 against 1/13 for each
        // other trigger.
        string[] actionName = new string[13] { "hdp_001", "shf_001", "thl_001", "thr_001", "fak_001", "mcof_001", "mcol_001", "mcor_001", "sub_001", "mhf_001", "thum_001", "sub_001", "sub_001" };
        while (true)
        {
            // Re-read every turn so the speakers follow whichever slots the last drag centred.
            rect_Actor[0] = GetCenterLeftNode().Value;
            rect_Actor[1] = GetCenterLeftNode().Next.Value;

            AudioClip clip = null;
            bool isDisplay = false;
            int newIndex;
            newIndex = (int)(Random.value * peopleNum);
            // count is the current speaker's run length, so nobody gets more than three turns in a
            // row. With index 1 and count 1, picks of 1, 1, 1 raise count to 2, 3 and then 4,
            // which forces the turn to 0. Since index starts at 0 with count 1, speaker 0 opens
            // with at most two turns.
            if (peopleNum == 2)
            {
                if (newIndex == index)
                {
                    count++;
                }
                if (count > 3)
                {
                    newIndex = 1 - newIndex;
                }
            }
            if (newIndex != index)
            {
                count = 1;
            }
            index = newIndex;
            DialogReset(index);
            panel_Dialog[index].gameObject.SetActive(true);
            // Keeps the previous key and tries up to five times for a different one; after five
            // misses the repeat is used.
            voiceKey[0] = voiceKey[1];
            for (int R = 0; R < 5; R++)
            {
                voiceKey[1] = EffectManager.ins().GetActorVoiceKey(rect_Actor[index].name, 10);
                if (voiceKey[1] != voiceKey[0])
                {
                    break;
                }
            }
            clip = EffectManager.ins().GetActorVoice(voiceKey[1]);
            RectTransform rect = panel_Dialog[index].GetComponent<RectTransform>();
            // sizeDelta lerps from its current value toward sizeEnd by timer / resizeDuration each
            // frame, easing out. The loop ends at resizeDuration or on the frame after the content
            // appears, whichever comes first.
            rect.sizeDelta = sizeStart;
            timer = 0;
            isDisplay = false;
            txt_Content[index].text = null;
            while (!isDisplay)
            {
                timer += Time.deltaTime;
                rect.sizeDelta = Vector2.Lerp(rect.sizeDelta, sizeEnd, (timer / resizeDuration));
                if (timer >= resizeDuration)
                {
                    break;
                }
                if (!isDisplay && (timer / resizeDuration) >= 0.5f)
                {
                    isDisplay = true;
                    if (clip != null)
                    {
                        OptionSetting.ins().setAudio.PlayActorSpeak(clip);
                    }
                    // Child 0 of the slot is the character instance made in CreateRole.
                    rect_Actor[index].transform.GetChild(0).GetComponent<Animator>().SetTrigger(actionName[(int)(Random.value * actionName.Length)]);//motion
                    txt_Content[index].text = EffectManager.ins().GetActorVoiceContent(voiceKey[1]);
                    if (string.IsNullOrEmpty(txt_Content[index].text))
                    {
                        txt_Content[index].text = "...";
                    }
                }
                yield return null;
            }
            // Waits the clip's length, or no time when there is no clip.
            duration = 0;
            if (clip != null)
            {
                duration = clip.length;
            }
            yield return new WaitForSeconds(duration);

            // Holds the open bubble for up to resizeDuration, ending at once while a drag is in
            // progress.
            timer = 0;
            while (!isMoving)
            {
                timer += Time.deltaTime;
                if (timer >= resizeDuration)
                {
                    break;
                }
                yield return null;
            }

            rect = panel_Dialog[index].GetComponent<RectTransform>();
            timer = 0;
            // Text clears at once, the size eases back to sizeStart, and the panel is hidden once
            // half the time has passed.
            txt_Content[index].text = null;
            isDisplay = false;
            while (true)
            {
                timer += Time.deltaTime;
                rect.sizeDelta = Vector2.Lerp(rect.sizeDelta, sizeStart, (timer / resizeDuration));
                if (timer >= resizeDuration)
                {
                    break;
                }
                if (!isDisplay && (timer / resizeDuration) >= 0.5f)
                {
                    isDisplay = true;
                           panel_Dialog[index].gameObject.SetActive(false);
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Places one bubble beside the gap between the two centre slots, at height 500 and offset by
    /// half of sizeEnd.x. With the centre-left slot at -150, width 300 and sizeEnd.x 400, bubble 0
    /// sits at -200 and bubble 1 at 200. The size is reset only when no dialogue coroutine is
    /// recorded.
    /// </summary>
    private void DialogReset(int index)
    {
        float width = size_Role.x * 3f;
        float targetX = 1f * (GetCenterLeftNode().Value.anchoredPosition.x + (width / 2f));
        RectTransform panel_Dialog = this.panel_Dialog[index].GetComponent<RectTransform>();
        panel_Dialog.anchoredPosition3D = new Vector3(targetX + (index == 0 ? -1 : 1) * sizeEnd.x / 2f, 500, 0);
        if (coro_Speak == null)
        {
            panel_Dialog.sizeDelta = sizeStart;
        }
    }

    /// <summary>
    /// Hides every bubble and returns each to its collapsed size and side position; any index other
    /// than 0 goes on the right.
    /// </summary>
    private void DialogResetAll()
    {
        float width = size_Role.x * 3f;
        float targetX = 1f * (GetCenterLeftNode().Value.anchoredPosition.x + (width / 2f));
        for (int RR = 0; RR < panel_Dialog.Length; RR++)
        {
            RectTransform panel_Dialog = this.panel_Dialog[RR].GetComponent<RectTransform>();
            panel_Dialog.gameObject.SetActive(false);
            panel_Dialog.anchoredPosition3D = new Vector3(targetX + (RR == 0 ? -1 : 1) * sizeEnd.x / 2f, 500, 0);
            panel_Dialog.sizeDelta = sizeStart;
        }
    }

    /// <summary>
    /// Stores the chosen enemy for the match, then starts a PVP session in the UNet battle state.
    /// </summary>
    private void OnClickFight(int id)
    {
        PlayerManager.ins().enemyPoliticianID = id;
        InitMGConnection.ins().StartPointPVP(BattleState.UNet);
    }
}
