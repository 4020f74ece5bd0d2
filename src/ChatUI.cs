using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's chat panel (MenuUI.panel_Chat): shows ChatManager's lines, sends the player's message on
/// channel 1 (or 2, the paid broadcast) and runs the broadcast and loop messages through the marquee.
/// </summary>
public class ChatUI : MonoBehaviour
{
    public Transform panel_Container;
    /// <summary>One chat line; needs a Text on its root.</summary>
    public GameObject prefab_Message;
    public InputField ipt_Message;
    public Button btn_Send;
    /// <summary>On: the message goes out on the broadcast channel, which costs gems.</summary>
    public Toggle tog_Broadcast;
    public BroadcastUI broadcast;
    /// <summary>Runs of the marquee for one broadcast or loop message.</summary>
    public int marqueeRepeat = 1;

    private void Start()
    {
        // The last public lines are fetched only while the store is empty, so they are not added
        // twice. Loop messages replace theirs by id, so they are fetched on every menu load.
        if (ChatManager.GetMessages().Count == 0)
            ProtocolManager.GetIns().getLastPublicMsgs();
        ProtocolManager.GetIns().getLoopMessages();
    }

    private void OnEnable()
    {
        ChatManager.OnChange += Display;
        Display();
        StartCoroutine(PlayPublishMessages());
    }

    private void OnDisable()
    {
        ChatManager.OnChange -= Display;
    }

    /// <summary>
    /// Messages that arrive while the menu is loaded. They go to the store like the others, and
    /// broadcasts also run through the marquee at once.
    /// </summary>
    public void AddMessage(ChatManager.MessageType type, string msg, string name = null, int id = 0, System.DateTime end = default(System.DateTime))
    {
        ChatManager.StaticAddMessage(type, msg, name, id, end);
        if (type == ChatManager.MessageType.Broadcast && isActiveAndEnabled)
        {
            broadcast.Init(ChatManager.Format(new ChatManager.Message { type = type, msg = msg, name = name }), marqueeRepeat);
        }
    }

    public void Send()
    {
        string msg = ipt_Message.text;
        if (string.IsNullOrEmpty(msg.Trim()))
            return;
        // The button stays off until the server answers through MessageReturn.
        btn_Send.interactable = false;
        ProtocolManager.GetIns().sendPublicMessage(msg, (tog_Broadcast != null && tog_Broadcast.isOn) ? 2 : 1);
    }

    /// <summary>The server's answer to Send; the typed text is kept when it failed.</summary>
    public void MessageReturn(bool ok)
    {
        btn_Send.interactable = true;
        if (ok)
            ipt_Message.text = string.Empty;
    }

    /// <summary>Rebuilds the lines from the store, reusing the rows already made.</summary>
    void Display()
    {
        // The store is static: a handler left by a panel already destroyed does nothing.
        if (this == null)
            return;
        List<ChatManager.Message> list = ChatManager.GetMessages();
        for (int i = 0; i < list.Count; i++)
        {
            if (i >= panel_Container.childCount)
                Instantiate(prefab_Message, panel_Container, false);
            GameObject row = panel_Container.GetChild(i).gameObject;
            row.GetComponent<Text>().text = ChatManager.Format(list[i]);
            row.SetActive(true);
        }
        for (int i = list.Count; i < panel_Container.childCount; i++)
            panel_Container.GetChild(i).gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the running loop messages one after another through the marquee, each once, while the
    /// panel is shown; a message past its end time is no longer played.
    /// </summary>
    IEnumerator PlayPublishMessages()
    {
        while (true)
        {
            List<ChatManager.Message> list = ChatManager.GetPublishMessages(MimicSysTime.ins().GetSysDate());
            if (list.Count == 0)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }
            for (int i = 0; i < list.Count; i++)
            {
                while (broadcast.panel_Marquee.activeSelf)
                    yield return null;
                broadcast.Init(list[i].msg, marqueeRepeat);
                yield return null;
            }
        }
    }
}
