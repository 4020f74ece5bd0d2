using System;
using System.Collections.Generic;

/// <summary>
/// Static store of the public chat and of the server's loop messages. It keeps what arrives while the
/// menu is not loaded, and the live chat panel shows it from here once the menu is up.
/// </summary>
public static class ChatManager
{
    /// <summary>
    /// System, Normal and Broadcast come from chat channels 0, 1 and 2. Publish is a loop message that
    /// repeats until its end time.
    /// </summary>
    public enum MessageType
    {
        System,
        Normal,
        Broadcast,
        Publish,
    }

    public class Message
    {
        public MessageType type;
        public string msg;
        public string name;
        public int id;
        public DateTime end;
    }

    /// <summary>Only the newest chat lines are kept; the oldest is dropped first.</summary>
    public const int MaxMessages = 50;

    static List<Message> messages = new List<Message>();
    static List<Message> publishMessages = new List<Message>();

    /// <summary>Raised after every change of the store, so a live panel can redraw.</summary>
    public static event Action OnChange;

    /// <summary>
    /// A Publish message replaces the one with the same id; the other types are appended to the chat.
    /// </summary>
    public static void StaticAddMessage(MessageType type, string msg, string name = null, int id = 0, DateTime end = default(DateTime))
    {
        Message message = new Message { type = type, msg = msg, name = name, id = id, end = end };
        if (type == MessageType.Publish)
        {
            publishMessages.RemoveAll(m => m.id == id);
            publishMessages.Add(message);
        }
        else
        {
            messages.Add(message);
            if (messages.Count > MaxMessages)
                messages.RemoveRange(0, messages.Count - MaxMessages);
        }
        if (OnChange != null) OnChange();
    }

    public static void RemovePublishMessage(int id)
    {
        if (publishMessages.RemoveAll(m => m.id == id) > 0 && OnChange != null)
            OnChange();
    }

    /// <summary>The chat lines, oldest first.</summary>
    public static List<Message> GetMessages()
    {
        return new List<Message>(messages);
    }

    /// <summary>The loop messages still running at the given time; expired ones are dropped.</summary>
    public static List<Message> GetPublishMessages(DateTime now)
    {
        publishMessages.RemoveAll(m => m.end < now);
        return new List<Message>(publishMessages);
    }

    /// <summary>The line as the chat shows it: system lines without a sender.</summary>
    public static string Format(Message message)
    {
        if (string.IsNullOrEmpty(message.name))
            return message.msg;
        return message.name + " : " + message.msg;
    }
}
