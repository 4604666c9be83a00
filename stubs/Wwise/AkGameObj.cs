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
        public int ID;
    }

    [System.Serializable]
    public class Bank
    {
        public string name;
    }
}
