// Stand-in for PlayMaker: FsmEvent, a named event (one instance per name).
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        private static readonly Dictionary<string, FsmEvent> s_Events = new Dictionary<string, FsmEvent>();

        public string Name { get; private set; }

        public FsmEvent(string name)
        {
            Name = name;
        }

        public static FsmEvent GetFsmEvent(string name)
        {
            FsmEvent fsmEvent;
            if (!s_Events.TryGetValue(name, out fsmEvent))
            {
                fsmEvent = new FsmEvent(name);
                s_Events[name] = fsmEvent;
            }
            return fsmEvent;
        }
    }
}
