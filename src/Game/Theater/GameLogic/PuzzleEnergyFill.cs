/*
 * Runs a puzzle in which dragged items spread energy pieces across neighbouring fill slots.
 * EnergyUpdate runs on pick-up and put-down. It finds the target slot and folds away pieces of
 * lifted items or of items left on original slots. A put-down onto a non-original slot lets
 * CrossRaycast spawn pieces that UnfoldOneByOne animates ring by ring. UpdateColor marks each
 * non-original slot black, gray or red for zero, one or several pieces. CheckWin passes the stage
 * once every such slot holds exactly one piece.
 */
using Assets.Scripts.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Game.Theater.GameLogic
{
    [RequireComponent(typeof(DragDropItemControllerManager))]
    public class PuzzleEnergyFill : StageCommon
    {
        /// <summary>
        /// Maximum ray length between neighbouring slots in CrossRaycast; a slot farther away ends
        /// the spread in that direction.
        /// </summary>
        public float affectDistance;
        /// <summary>
        /// Seconds per ring: each depth unfolds together, and the next depth waits this long.
        /// </summary>
        public float unfoldDuration;
        /// <summary>
        /// Seconds per ring when folding, from the outermost depth inward.
        /// </summary>
        public float foldDuration;
        /// <summary>
        /// On a win this machine is set to passStateName, but only when both are assigned.
        /// </summary>
        public PlayMakerFSM resultPlayMaker;
        public string passStateName;
        private DragDropItemControllerManager dragItemManager;
        /// <summary>
        /// Prefab spawned once per slot reached by one item's spread.
        /// </summary>
        public GameObject intermediatePerson;
        /// <summary>
        /// goodFx marks a slot with exactly one piece and badFx one with several; each sits as the
        /// first child of the slot's renderer.
        /// </summary>
        public GameObject goodFx;
        public GameObject badFx;
        /// <summary>
        /// Spawned at the centre piece of each unfold and destroyed when that centre folds.
        /// </summary>
        public GameObject startFx;

        /// <summary>
        /// Item whose spread CrossRaycast is building; every new piece records it as controlBall.
        /// </summary>
        private GameObject currentBall;
        /// <summary>
        /// Slots already given a piece in the current spread. It is reset on each put-down, so one
        /// item puts at most one piece in a slot, while different items can stack pieces there,
        /// which UpdateColor shows as red.
        /// </summary>
        private List<GameObject> tempFillList = new List<GameObject>();
        /// <summary>
        /// Stays -1 until CheckWin first counts the non-original slots.
        /// </summary>
        private int winCount = -1;
        /// <summary>
        /// True only during the MouseUpInAdvance call in FoldOneByOne; EnergyUpdate then reuses
        /// index instead of reading input, and clears the flag.
        /// </summary>
        private bool mouseUpInAdvance;
        /// <summary>
        /// Slot index picked by the latest EnergyUpdate, or -1 when no slot was found.
        /// </summary>
        private int index;

        /// <summary>
        /// Live pieces of every item; CheckWin compares its count with winCount.
        /// </summary>
        private List<GameObject> intermediatePersonList = new List<GameObject>();
        List<GameObject> startFxList = new List<GameObject>();

        public override void EnterStage()
        {
            dragItemManager.enableControllers = true;
            dragItemManager.delayBack = true;
            base.EnterStage();
        }

        public override void ExitStage()
        {
            dragItemManager.enableControllers = false;
            dragItemManager.delayBack = false;
            base.ExitStage();
        }

        //Fold One By One
        void TryEnergyClear(GameObject controlBall, bool followByFill)
        {
            // Splits the pieces into those of other items and those of controlBall. StartCoroutine
            // runs FoldOneByOne up to its first yield before returning, so the coroutine gathers
            // controlBall's pieces before the list is replaced below. After that, those pieces no
            // longer count toward CheckWin.
            List<GameObject> showList = new List<GameObject>();

            for (int i = 0; i < intermediatePersonList.Count; i++)
            {
                if (intermediatePersonList[i].GetComponent<IntermediatePerson>().controlBall != controlBall)
                {
                    showList.Add(intermediatePersonList[i]);
                }
            }

            // Folding starts only if controlBall owned at least one piece.
            if (showList.Count < intermediatePersonList.Count)
            {
                StartCoroutine(FoldOneByOne(controlBall, followByFill));
            }

            intermediatePersonList = showList;
        }

        IEnumerator FoldOneByOne(GameObject controlBall, bool followByFill)
        {
            // Input stays locked for the whole fold; only a fold with no fill after it turns the
            // controllers back on.
            dragItemManager.enableControllers = false;
            TUIManager.instance.uibackManager.activeBackButton = false;

            List<GameObject> tempList = new List<GameObject>();
            // Deepest ring of this item's pieces; both passes below walk from here toward depth 0,
            // outermost first.
            int maxDepth = -1;

            //find all visual
            for (int j = 0; j < intermediatePersonList.Count; j++)
            {
                if (intermediatePersonList[j].GetComponent<IntermediatePerson>().controlBall == controlBall)
                {
                    tempList.Add(intermediatePersonList[j]);

                    if (intermediatePersonList[j].GetComponent<IntermediatePerson>().depth > maxDepth)
                    {
                        maxDepth = intermediatePersonList[j].GetComponent<IntermediatePerson>().depth;
                    }
                }
            }

            if (0 < tempList.Count)
            {
                int tempDepthj = maxDepth;
                
                // Detaches each piece from its slot before UpdateColor runs, so the counts already
                // ignore this item while its pieces are still folding. The walk stops at the first
                // depth with no piece, which is depth -1 when every depth from 0 to maxDepth is
                // present.
                while (true)
                {
                    bool allNull = true;

                    for (int i = 0; i < tempList.Count; i++)
                    {
                        // Destroyed objects compare equal to null in Unity, so pieces removed in
                        // the meantime are skipped.
                        if (null != tempList[i] && tempList[i].GetComponent<IntermediatePerson>().depth == tempDepthj)
                        {
                            tempList[i].transform.SetParent(null);

                            allNull = false;
                        }
                    }
                    tempDepthj--;
                    if (allNull)
                    {
                        break;
                    }
                }
            }

            // Passing true keeps the wrong-answer sound from playing during a fold.
            UpdateColor(true);

            if (0 < tempList.Count)
            {
                int tempDepth = maxDepth;

                while (true)
                {
                    bool allNull = true;

                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (null != tempList[i] && tempList[i].GetComponent<IntermediatePerson>().depth == tempDepth)
                        {
                            // Depth 0 is the centre piece; the start effect at the same spot
                            // (within 0.01 units) is removed with it, one effect per centre.
                            if (tempDepth == 0)
                            {
                                for (int j = 0; j < startFxList.Count; j++)
                                {
                                    if (Vector3.SqrMagnitude(startFxList[j].transform.position - tempList[i].transform.position) < 0.0001f)
                                    {
                                        DestroyImmediate(startFxList[j]);
                                        startFxList.Remove(startFxList[j]);
                                        break;
                                    }
                                }

                            }

                            // A centre piece has detectOrder 0 and is destroyed at once; the
                            // others play their fold first.
                            tempList[i].GetComponent<IntermediatePerson>().Fold(foldDuration);

                            allNull = false;
                        }
                    }
                    tempDepth--;
                    if (allNull)
                    {
                        // When a fill follows, UnfoldOneByOne restores input after it finishes.
                        if (!followByFill)
                        {
                            dragItemManager.enableControllers = true;

                            // MouseUpInAdvance is called with the stored index while
                            // mouseUpInAdvance is set, so an EnergyUpdate reached during it keeps
                            // that index rather than re-reading input.
                            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
                            {
                                var touches = TMonoSingleton<TCrossPlatformInput>.instance.GetTouches();

                                if (touches == null)
                                {
                                    mouseUpInAdvance = true;
                                    dragItemManager.MouseUpInAdvance(index);
                                    mouseUpInAdvance = false;
                                } 
                            }
                        }
                        break;
                    }
                   
                    // Example: with maxDepth 2, depths 2, 1 and 0 fold with a wait after each;
                    // then depth -1 is empty and the loop ends, three waits in all.
                    yield return new WaitForSeconds(foldDuration);
                }
            }
        }


        //Unfold One By One
        IEnumerator UnfoldOneByOne(GameObject controlBall)
        {
            dragItemManager.enableControllers = false;
            TUIManager.instance.uibackManager.activeBackButton = false;

            // Pieces are collected in list order, so the first one is the centre piece, which
            // CrossRaycast adds before any neighbour.
            List<GameObject> tempList = new List<GameObject>();

            //find all visual
            for (int j = 0; j < intermediatePersonList.Count; j++)
            {
                if (intermediatePersonList[j].GetComponent<IntermediatePerson>().controlBall == controlBall)
                {
                    tempList.Add(intermediatePersonList[j]);
                }
            }
          
            if (0 < tempList.Count)
            {
                // The centre has detectOrder 0, so Unfold only makes it visible.
                tempList[0].GetComponent<IntermediatePerson>().Unfold(unfoldDuration);

                GameObject startFxGO = Instantiate(startFx);
                startFxGO.transform.position = tempList[0].transform.position;
                // Parented to this stage so it outlives the piece; FoldOneByOne finds it again by
                // position.
                startFxGO.transform.SetParent(transform);
                startFxList.Add(startFxGO);

                // Rings unfold outward from depth 1, each ring as a group. When a depth has no
                // piece, the spread is done: colours and input are restored and CheckWin runs.
                // With steps 0 this happens on the first pass, still inside the StartCoroutine
                // call.
                int tempDepth = 1;
                while (true)
                {
                    bool allNull = true;

                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i].GetComponent<IntermediatePerson>().depth == tempDepth)
                        {
                            tempList[i].GetComponent<IntermediatePerson>().Unfold(unfoldDuration);

                            allNull = false;
                        }
                    }

                    tempDepth++;

                    if (allNull)
                    {
                        UpdateColor(false);

                        dragItemManager.enableControllers = true;
                        TUIManager.instance.uibackManager.activeBackButton = true;
                        mouseUpInAdvance = false;
                        CheckWin();
                        break;
                    }
                    // The sound and wait only follow a ring that actually unfolded.
                    TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Play_SFX_11_Pappercut_Open");
                    yield return new WaitForSeconds(unfoldDuration);
                }
            }
        }

        /// <summary>
        /// Replaces the slot's effect: any first child of the renderer is destroyed, then badFx is
        /// added for two or more pieces, goodFx for one, and nothing for zero.
        /// </summary>
        void UpdateFx(MeshRenderer mr, int peopleCount)
        {
            if (mr.transform.childCount > 0)
            {
                DestroyImmediate(mr.transform.GetChild(0).gameObject);
            }
            if (peopleCount > 1) //bad
            {
                GameObject badFxGO = Instantiate(badFx);
                badFxGO.transform.position = mr.transform.position;
                badFxGO.transform.SetParent(mr.transform);
            }
            else if (peopleCount == 1) //good
            {
                GameObject goodFxGO = Instantiate(goodFx);
                goodFxGO.transform.position = mr.transform.position;
                goodFxGO.transform.SetParent(mr.transform);
            }
        }

        void UpdateColor(bool isFolding)
        {
            bool badSignal = false;

            // Only non-original slots are scored. Pieces are counted by child name, so pieces
            // detached in FoldOneByOne no longer count.
            for (int j = 0; j < dragItemManager.dropSlots.Length; j++)
            {
                if (!dragItemManager.dropSlots[j].isOriginalBindSlot)
                {
                    int tempCount = 0;
                    for (int i = 0; i < dragItemManager.dropSlots[j].gameObject.transform.childCount; i++)
                    {
                        if (dragItemManager.dropSlots[j].gameObject.transform.GetChild(i).name.StartsWith("IntermediatePerson"))
                        {
                            tempCount++;
                        }
                    }

                    // The slot's second child carries the renderer that shows its state.
                    MeshRenderer tempMr = dragItemManager.dropSlots[j].gameObject.transform.GetChild(1).GetComponent<MeshRenderer>();
                    if (tempCount > 1)
                    {
                        // The red channel records the previous state: red has r 1, gray 0.5 and
                        // black 0. The effect is rebuilt only when the state changes; for example,
                        // a slot already red (r 1, not below 0.9) keeps its bad effect.
                        if (tempMr.material.color.r < 0.9f)
                        {
                            UpdateFx(tempMr, tempCount);
                        }
                        //bad
                        tempMr.material.color = Color.red;

                        badSignal = true;
                    }
                    else if (tempCount == 1)
                    {
                        if (tempMr.material.color.r < 0.4f || tempMr.material.color.r > 0.6f)
                        {
                            UpdateFx(tempMr, tempCount);
                        }
                        //good
                        tempMr.material.color = Color.gray;
                    }
                    else
                    {
                        if (tempMr.material.color.r > 0.1f)
                        {
                            UpdateFx(tempMr, tempCount);
                        }
                        //normal
                        tempMr.material.color = Color.black;
                    }
                }

            }

            // The wrong sound plays only after an unfold that left some slot with several pieces.
            if (!isFolding && badSignal)
            {
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Play_SFX_11_Pappercut_Wrong");
            }
        }

        void EnergyFill(GameObject controlBall)
        {
            StartCoroutine(UnfoldOneByOne(controlBall));
        }

        void CrossRaycast(GameObject centerGo, int steps, int detectOrder, GameObject fromGo, int xOffset, int yOffset)
        {
            // Recursive spread: only objects named FillSlot take part, and anything else ends the
            // branch.
            if (centerGo.name.StartsWith("FillSlot"))
            {
                // A slot already filled by this item gets no second piece, yet the spread still
                // passes through it with fewer steps, so the recursion ends when steps runs out.
                if (!tempFillList.Contains(centerGo.gameObject))
                {
                    GameObject go = Instantiate(intermediatePerson);
                    intermediatePersonList.Add(go);

                    go.GetComponent<IntermediatePerson>().controlBall = currentBall;
                    go.GetComponent<IntermediatePerson>().detectOrder = detectOrder;
                    // depth is the Manhattan distance from the centre; for example, one hop left
                    // and one along the +y ray gives offsets (-1, 1) and depth 2.
                    go.GetComponent<IntermediatePerson>().depth = Mathf.Abs(xOffset) + Mathf.Abs(yOffset);
                    go.GetComponent<IntermediatePerson>().xOffset = xOffset;
                    go.GetComponent<IntermediatePerson>().yOffset = yOffset;
                    go.transform.SetParent(centerGo.transform);
                    // The piece starts at the slot it came from, so unfolding flips it across from
                    // that neighbour.
                    go.transform.position = fromGo.transform.position;
                    go.transform.localEulerAngles = Vector3.zero;

                    tempFillList.Add(centerGo);
                }

                // Each hop uses one step: steps 0 fills only the centre, and steps 1 also fills
                // the direct neighbours.
                steps--;
                if (steps > -1)
                {
                    int tempxOffset = xOffset;
                    int tempyOffset = yOffset;

                    RaycastHit hitInfo;

                    // Mask 1 selects only Unity's Default layer.
                    LayerMask lm = 1;

                    // detectOrder codes the direction of arrival: 3 along this ray with yOffset -
                    // 1, 4 along the opposite ray with yOffset + 1, 1 left with xOffset - 1, and 2
                    // right with xOffset + 1. The hit collider's parent is taken as the
                    // neighbouring slot.
                    if (Physics.Raycast(centerGo.transform.position, new Vector3(0, 0.56f, 3.726f), out hitInfo, affectDistance, lm))
                    {
                        CrossRaycast(hitInfo.transform.parent.gameObject, steps, 3, centerGo, tempxOffset, tempyOffset - 1);
                    }
                    if (Physics.Raycast(centerGo.transform.position, new Vector3(0, -0.56f, -3.726f), out hitInfo, affectDistance, lm))
                    {
                        CrossRaycast(hitInfo.transform.parent.gameObject, steps, 4, centerGo, tempxOffset, tempyOffset + 1);
                    }
                    if (Physics.Raycast(centerGo.transform.position, Vector3.left, out hitInfo, affectDistance, lm))
                    {
                        CrossRaycast(hitInfo.transform.parent.gameObject, steps, 1, centerGo, tempxOffset - 1, tempyOffset);
                    }
                    if (Physics.Raycast(centerGo.transform.position, Vector3.right, out hitInfo, affectDistance, lm))
                    {
                        CrossRaycast(hitInfo.transform.parent.gameObject, steps, 2, centerGo, tempxOffset + 1, tempyOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for pick-up (false) and put-down (true): it picks the slot index, then folds
        /// and refills as needed.
        /// </summary>
        public void EnergyUpdate(bool isPuttingDown)
        {
            if (!mouseUpInAdvance)
            {
                index = -1;
                // Joystick input selects by link index; otherwise the slot is the parent of
                // whatever the mouse ray hits on the Default layer, and the last matching slot
                // wins.
                if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
                {
                    index = dragItemManager.selCtrlLinkIndex;
                }
                else
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    LayerMask lm = 1;
                    if (Physics.Raycast(ray, out hit, 100f, lm))
                    {
                        for (int i = 0; i < dragItemManager.dropSlots.Length; i++)
                        {
                            if (dragItemManager.dropSlots[i].gameObject == hit.transform.parent.gameObject)
                            {
                                index = i;
                            }
                        }
                    }
                }
            }
            else
            {
                mouseUpInAdvance = false;
            }

            // A pick-up hides the back button; a put-down on no slot or a finished unfold shows it
            // again.
            if (!isPuttingDown)
            {
                TUIManager.instance.uibackManager.activeBackButton = false;
            }

            if (-1 == index)
            {
                if (isPuttingDown)
                {
                    TUIManager.instance.uibackManager.activeBackButton = true;
                }
                return;
            }

            if (!isPuttingDown)
            {
                // On pick-up, the pieces of the item in this slot fold away.
                if (null != dragItemManager.dropSlots[index].bindItemController)
                {
                    TryEnergyClear(dragItemManager.dropSlots[index].bindItemController.gameObject, false);
                }
            }
            else
            {
                // On put-down, pieces of every item still resting on an original slot fold away,
                // with followByFill set so the controllers stay locked.
                for (int i = 0; i < dragItemManager.dropSlots.Length; i++)
                {
                    if (dragItemManager.dropSlots[i].isOriginalBindSlot && null != dragItemManager.dropSlots[i].bindItemController)
                    {
                        TryEnergyClear(dragItemManager.dropSlots[i].bindItemController.gameObject, true);
                    }
                }    
            }

            // Only a put-down onto a non-original slot that holds an item starts a new spread,
            // from that slot with the item's steps.
            if (isPuttingDown && !dragItemManager.dropSlots[index].isOriginalBindSlot)
            {
                tempFillList = new List<GameObject>();
                if (null != dragItemManager.dropSlots[index].bindItemController)
                {
                    currentBall = dragItemManager.dropSlots[index].bindItemController.gameObject;
                    CrossRaycast(dragItemManager.dropSlots[index].gameObject, dragItemManager.dropSlots[index].bindItemController.gameObject.GetComponent<ObjController>().steps, 0, dragItemManager.dropSlots[index].gameObject, 0, 0);

                    EnergyFill(currentBall);
                }
            }
        }

        //Finish after Eneygy All Fill them
        void CheckWin()
        {
            // Example: 9 slots, 3 of them original, give winCount 6.
            if (0 > winCount)
            {
                winCount = dragItemManager.dropSlots.Length;

                for (int i = 0; i < dragItemManager.dropSlots.Length; i++)
                {
                    if (dragItemManager.dropSlots[i].isOriginalBindSlot)
                    {
                        winCount--;
                    }
                }
            }

            // A win needs as many live pieces as non-original slots, no item on an original slot,
            // and exactly one piece in each non-original slot.
            if (winCount == intermediatePersonList.Count)//all controller putted down and all energy fulled
            {
                bool bRes = true;
                for (int i = 0; i < dragItemManager.dropSlots.Length; i++)
                {
                    //can not win if an original bind slot still has a ball
                    if (null != dragItemManager.dropSlots[i].bindItemController && dragItemManager.dropSlots[i].isOriginalBindSlot)
                    {
                        bRes = false;
                        break;
                    }

                    //can not win if one slot energy not 1
                    if (!dragItemManager.dropSlots[i].isOriginalBindSlot)
                    {
                        int energyCount = 0;
                        for (int k = 0; k < dragItemManager.dropSlots[i].gameObject.transform.childCount; k++)
                        {
                            if (dragItemManager.dropSlots[i].gameObject.transform.GetChild(k).name.StartsWith("IntermediatePerson"))
                            {
                                energyCount++;
                            }
                        }

                        if (1 != energyCount)
                        {
                            bRes = false;
                            break;
                        }
                    }
                }

                if (bRes)
                {
                    // Each piece hands its visual rotation to its slot's third child, which is
                    // then shown, and the piece is destroyed. Destroy takes effect at the end of
                    // the frame, so childCount stays fixed during this loop.
                    for (int i = 0; i < dragItemManager.dropSlots.Length; i++)
                    {
                        for (int j = 0; j < dragItemManager.dropSlots[i].gameObject.transform.childCount; j++)
                        {
                            if (dragItemManager.dropSlots[i].gameObject.transform.GetChild(j).name.StartsWith("IntermediatePerson"))
                            {
                                dragItemManager.dropSlots[i].transform.GetChild(2).rotation = dragItemManager.dropSlots[i].gameObject.transform.GetChild(j).GetComponent<IntermediatePerson>().visual.transform.rotation;
                                dragItemManager.dropSlots[i].transform.GetChild(2).gameObject.SetActive(true);
                                Destroy(dragItemManager.dropSlots[i].gameObject.transform.GetChild(j).gameObject);
                            }
                        }
                    }
                    // Cleared so the destroyed pieces are no longer tracked.
                    intermediatePersonList.Clear();

                    if (resultPlayMaker && !string.IsNullOrEmpty(passStateName))
                    {
                        resultPlayMaker.SetState(passStateName);
                    }
                }
            }
        }

        void Start()
        {
            // The controllers stay off until EnterStage.
            dragItemManager = GetComponent<DragDropItemControllerManager>();

            //First Disable it
            dragItemManager.enableControllers = false;
        }
    }
}
