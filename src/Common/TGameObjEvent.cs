namespace Assets.Scripts.Common
{
    public delegate void GameObjEventHandler(TGameObjEvent eventData);

    // Base of every event sent through TEventManager; listeners are keyed by GetEventType().
    public abstract class TGameObjEvent
    {
        public abstract TGameObjEventType GetEventType();
    }
}
