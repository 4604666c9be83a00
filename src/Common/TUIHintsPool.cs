/*
 * Pools hint UI objects created from hintPrefab under this transform. Awake queues allocCount
 * inactive copies. RequestObject dequeues one, adding another allocCount batch when the queue is
 * empty, and records it with the world Transform it should track, keyed by instance ID. FreeObject
 * drops that record, resets scale and rotation, deactivates the object and queues it again.
 * Requested objects are left inactive for the caller to activate.
 */
using System.Collections.Generic; using Assets.Scripts.Game.Common.GameLogic;
using UnityEngine;


namespace Assets.Scripts.Common
{
    // 不知道对象可以提示
    // 用于负责提示的对象池
    public class TUIHintsPool : MonoBehaviour
    {
        public GameObject hintPrefab;

        /// <summary>
        /// Free objects wait here inactive; in-use ones are in usedHintTransDataMap, keyed by
        /// GetInstanceID.
        /// </summary>
        protected Queue<GameObject> freeHintObjs = new Queue<GameObject>();
        protected Dictionary<int, HintTransData> usedHintTransDataMap = new Dictionary<int, HintTransData>();

        /// <summary>
        /// Batch size for each allocation; at zero or below nothing is created, and Dequeue on an
        /// empty Queue throws InvalidOperationException.
        /// </summary>
        public int allocCount = 4;

        protected class HintTransData
        {
            public GameObject hintGameObj;
            public RectTransform hintRectTrans;
            public Transform hintTrans;
        }

        protected virtual void Awake()
        {
            AllocNewObject();
        }

        void AllocNewObject()
        {
            for (int i = 0; i < allocCount; i++)
            {
                var obj = Instantiate(hintPrefab, transform);
                obj.SetActive(false);
                freeHintObjs.Enqueue(obj);
            }
        }

        public GameObject RequestObject(Transform hintTrans)
        {
            if (freeHintObjs.Count <= 0)
            {
                AllocNewObject();
            }

            var obj = freeHintObjs.Dequeue();

            // A queued object destroyed elsewhere fails Unity's bool check, so no record is added
            // for it.
            if (obj)
            {
                var tData = new HintTransData
                {
                    hintGameObj = obj,
                    hintTrans = hintTrans,
                    hintRectTrans = obj.GetComponent<RectTransform>()
                };
                // Dictionary.Add throws if this instance ID is already recorded.
                usedHintTransDataMap.Add(obj.GetInstanceID(), tData);
            }

            return obj;
        }

        public void FreeObject(GameObject freeObj)
        {
            // The Remove result gates the reset, so freeing an unknown or already freed object
            // does nothing and is never queued twice.
            if (freeObj && usedHintTransDataMap.Remove(freeObj.GetInstanceID()))
            {
                freeObj.GetComponent<RectTransform>().localScale = Vector3.one;
                freeObj.GetComponent<RectTransform>().localRotation = Quaternion.identity;
                // GetComponentsInChildren includes the object's own RectTransform and, by default,
                // only active children.
                RectTransform[] RectChildren = freeObj.transform.GetComponentsInChildren<RectTransform>();
                for (int i = 0; i < RectChildren.Length; i++)
                {
                    RectChildren[i].localScale = Vector3.one;
                    RectChildren[i].localRotation = Quaternion.identity;

                    if (freeObj.GetComponent<InteractHintController>()!=null)
                    {
                        freeObj.GetComponent<InteractHintController>().isFreeze = false;
                    }                
                }
                // Deactivated before queuing, matching the inactive state of newly allocated
                // objects.
                freeObj.SetActive(false);
                freeHintObjs.Enqueue(freeObj);
            }
        }
    }
}
