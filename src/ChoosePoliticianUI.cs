/*
 * Builds a horizontally wrapping strip of politician actors and lets the player centre, animate,
 * share and pick one. LoadRole creates one panel per enemy row whose s_id_1 is not "0", starting
 * at a random row, then clones the whole set once so the strip holds every politician twice. The
 * linked list keeps the panels in left-to-right order, two role widths apart. Drags and the
 * left/right buttons move panels from one end of the list to the other. Each drag end tweens the
 * container so the middle node sits at x = 0, then plays that actor's pose and voice. The middle
 * node's name, an enemy ID, is what Share, Confirm and the other menu panels read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChoosePoliticianUI : MonoBehaviour
{
    public ScrollRect scrollView;
    /// <summary>
    /// Parent of every panel; its anchored x is what drags, snaps and the recycle checks add to
    /// each panel's own x.
    /// </summary>
    public Transform panel_RoleContainer;
    /// <summary>
    /// The width is used as half the slot spacing: panels sit size_Role.x * 2 apart, and snap
    /// durations are measured in units of this width.
    /// </summary>
    public Vector2 size_Role;
    public VotesUI panel_Votes;

    /// <summary>
    /// Holds every panel in on-screen left-to-right order; this order, not the hierarchy order,
    /// decides which panel is centre, so any panel that is moved must also have its node moved.
    /// </summary>
    private LinkedList<RectTransform> link = new LinkedList<RectTransform>();

    private void Awake()
    {
        // Seeding from a fresh GUID makes the starting row picked in LoadRole differ between
        // launches.
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
        LoadRole();

        EventTriggerListener.Get(scrollView.gameObject).onDrag = OnDrag;
        EventTriggerListener.Get(scrollView.gameObject).onEndDrag = OnEndDrag;

        // 每次集票

        ExScoreManager.GetIns().RequestLog();
    }

    private void OnEnable()
    {
        // Awake has already filled the list by the time this runs, so enabling the panel snaps the
        // strip and plays the centred actor's pose.
        OnEndDrag(null);
    }
    

    private void LoadRole()
    {
        List<Dictionary<string, string>> enemy = TableManager.ins().get_Enemy_All().Where<Dictionary<string, string>>(table => table["s_id_1"] != "0").ToList<Dictionary<string, string>>();
        // Integer division makes this -(n - 1) * 500: with 5 enemies, 9 / 2 = 4 gives a first x of
        // -2000.
        float startPos = (enemy.Count * 2 - 1) / 2 * -1 * 500.0f;

        // Random starting row; the modulo below wraps the rows before it to the end.
        int start = (int)(UnityEngine.Random.value * enemy.Count);

        for (int i = start; i < start + enemy.Count; i++)
        {
            int index = i % enemy.Count;

            GameObject obj_Panel = new GameObject();
            // Character ID of the first character row sharing this enemy's body ID; it becomes the
            // actor child's name, which the introduction panel reads back as GetChild(0).name.
            var body_id = TableManager.ins().get_Character_All().Where(t => t["body_id"] == enemy[index][EnemyDataTable.Table().BODY_ID]).ToList()[0][CharacterTable.Table().ID];
            // The panel name must stay the bare enemy ID because the centre panel's name is parsed
            // with int.Parse elsewhere.
            obj_Panel.name = enemy[index][EnemyDataTable.Table().ID];
            obj_Panel.transform.SetParent(panel_RoleContainer);
            obj_Panel.AddComponent<RectTransform>();
            obj_Panel.GetComponent<RectTransform>().sizeDelta = size_Role;
            obj_Panel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.0f);
            // Slot k = i - start sits at startPos + k * 2 * size_Role.x, so list order matches x
            // order.
            obj_Panel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(startPos + (i - start) * (size_Role.x * 2), -50.0f, 0.0f);
            obj_Panel.GetComponent<RectTransform>().localScale = Vector3.one * 2.0f;

            link.AddLast(obj_Panel.GetComponent<RectTransform>());

            GameObject asset = (GameObject)Resources.Load("Prefabs/Game/Actor/" + enemy[index][EnemyDataTable.Table().ID], typeof(GameObject));
            // Instantiated before the label and button, so the actor is child 0 of the panel,
            // which actorDance relies on.
            GameObject obj_Actor = GameObject.Instantiate(asset, obj_Panel.transform, false);

            obj_Actor.name = body_id;
            obj_Actor.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            obj_Actor.transform.localScale = Vector3.one * 110.0f;

            Animator anim = obj_Actor.GetComponent<Animator>();
            anim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/StandBy", typeof(RuntimeAnimatorController));

            var newNick = new GameObject();
            newNick.transform.SetParent(obj_Panel.transform);

            RectTransform rtNick = newNick.AddComponent<RectTransform>();

            rtNick.localScale = Vector3.one;
            rtNick.anchorMin = new Vector2(0, 0.8f);
            rtNick.anchorMax = new Vector2(1, 0.8f);
            rtNick.pivot = new Vector2(.5f, 0);
            rtNick.anchoredPosition3D = new Vector3(0, 0, -200);
            rtNick.sizeDelta = Vector2.zero;

            // Its own Canvas with overrideSorting and sortingOrder 1 draws the name above the
            // actor.
            newNick.AddComponent<UnityEngine.Canvas>();
            newNick.GetComponent<Canvas>().overrideSorting = true;
            newNick.GetComponent<Canvas>().sortingOrder = 1;

            var txt_ActorName = newNick.AddComponent<TMPro.TextMeshProUGUI>();

            txt_ActorName.font = Resources.Load("Fonts/noto/NotoSansMonoCJKtc-Bold SDF", typeof(TMPro.TMP_FontAsset)) as TMPro.TMP_FontAsset;
            txt_ActorName.fontMaterial = Resources.Load("Fonts/noto/NotoSansMonoCJKtc-Bold SDF (Outline_Black)", typeof(Material)) as Material;
            txt_ActorName.fontSize = 36.0f;
            txt_ActorName.color = new Color(1.0f, 1.0f, 0.0f);
            txt_ActorName.raycastTarget = false;
            txt_ActorName.alignment = TMPro.TextAlignmentOptions.Bottom;
            txt_ActorName.text = enemy[index][EnemyDataTable.Table().NAME];

            var buttonObj = new GameObject();
            buttonObj.name = "button";
            buttonObj.transform.SetParent(obj_Panel.transform);

            rtNick = buttonObj.AddComponent<RectTransform>();

            rtNick.localScale = Vector3.one;
            rtNick.anchorMin = new Vector2(0.1f, 0.1f);
            rtNick.anchorMax = new Vector2(0.9f, 0.9f);
            rtNick.anchoredPosition3D = new Vector3(0, 0, -200);
            rtNick.sizeDelta = Vector2.zero;

            var img_core = buttonObj.AddComponent<Image>();

            // Alpha 1 out of 255 keeps the click area practically invisible while the Image still
            // gives the Button a raycast target.
            img_core.color = new Color32(0, 0, 0, 1);

            var btn_core = buttonObj.AddComponent<Button>();

            // Clicking a panel either rotates it to the centre or, when it is already centred,
            // confirms it.
            btn_core.onClick.AddListener(delegate { ActorGotoCenter(obj_Panel.GetComponent<RectTransform>()); });


        }

        // Clones the n panels just built, in the same order, into slots n to 2n - 1, so the list
        // holds 2n panels with each politician twice, n slots apart.
        var node = link.First;
        for (int i = 0; i < enemy.Count; i++)
        {
            RectTransform newActor = GameObject.Instantiate(node.Value, panel_RoleContainer, false);
            // Instantiate appends "(Clone)" to the name, so the bare enemy ID is restored.
            newActor.name = node.Value.name;
            newActor.sizeDelta = size_Role;
            newActor.pivot = new Vector2(0.5f, 0.0f);
            newActor.anchoredPosition3D = new Vector3(startPos + (enemy.Count + i) * (size_Role.x * 2), -50.0f, 0.0f);
            newActor.localScale = Vector3.one * 2.0f;

            link.AddLast(newActor);

            var btn_core = newActor.transform.Find("button").GetComponent<Button>();
            // Handlers are reset so the clone's button has one listener, and that listener targets
            // the clone itself.
            btn_core.onClick.RemoveAllListeners();
            btn_core.onClick.AddListener(delegate
            {
                ActorGotoCenter(newActor.GetComponent<RectTransform>());
            });

            node = node.Next;
        }
    }

    private void OnDrag(GameObject obj)
    {
        // Pauses the snap tween on the container so it does not fight the drag.
        panel_RoleContainer.GetComponent<RectTransform>().DOPause();

        LinkedListNode<RectTransform> linkFirst = link.First;
        LinkedListNode<RectTransform> linkLast = link.Last;

        // Integer division: with 10 panels and size_Role.x = 250, limitLeft = 4 * 500 + 250 = 2250
        // and limitRight = 5 * 500 + 250 = 2750.
        float limitLeft = (link.Count - 1) / 2 * (size_Role.x * 2) + size_Role.x;
        float limitRight = (link.Count) / 2 * (size_Role.x * 2) + size_Role.x;

        var val = linkFirst.Value.anchoredPosition;
        // Visible x is the panel's x plus the container's; once the leftmost panel passes
        // limitLeft, it jumps one slot past the rightmost and its node moves to the tail.
        if (Mathf.Abs(val.x + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) > limitLeft)
        {
            linkFirst.Value.anchoredPosition = new Vector2(linkLast.Value.anchoredPosition.x + size_Role.x * 2, linkFirst.Value.anchoredPosition.y);
            var move = linkFirst;
            link.RemoveFirst();
            link.AddLast(move.Value);
        }

        var val2 = linkLast.Value.anchoredPosition;
        // Mirror case: a rightmost panel beyond limitRight jumps one slot before the leftmost. At
        // most one panel per side is recycled per drag event.
        if (Mathf.Abs(val2.x + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) > limitRight)
        {
            linkLast.Value.anchoredPosition = new Vector2(linkFirst.Value.anchoredPosition.x - size_Role.x * 2, linkLast.Value.anchoredPosition.y);
            var move = linkLast;
            link.RemoveLast();
            link.AddFirst(move.Value);
        }
    }

    private void OnEndDrag(GameObject obj)
    {
        // Snaps first, so actorDance reads the same centre node that the tween aims at.
        cameraLocking();
        StartCoroutine(actorDance());
    }

    private void cameraLocking()
    {
        float action_val = -1.0f;
        // Target container x that places the centre panel at 0.
        float val = action_val * GetCenterNode().Value.anchoredPosition.x;
        // Duration in seconds is |val + container x| / size_Role.x, capped at 1; with the centre
        // at x = 0, the container at 100 and width 250, this gives 0.4 s.
        float t = Mathf.Abs(val + panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x) / size_Role.x;

        if (t > 1.0f) { t = 1.0f; }

        panel_RoleContainer.GetComponent<RectTransform>().DOAnchorPosX(val, t);
    }

    private IEnumerator actorDance()
    {
        var obj = GetCenterNode().Value;
        var id = obj.name;
        Animator anim = obj.GetChild(0).GetComponent<Animator>();

        // Pose holds the enemy ID for one frame and then returns to 0, so the controller sees the
        // value only briefly.
        anim.SetInteger("Pose", int.Parse(id));
        EffectManager.ins().PlayActorVoice(id, 1);

        yield return null;

        anim.SetInteger("Pose", 0);
    }

    public LinkedListNode<RectTransform> GetCenterNode()
    {
        // Takes (count + 1) / 2 - 1 steps, returning 1-based position (count + 1) / 2: with 10
        // panels the 5th, with 1 panel the first; an empty list yields null.
        LinkedListNode<RectTransform> iterator = link.First;

        // 小心陣列越界
        for (int i = 1; i < (link.Count + 1) / 2; i++)
        {
            iterator = iterator.Next;
        }

        return iterator;
    }

    /// <summary>
    /// These numeric values are what UI events pass to the int overload of CycleLeftRight.
    /// </summary>
    public enum DirectionOption
    {
        Left = -1,
        Right = 1,
    };
    /// <summary>
    /// Entry point for UI events: shifts the strip one slot, then snaps and plays a pose through
    /// OnEndDrag.
    /// </summary>
    [EnumActionAttribute(typeof(DirectionOption))]
    public void CycleLeftRight(int dir)
    {
        CycleLeftRight((DirectionOption)dir);
        OnEndDrag(null);
    }

    /// <summary>
    /// Moves one end panel to the other end, in position and in the list, so the centre changes by
    /// one: Left brings the previous panel to the centre, Right the next.
    /// </summary>
    private void CycleLeftRight(DirectionOption dir)
    {
        LinkedListNode<RectTransform> linkFirst = link.First;
        LinkedListNode<RectTransform> linkLast = link.Last;

        switch (dir)
        {
            case DirectionOption.Left:
                linkLast.Value.anchoredPosition = new Vector2(linkFirst.Value.anchoredPosition.x - size_Role.x * 2, linkLast.Value.anchoredPosition.y);
                var move = linkLast;
                link.RemoveLast();
                link.AddFirst(move.Value);
                break;

            case DirectionOption.Right:
                linkFirst.Value.anchoredPosition = new Vector2(linkLast.Value.anchoredPosition.x + size_Role.x * 2, linkFirst.Value.anchoredPosition.y);
                move = linkFirst;
                link.RemoveFirst();
                link.AddLast(move.Value);
                break;
        }
    }

    /// <summary>
    /// Counts rect's 1-based position and rotates the strip until rect reaches the centre position
    /// that GetCenterNode returns.
    /// </summary>
    private void ActorGotoCenter(RectTransform rect)
    {
        LinkedListNode<RectTransform> iterator = link.First;
        int pos = 0;

        // Link有資料才進入循環
        if (link.Count > 0)
        {
            do
            {
                // 向右1的label編號
                pos++;

                // 檢查是否一樣
                if (iterator.Value == rect)
                {
                    int center = (link.Count + 1) / 2;

                    DirectionOption direction = DirectionOption.Left;

                    // 是否已經在中間
                    if (pos == center) { Confirm(); }
                    else
                    {
                        if (pos < center) { direction = DirectionOption.Left; }

                        if (pos > center) { direction = DirectionOption.Right; }

                        // With 10 panels (centre 5), a click on position 7 gives two Right steps,
                        // and a click on position 2 gives three Left steps.
                        int absDelta = Mathf.Abs(pos - center);

                        // The int overload is used, so every step also runs OnEndDrag, starting a
                        // snap tween and a pose each time.
                        for (var i = 0; i < absDelta; i++) { CycleLeftRight((int)direction); }
                    }

                    return;
                }

                if (pos > link.Count) { break; }

                iterator = iterator.Next;
            } while (true);
        }
    }

    public void Download_Sumo()
    {
        // 開啟警告
        WarningUI.Ins().DirectToSumoInstallLink();
    }

    public void Share()
    {
        ShareToApp share = new ShareToApp();

        // The centred panel's name is its enemy ID.
        int id = int.Parse(GetCenterNode().Value.name);
        var enemy = TableManager.ins().get_Enemy(id);

        share.ShareText(enemy["name"], WebSettings.GetWebUrl("friendshare"));
    }

    [EnumActionAttribute(typeof(VotesUI.VotesType))]
    public void OpenVotes(int type)
    {
        panel_Votes.OpenVotesGraph((VotesUI.VotesType)type);
    }

    public void Confirm()
    {
        // Stored before the introduction panel opens, because its OnEnable reads this ID.
        PlayerManager.ins().selectPoliticianID = int.Parse(GetCenterNode().Value.name);

        MenuExUI.ins().OpenPanel(MenuExUI.PanelOption.Introduction);
    }
}
