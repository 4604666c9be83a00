// Stand-in for the Wwise sound engine: every call prints one line to stdout and answers success.
using UnityEngine;

/// <summary>
/// Wwise's AKRESULT also lists failure codes, but this stub has only success, and every call here
/// returns it.
/// </summary>
public enum AKRESULT
{
    AK_Success = 1
}

public static class AkSoundEngine
{
    private static uint s_NextPlayingId = 1;
    private static readonly System.Collections.Generic.Dictionary<uint, string> s_Names = new System.Collections.Generic.Dictionary<uint, string>();

    // Wwise short ID: 32-bit FNV-1 hash of the lower-case name (remembered so a posted ID prints its name).
    internal static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (char c in (name ?? "").ToLowerInvariant())
        {
            hash = unchecked(hash * 16777619) ^ c;
        }
        s_Names[hash] = name;
        return hash;
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        System.Console.Out.WriteLine("[Wwise] PostEvent " + eventName + " on " + Describe(gameObject));
        // Unlike Wwise, which gives 0 for an event it cannot post, this call never fails and
        // returns the next playing ID, counting up from 1.
        return s_NextPlayingId++;
    }

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        System.Console.Out.WriteLine("[Wwise] PostEvent " + (s_Names.TryGetValue(eventId, out string name) ? name : "#" + eventId) + " on " + Describe(gameObject));
        return s_NextPlayingId++;
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value)
    {
        System.Console.Out.WriteLine("[Wwise] SetRTPCValue " + rtpcName + " " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string stateGroup, string state)
    {
        System.Console.Out.WriteLine("[Wwise] SetState " + stateGroup + " " + state);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        System.Console.Out.WriteLine("[Wwise] SetSwitch " + switchGroup + " " + switchState + " on " + Describe(gameObject));
        return AKRESULT.AK_Success;
    }

    private static string Describe(GameObject gameObject)
    {
        return gameObject == null ? "(global)" : gameObject.name;
    }
}
