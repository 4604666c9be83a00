namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// Interaction events a trigger can react to, with None as empty.
    /// </summary>
    public enum TriggerEventType
    {
        None,
        OnStartInteract,
        OnEnterInteractObject,
        OnExitInteractObject,
    }
}
