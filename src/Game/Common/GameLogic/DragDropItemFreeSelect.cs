/*
 * Selects occupied drop slots by stick direction. When the stick passes the input manager's shift
 * threshold, it picks the occupied slot whose on-screen direction from the current slot best
 * matches the stick and hands its index to the manager's TrySwitchTo. It then waits for the stick
 * to come back near the centre before acting again. Start sets the manager's freeSelect, so the
 * manager's own directional links apply only while dragging.
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;


namespace Assets.Scripts.Game.Common.GameLogic
{
    public class DragDropItemFreeSelect : MonoBehaviour
    {
        private DragDropItemControllerManager manager;
        private bool actionLock = false;

        void Start()
        {
            manager = GetComponent<DragDropItemControllerManager>();
            manager.freeSelect = true;
        }

        void Update()
        {
            float hor, vir;
            TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out hor, out vir, true);

            if (Mathf.Abs(hor) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue ||
                Mathf.Abs(vir) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
            {
                if (!actionLock)
                {
                    int newSelect = manager.selCtrlLinkIndex;
                    // With these starting values a first candidate needs an angle below 46
                    // degrees, and minDist 0 keeps the near-tie branch from accepting anything
                    // until a candidate exists.
                    float minAngle = 51;
                    float minDist = 0;

                    for (int i = 0; i < manager.dropSlots.Length; i++)
                    {
                        if (null != manager.dropSlots[i].bindItemController &&
                            i != manager.selCtrlLinkIndex)
                        {
                            // Depth is zeroed so that only the on-screen direction counts;
                            // selCtrlLinkIndex is used here as a dropSlots index.
                            var point = Camera.main.WorldToScreenPoint(manager.dropSlots[manager.selCtrlLinkIndex].transform.position);
                            var temp = Camera.main.WorldToScreenPoint(manager.dropSlots[i].transform.position);
                            point = new Vector3(point.x, point.y, 0);
                            temp = new Vector3(temp.x, temp.y, 0);
                            float angle = Vector3.Angle(temp - point, new Vector3(hor, vir, 0));


                            // A slot more than 5 degrees better wins outright; one within 5
                            // degrees wins only if it is nearer on screen. Example: after a slot
                            // at 30 degrees, one at 33 replaces it only if closer, while one at 20
                            // replaces it at once.
                            if (angle < minAngle - 5)
                            {
                                minAngle = angle;
                                newSelect = i;
                                minDist = Vector3.SqrMagnitude(point - temp);
                            }
                            else if (angle < minAngle + 5)
                            {
                                if (Vector3.SqrMagnitude(point - temp) < minDist)
                                {
                                    minAngle = angle;
                                    newSelect = i;
                                    minDist = Vector3.SqrMagnitude(point - temp);
                                }
                            }
                        }
                    }

                    // Also called when no slot qualified, with the current index.
                    manager.TrySwitchTo(newSelect);

                    actionLock = true;
                }
            }

            // The lock clears only when both axes fall below 0.2, so one push moves the selection
            // once.
            if (Mathf.Abs(hor) < 0.2f && Mathf.Abs(vir) < 0.2f)
            {
                actionLock = false;
            }
        }
    }
}
