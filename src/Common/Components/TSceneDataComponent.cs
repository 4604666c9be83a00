/*
 * Base classes of the component snapshot units. TSceneDataBaseCompUnit defines Extract, Restore
 * and Compare as no-ops, with Compare reporting a match. TSceneDataComponentUnit adds a
 * Behaviour's enabled flag and passes non-Behaviour targets through untouched. Subclasses call
 * these base methods to include the flag in their own snapshot.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataBaseCompUnit
    {
        public virtual void Extract(Component target) { }
        public virtual void Restore(Component target) { }
        /// <summary>
        /// Returns true so that a chain of subclass checks ending here passes when nothing else
        /// differs.
        /// </summary>
        public virtual bool Compare(Component target) { return true; }
    }

    public class TSceneDataComponentUnit : TSceneDataBaseCompUnit
    {
        public bool enabled;
       
        public override void Extract(Component target)
        {
            Behaviour behaviour = target as Behaviour;

            if (behaviour != null)
            {
                enabled = behaviour.enabled;
            }

            base.Extract(target);
        }

        public override void Restore(Component target)
        {
            Behaviour behaviour = target as Behaviour;

            if (behaviour != null)
            {
                behaviour.enabled = enabled;
            }

            base.Restore(target);
        }

        public override bool Compare(Component target)
        {
            Behaviour behaviour = target as Behaviour;

            if (behaviour != null && behaviour.enabled != enabled)
                return false;

        	return base.Compare(target);
        }
    }
}
