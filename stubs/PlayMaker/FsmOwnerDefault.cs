// Stand-in for PlayMaker: FsmOwnerDefault, a GameObject slot that means either the FSM's owner or a given object.
using System;

namespace HutongGames.PlayMaker
{
    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }
}
