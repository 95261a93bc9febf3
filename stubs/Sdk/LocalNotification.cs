// Stand-in for the Android local-notification plug-in (a device service): it keeps what it is asked
// to schedule, so a caller can see what would be shown, and shows nothing. Delays given as a long
// are in seconds, as the game's bindings name them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    public enum Importance
    {
        None,
        Min,
        Low,
        Default,
        High,
        Max
    }

    public class Action
    {
    }

    public class Notification
    {
        public int id;
        public TimeSpan delay;
        public TimeSpan repeat;
        public string title;
        public string message;
        public Color32 bgColor;
        public bool sound;
        public bool vibrate;
        public bool lights;
        public string bigIcon;
        public string soundName;
        public string channel;
        public Action[] actions;
    }

    public class Channel
    {
        public string identifier;
        public string name;
        public string description;
        public Color32 lightColor;
        public bool enableLights;
        public string soundName;
        public Importance importance;
        public bool vibrate;
        public long[] vibrationPattern;
    }

    public static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();
    public static readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
    static int lastId;

    public static int SendNotification(TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        return SendRepeatingNotification(NewId(), delay, TimeSpan.Zero, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
    }

    public static int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        return SendRepeatingNotification(id, delay, TimeSpan.Zero, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
    }

    public static int SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        return SendRepeatingNotification(id, TimeSpan.FromSeconds(delay), TimeSpan.Zero, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
    }

    public static int SendRepeatingNotification(TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        return SendRepeatingNotification(NewId(), delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
    }

    public static int SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        return SendRepeatingNotification(id, TimeSpan.FromSeconds(delay), TimeSpan.FromSeconds(timeout), title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
    }

    // A later notification with the same id replaces the earlier one.
    public static int SendRepeatingNotification(int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        scheduled[id] = new Notification { id = id, delay = delay, repeat = timeout, title = title, message = message, bgColor = bgColor, sound = sound, vibrate = vibrate, lights = lights, bigIcon = bigIcon, soundName = soundName, channel = channel, actions = actions };
        return id;
    }

    public static void CancelNotification(int id)
    {
        scheduled.Remove(id);
    }

    public static void ClearNotifications()
    {
        scheduled.Clear();
    }

    public static void CreateChannel(string identifier, string name, string description, Color32 lightColor, bool enableLights, string soundName, Importance importance, bool vibrate, long[] vibrationPattern)
    {
        channels[identifier] = new Channel { identifier = identifier, name = name, description = description, lightColor = lightColor, enableLights = enableLights, soundName = soundName, importance = importance, vibrate = vibrate, vibrationPattern = vibrationPattern };
    }

    static int NewId()
    {
        do
            lastId++;
        while (scheduled.ContainsKey(lastId));
        return lastId;
    }
}
