using System;
using System.Collections.Generic;

public class NotificationCenter
{
    public static readonly NotificationCenter defaultCenter = new NotificationCenter();

    private readonly Dictionary<NotificationType, List<Action<Notification>>> listeners = new Dictionary<NotificationType, List<Action<Notification>>>();

    public void addListener(Action<Notification> handler, NotificationType type)
    {
        if (!listeners.ContainsKey(type))
            listeners[type] = new List<Action<Notification>>();

        listeners[type].Add(handler);
    }

    public void removeListener(Action<Notification> handler, NotificationType type)
    {
        if (listeners.ContainsKey(type))
            listeners[type].Remove(handler);
    }

    /// <summary>
    /// Calls the listeners of the note's type in the order they were added. The list is copied
    /// first, so a listener may remove itself during the post.
    /// </summary>
    public void postNotification(Notification note)
    {
        if (!listeners.ContainsKey(note.type))
            return;

        foreach (Action<Notification> handler in listeners[note.type].ToArray())
            handler(note);
    }
}
