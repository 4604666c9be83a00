/*
 * PlayMaker action that, on entering its state, sets the enabled flag of the Collider on each
 * listed game object to one shared value and then finishes in the same frame. Entries that are
 * null, hold no object, or carry no Collider are skipped without error.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using UnityEngine;

    [HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Enable Collider List")]
    public class TOSEnableColliderList : HutongGames.PlayMaker.FsmStateAction
    {
        public HutongGames.PlayMaker.FsmGameObject[] gameObjects;

        public HutongGames.PlayMaker.FsmBool enableCollider;

        public override void Reset()
        {
            // With an empty array, OnEnter changes nothing but still finishes.
            gameObjects     = new HutongGames.PlayMaker.FsmGameObject[0];
            enableCollider  = false;
        }

        public override void OnEnter()
        {
            if (gameObjects != null)
            {
                for (int i = 0; i < gameObjects.Length; i++)
                {
                    // Unity's implicit bool test on the GameObject rejects destroyed objects as
                    // well as null references.
                    if (gameObjects[i] != null && gameObjects[i].Value)
                    {
                        Collider _collider = gameObjects[i].Value.GetComponent<Collider>();
                        if (_collider != null)
                        {
                            _collider.enabled = enableCollider.Value;
                        }
                    }
                }
            }

            Finish();
        }
    }
}
