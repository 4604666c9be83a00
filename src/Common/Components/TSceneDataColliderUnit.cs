/*
 * Saves, restores and compares only a Collider's enabled flag; a non-Collider target is left alone
 * and passes the comparison. Collider is not a Behaviour, so TSceneDataComponentUnit's enabled
 * handling would not reach it, and this class handles the flag itself.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataColliderUnit : TSceneDataBaseCompUnit
    {
        public bool enabled;
       
        public override void Extract(Component target)
        {
            Collider collider = target as Collider;
            if (collider != null)
            {
                enabled = collider.enabled;
            }
            base.Extract(target);
        }

        public override void Restore(Component target)
        {
            Collider collider = target as Collider;
            if (collider != null)
            {
                collider.enabled = enabled;
            }
            base.Restore(target);
        }

        public override bool Compare(Component target)
        {
            Collider collider = target as Collider;

            if (collider != null && collider.enabled != enabled)
                return false;
           
           return base.Compare(target);
        }
    }
}
