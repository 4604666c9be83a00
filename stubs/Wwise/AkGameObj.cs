// Stand-in for the Wwise integration: the component that registers a GameObject with the sound engine, and the
// inspector types AK.Wwise.Event / AK.Wwise.Bank.
using UnityEngine;

public class AkGameObj : MonoBehaviour
{
    public bool isEnvironmentAware = true;
}

namespace AK.Wwise
{
    [System.Serializable]
    public class Event
    {
        // The event's name as the inspector keeps it; its ID is the sound engine's hash of that name.
        public string Name;
        public int ID { get { return (int)AkSoundEngine.GetIDFromString(Name); } }
    }

    [System.Serializable]
    public class Bank
    {
        public string name;
    }
}
