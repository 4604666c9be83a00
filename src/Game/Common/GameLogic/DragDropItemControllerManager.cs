/*
 * Runs a drag-and-drop board in which item controllers are picked up, carried and dropped onto
 * drop-slot controllers, using either mouse/touch input or directional joystick/keyboard moves.
 * Mouse input raycasts the scene and moves the carried item across a plane in front of this
 * object. On release it binds the item to a slot and sends any other item already there back to
 * its original slot. Directional input walks a graph of ControllerLinkData nodes, one per drop
 * slot plus one for the last controller in the list, and the graph's up/down/left/right links are
 * rebuilt when the interact or return handlers start or end a carry. Most drops end in
 * TeleportDragItem, which glides the item over several frames and blocks Update and TrySwitchTo
 * until it finishes; Start must run first, and links are first built one frame later by
 * AfterStart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.Common;


namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// Relies on the base class for controllerList, curSelController, raycastLayerMask,
    /// enableControllers, highlight changes and the OnChange* direction callbacks overridden below.
    /// </summary>
    public class DragDropItemControllerManager : BaseControllerManager
    {
        /// <summary>
        /// Name of the physics layer the drop-slot colliders sit on; if no such layer exists, Start
        /// falls back to raycasting every layer.
        /// </summary>
        public string dropZoneLayerName = "DropZone";
        /// <summary>
        /// Order matters: a slot's position here is its index in dropSlotIndexMap, in the mouse
        /// handlers and MouseUpInAdvance, and in the first dropSlots.Length entries of
        /// ctrlLinkData.
        /// </summary>
        public DropSlotController[] dropSlots = new DropSlotController[0];

        /// <summary>
        /// Glide speed of TeleportDragItem in world units per second; e.g. 5 at 50 frames per
        /// second moves 0.1 unit per frame, so a 2-unit trip takes 20 frames.
        /// </summary>
        public float teleportSpeed = 5;
        /// <summary>
        /// Optional state machine, switched to pickUpStateName on pick-up and to putDownStateName
        /// on put-down; skipped when unassigned.
        /// </summary>
        public PlayMakerFSM playMaker;
        public string pickUpStateName = "PickUp";
        public string putDownStateName = "PutDown";

        /// <summary>
        /// Added to the carried item's position after it is snapped onto the drag plane at pick-up
        /// and on each directional move while carrying; mouse dragging sets the position without
        /// it.
        /// </summary>
        public Vector3 dragOffset = Vector3.zero;
        /// <summary>
        /// Distance along transform.forward from this object to the plane carried items move on.
        /// </summary>
        public float dragPlaneOffsetZ = 0.08f;

        /// <summary>
        /// Scratch index shared by several methods, holding a controllerList, dropSlots or
        /// ctrlLinkData index depending on the caller; each method writes it before reading it.
        /// </summary>
        private int select = -1;
        /// <summary>
        /// Layer bit mask for drop-zone raycasts, or -1 (all layers) when the drop-zone layer does
        /// not exist.
        /// </summary>
        private int raycastDropZoneMask;
        private int selDropSlotIndex = -1;
        private Ray ray;
        private RaycastHit hit;
        /// <summary>
        /// Plane facing along transform.forward, placed once in Start; carried items are projected
        /// onto it.
        /// </summary>
        private Plane dragPlane = new Plane();
        private Vector3 colPoint = Vector3.zero;
        /// <summary>
        /// Maps a drop slot GameObject's instance ID to its index in dropSlots; filled in Start.
        /// </summary>
        private Dictionary<int, int> dropSlotIndexMap = new Dictionary<int, int>();
        private bool findDragItem;
        private bool findDropSlot;
        /// <summary>
        /// Item currently or most recently carried; set on pick-up and kept after the drop.
        /// </summary>
        private DragDropItemController dragItemCtrl;
        private DropSlotController selDropSlot;
        /// <summary>
        /// True while an item is carried; it switches Update between the hover/pick-up and drag
        /// handlers and changes which nodes BuildControllerLinkDatas enables.
        /// </summary>
        private bool dragMode;
        /// <summary>
        /// True while a TeleportDragItem coroutine runs, during which Update and TrySwitchTo do
        /// nothing; one flag serves all glides, so the first glide to finish clears it.
        /// </summary>
        private bool teleportProcess;

        /// <summary>
        /// Navigation nodes: entries 0 to dropSlots.Length-1 mirror dropSlots, and the final entry
        /// wraps the last controller in controllerList.
        /// </summary>
        private ControllerLinkData[] ctrlLinkData;
        /// <summary>
        /// Index into ctrlLinkData of the node the directional cursor sits on; -1 until AfterStart
        /// sets it.
        /// </summary>
        public int selCtrlLinkIndex = -1;

        /// <summary>
        /// When true, directional moves are ignored unless an item is being carried.
        /// </summary>
        public bool freeSelect = false;
        /// <summary>
        /// When true, a drop does not reactivate the back button, except after a joystick
        /// return-button cancel that restores the original slot; a return-button cancel then also
        /// always sends the item to its original slot.
        /// </summary>
        public bool delayBack = false;

        /// <summary>
        /// Node of the directional navigation graph.
        /// </summary>
        public class ControllerLinkData
        {
            /// <summary>
            /// Neighbour per direction, indexed by (int)LinkDirType; null means no move in that
            /// direction.
            /// </summary>
            public ControllerLinkData[] linkDatas;
            public BaseController controller;
            /// <summary>
            /// Optional authored link setup taken from the controller's GameObject; when null, the
            /// node gets only default wrap-around horizontal links.
            /// </summary>
            public ControllerShiftLinkData shiftLinkData;

            /// <summary>
            /// Whether the node can be a navigation target in the current mode; set by
            /// BuildControllerLinkDatas.
            /// </summary>
            public bool enabled;
            /// <summary>
            /// Visited flag for the recursive search in SeekLinkedController, cleared before each
            /// search starts.
            /// </summary>
            public bool seeked;
        }

        /// <summary>
        /// Creates one node per drop slot plus one for the last controller in controllerList, so
        /// controllerList must not be empty. All nodes start disabled and unlinked, and
        /// BuildControllerLinkDatas enables and links them later.
        /// </summary>
        private void InitControllerLinkData()
        {
            ctrlLinkData = new ControllerLinkData[dropSlots.Length + 1];

            for (int i = 0; i < ctrlLinkData.Length; i++)
            {
                ctrlLinkData[i] = new ControllerLinkData();

                if (i < dropSlots.Length)
                {
                    ctrlLinkData[i].controller = dropSlots[i];
                }
                else
                {
                    ctrlLinkData[i].controller = controllerList[controllerList.Length - 1];
                }

                ctrlLinkData[i].enabled = false;
                ctrlLinkData[i].linkDatas = new ControllerLinkData[4];

                for (int j = 0; j < 4; j++)
                {
                    ctrlLinkData[i].linkDatas[j] = null;
                }

                ctrlLinkData[i].shiftLinkData = ctrlLinkData[i].controller.gameObject.GetComponent<ControllerShiftLinkData>();
            }
        }

        private int FindControllerLinkIndex(GameObject controller)
        {
            int index = FindDropSlotIndex(controller);
            // The final node is not in the slot map, so it is matched by its controller's
            // GameObject instead.
            if (index == -1 && controller == ctrlLinkData[ctrlLinkData.Length - 1].controller.gameObject)
            {
                index = ctrlLinkData.Length - 1;
            }

            return index;
        }

        /// <summary>
        /// Links the node to the nearest enabled node after it (right) and before it (left),
        /// wrapping around the array. For example, with 4 nodes where 0, 1 and 3 are enabled, node
        /// 1 gets right = 3 (node 2 is skipped) and left = 0. The scan visits every node once, so
        /// if only the node itself is enabled it links to itself. If no node is enabled, the link
        /// stays as BuildControllerLinkData cleared it, which is null.
        /// </summary>
        private void BuildDefaultHorizontalLink(int index)
        {
            //right
            select = index + 1;
            int count = 0;
            for (; count < ctrlLinkData.Length; count++)
            {
                if (select >= ctrlLinkData.Length)
                {
                    // Wrap past the end back to the first node.
                    select = 0;
                }

                if (ctrlLinkData[select].enabled)
                    break;

                select++;
            }

            if (count < ctrlLinkData.Length)
            {
                ctrlLinkData[index].linkDatas[(int)LinkDirType.Right] = ctrlLinkData[select];
            }

            //left
            select = index - 1;
            count = 0;
            for (; count < ctrlLinkData.Length; count++)
            {
                if (select < 0)
                {
                    // Wrap past the start back to the last node.
                    select = ctrlLinkData.Length - 1;
                }

                if (ctrlLinkData[select].enabled)
                    break;

                select--;
            }

            if (count < ctrlLinkData.Length)
            {
                ctrlLinkData[index].linkDatas[(int)LinkDirType.Left] = ctrlLinkData[select];
            }
        }

        /// <summary>
        /// Depth-first search for the first enabled node reachable in the given direction. It first
        /// checks the controllers listed for that direction in this link data, then repeats the
        /// search from the link data of each listed controller not yet visited. The seeked flags
        /// stop cycles, so the caller must clear them first. Returns a ctrlLinkData index, or -1 if
        /// nothing is found.
        /// </summary>
        private int SeekLinkedController(ControllerShiftLinkData shiftlinkData, LinkDirType linkType)
        {
            for (int j = 0; j < shiftlinkData.controllerLinks.Length; j++)
            {
                if (shiftlinkData.controllerLinks[j].type != linkType) continue;

                int k = 0;
                int newIndex;

                for (; k < shiftlinkData.controllerLinks[j].controllers.Length; k++)
                {
                    newIndex = FindControllerLinkIndex(shiftlinkData.controllerLinks[j].controllers[k].gameObject);

                    if (newIndex != -1 && ctrlLinkData[newIndex].enabled)
                    {
                        return newIndex;
                    }
                }

                k = 0;
                for (; k < shiftlinkData.controllerLinks[j].controllers.Length; k++)
                {
                    // Recursing through listed controllers that were not enabled targets lets a
                    // move pass over disabled nodes, such as empty slots outside drag mode.
                    ControllerShiftLinkData tempSftData = shiftlinkData.controllerLinks[j].controllers[k].GetComponent<ControllerShiftLinkData>();
                    newIndex = FindControllerLinkIndex(tempSftData.gameObject);

                    if (newIndex == -1 || ctrlLinkData[newIndex].seeked) continue;

                    ctrlLinkData[newIndex].seeked = true;
                    newIndex = SeekLinkedController(tempSftData, linkType);

                    if (newIndex != -1)
                    {
                        return newIndex;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds the four links of one node. Without authored link data, the node gets only
        /// default horizontal links. Otherwise each authored direction takes the first enabled
        /// listed controller; if none is enabled, it takes the result of SeekLinkedController run
        /// through the listed controllers. Left/Right entries are skipped when
        /// defaultHorizontalShift has already supplied them.
        /// </summary>
        private void BuildControllerLinkData(int index)
        {
            int i = 0;
            for (; i < ctrlLinkData[index].linkDatas.Length; i++)
            {
                ctrlLinkData[index].linkDatas[i] = null;
            }

            if (ctrlLinkData[index].shiftLinkData == null)
            {
                BuildDefaultHorizontalLink(index);
                return;
            }

            ControllerShiftLinkData shiftlinkData = ctrlLinkData[index].shiftLinkData;
            int count; bool found;

            if (shiftlinkData.defaultHorizontalShift)
            {
                BuildDefaultHorizontalLink(index);
            }

            i = 0;
            for (; i < shiftlinkData.controllerLinks.Length; i++)
            {
                LinkDirType linkType = shiftlinkData.controllerLinks[i].type;
                // Skips entries whose direction falls outside the linkDatas range.
                if (linkType < 0 || linkType >= LinkDirType.LinkDirTypeCnt)
                    continue;

                if ((linkType == LinkDirType.Left || linkType == LinkDirType.Right)
                    && shiftlinkData.defaultHorizontalShift)
                {
                    continue;
                }

                found = false;
                count = 0;
                for (; count < shiftlinkData.controllerLinks[i].controllers.Length; count++)
                {
                    select = FindControllerLinkIndex(shiftlinkData.controllerLinks[i].controllers[count].gameObject);
                    if (select != -1 && ctrlLinkData[select].enabled)
                    {
                        ctrlLinkData[index].linkDatas[(int)linkType] = ctrlLinkData[select];
                        found = true;
                        break;
                    }
                }

                // No listed controller is enabled: clear all visited flags and mark this node so
                // the search does not recurse through it, then search from each listed controller
                // in turn until one succeeds.
                if (!found)
                {
                    count = 0;
                    for (; count < ctrlLinkData.Length; count++)
                    {
                        ctrlLinkData[count].seeked = false;
                    }

                    ctrlLinkData[index].seeked = true;

                    count = 0;
                    for (; count < shiftlinkData.controllerLinks[i].controllers.Length; count++)
                    {
                        ControllerShiftLinkData tempSftData = shiftlinkData.controllerLinks[i].controllers[count].GetComponent<ControllerShiftLinkData>();

                        select = FindControllerLinkIndex(tempSftData.gameObject);
                        if (select == -1) continue;
                        ctrlLinkData[select].seeked = true;

                        select = SeekLinkedController(tempSftData, linkType);

                        if (select != -1)
                        {
                            // A search that arrives back at this node would be a move onto itself,
                            // so the link is left null.
                            if (select != index)
                            {
                                ctrlLinkData[index].linkDatas[(int)linkType] = ctrlLinkData[select];
                            }
                            else
                            {
                                ctrlLinkData[index].linkDatas[(int)linkType] = null;
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets which nodes are enabled for the mode, then rebuilds links for the enabled nodes
        /// only; disabled nodes keep whatever links they had.
        /// </summary>
        private void BuildControllerLinkDatas(bool bDragMode)
        {
            int i = 0;
            // Carry mode: drop slots are targets except original bind slots belonging to other
            // items, so the carried item's own original slot stays reachable for putting it back.
            // Buttons are not targets. A final node that is neither a slot nor a button keeps its
            // previous enabled value.
            if (bDragMode)
            {
                for (; i < ctrlLinkData.Length; i++)
                {
                    ctrlLinkData[i].seeked = false;

                    //except original bind dropslot
                    if (ctrlLinkData[i].controller.controllerType == ControllerType.DropSlot)
                    {
                        DropSlotController slotCtrl = ctrlLinkData[i].controller as DropSlotController;

                        if (slotCtrl.isOriginalBindSlot && dragItemCtrl.orgBindSlot != slotCtrl)
                        {
                            ctrlLinkData[i].enabled = false;
                        }
                        else
                        {
                            ctrlLinkData[i].enabled = true;
                        }
                    }
                    else if (ctrlLinkData[i].controller.controllerType == ControllerType.Button)
                    {
                        ctrlLinkData[i].enabled = false;
                    }
                }
            }
            else
            {
                // Browse mode: only occupied slots and buttons are targets, because landing on a
                // slot highlights the item bound in it (see AfterSelectChanged).
                for (; i < ctrlLinkData.Length; i++)
                {
                    ctrlLinkData[i].seeked = false;

                    //except empty dropslot
                    if (ctrlLinkData[i].controller.controllerType == ControllerType.DropSlot)
                    {
                        if ((ctrlLinkData[i].controller as DropSlotController).bindItemController)
                        {
                            ctrlLinkData[i].enabled = true;
                        }
                        else
                        {
                            ctrlLinkData[i].enabled = false;
                        }
                    }
                    else if (ctrlLinkData[i].controller.controllerType == ControllerType.Button)
                    {
                        ctrlLinkData[i].enabled = true;
                    }
                }
            }

            i = 0;
            for (; i < ctrlLinkData.Length; i++)
            {
                if (!ctrlLinkData[i].enabled)
                {
                    continue;
                }

                BuildControllerLinkData(i);
            }
        }

        /// <summary>
        /// Listens for the interact and return buttons when an event manager exists. The slot index
        /// map must be filled before AfterStart, which looks nodes up through FindDropSlotIndex.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (TEventManager.GetInstance() != null)
            {
                TEventManager.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown,
                    OnInteractButtonDown);
                TEventManager.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown,
                    OnReturnButtonDown);
            }


            int dropZoneLayer = LayerMask.NameToLayer(dropZoneLayerName);

            if (dropZoneLayer != -1)
            {
                // Single-layer mask; e.g. layer 8 gives 1 << 8 = 256.
                raycastDropZoneMask = 1 << dropZoneLayer;
            }
            else
            {
                raycastDropZoneMask = -1;
            }

            // Plane with normal transform.forward through a point dragPlaneOffsetZ in front of
            // this object; it is fixed from here on, so moving the object later does not move the
            // plane.
            dragPlane.SetNormalAndPosition(transform.forward, transform.position + transform.forward * dragPlaneOffsetZ);

            int count = 0;
            for (; count < dropSlots.Length; count++)
            {
                // Dictionary.Add throws if the same slot appears twice in dropSlots. Slots start
                // with enableSelected off, and it is turned on for all slots only while a
                // mouse/touch drag is in progress.
                dropSlotIndexMap.Add(dropSlots[count].gameObject.GetInstanceID(), count);
                dropSlots[count].enableSelected = false;
            }

            InitControllerLinkData();
            StartCoroutine(AfterStart());
        }

        /// <summary>
        /// Unregisters the same two handlers Start registered, so the event manager keeps no
        /// callbacks into a destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TEventManager.GetInstance() != null)
            {
                TEventManager.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown,
                    OnInteractButtonDown);
                TEventManager.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown,
                    OnReturnButtonDown);
            }
        }

        /// <summary>
        /// Toggles the button state of every drop slot together with the base controllers.
        /// </summary>
        protected override void EnableControllers(bool enable)
        {
            base.EnableControllers(enable);

            int count = 0;

            for (; count < dropSlots.Length; count++)
            {
                dropSlots[count].enableButton = enable;
            }
        }

        /// <summary>
        /// Waits one frame before building the browse-mode links. It then places the cursor on the
        /// slot bound to the currently selected controller, which must be a DragDropItemController
        /// with a bound drop zone.
        /// </summary>
        IEnumerator AfterStart()
        {
            yield return null;
            BuildControllerLinkDatas(false);

            DropSlotController dropSlot = (controllerList[curSelController] as DragDropItemController).GetBindDropZone();
            selCtrlLinkIndex = FindControllerLinkIndex(dropSlot.gameObject);
        }

        /// <summary>
        /// Looks a slot up by instance ID and returns its dropSlots index, or -1 when the object is
        /// not a drop slot.
        /// </summary>
        private int FindDropSlotIndex(GameObject gameObj)
        {
            int ret;

            if (dropSlotIndexMap.TryGetValue(gameObj.GetInstanceID(), out ret))
                return ret;
            else
                return -1;
        }

        /// <summary>
        /// Intersects the line through the ray with the plane. GetDistanceToPoint gives the signed
        /// distance d of the origin, and denom is the direction's component along the normal, so
        /// the hit is origin - direction * (d / denom). E.g. for plane z = 1 with normal +z, origin
        /// 0 and direction +z: d = -1, denom = 1, point = (0,0,1). A parallel ray (denom 0) returns
        /// false and leaves point unchanged; the result may lie behind the origin.
        /// </summary>
        private bool RaycastPlane(Ray ray, Plane plane, ref Vector3 point)
        {
            float dist = plane.GetDistanceToPoint(ray.origin);
            float denom = Vector3.Dot(ray.direction, plane.normal);

            if (denom == 0)
            {
                return false;
            }

            point = ray.origin - ray.direction * (dist / denom);

            return true;
        }

        /// <summary>
        /// Returns the controllerList index of the item bound to the given slot, or -1 when no item
        /// reports it.
        /// </summary>
        private int FindBindingItemIndex(DropSlotController dropZone)
        {
            int count = 0;

            for (; count < controllerList.Length; count++)
            {
                if (controllerList[count].controllerType != ControllerType.DragDropItem)
                {
                    continue;
                }

                if ((controllerList[count] as DragDropItemController).GetBindDropZone() == dropZone)
                {
                    return count;
                }
            }

            return -1;
        }

        /// <summary>
        /// Moves the item in a straight line by teleportSpeed times the frame time each frame, and
        /// snaps it to destPos once the remaining distance is no longer than one step. E.g. a
        /// distance of 0.25 at 0.1 per frame takes two steps, then snaps on the third frame.
        /// Afterwards it takes the item out of drag mode and may reactivate the back button.
        /// </summary>
        IEnumerator TeleportDragItem(DragDropItemController dragItem, Vector3 destPos, bool returnButton = false)
        {
            teleportProcess = true;
            Vector3 orgPos = dragItem.transform.position;
            Vector3 moveDir = destPos - orgPos;
            float moveDist = moveDir.magnitude;
            moveDir.Normalize();

            while (true)
            {
                float deltaDist = teleportSpeed * Time.deltaTime;

                if (deltaDist < moveDist)
                {
                    dragItem.transform.position += moveDir * deltaDist;
                    moveDist -= deltaDist;
                }
                else
                {
                    dragItem.transform.position = destPos;
                    break;
                }

                yield return null;
            }

            dragItem.OnExitDragMode();

            // Precedence groups this as !delayBack || (joystick && item back on its original slot
            // && returnButton): without delayBack the back button always returns, and with it only
            // after a joystick cancel that restored the original slot.
            if (!delayBack || TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick)
                && dragItem.GetBindDropZone() == dragItem.orgBindSlot && returnButton)
            {
                TUIManager.instance.uibackManager.activeBackButton = true;
            }

            teleportProcess = false;
        }

        /// <summary>
        /// Hover and pick-up with mouse or touch, raycasting against the base class's layer mask.
        /// With no touches, or a first touch that is not just beginning, it only moves the
        /// highlight. When the first touch is just beginning, it picks up an item (snapped to the
        /// drag plane, plus dragOffset) or clicks a button.
        /// </summary>
        private void MouseChangeSelectProcess()
        {
            Touch[] touches = TCrossPlatformInput.instance.GetTouches();
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            select = -1;

            if (Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastLayerMask))
            {
                select = FindControllerIndex(hit.collider.gameObject);

                if (touches == null || touches[0].phase != TouchPhase.Began)
                {
                    OnHighlightControllerChanged(select);
                }
                else if (select != -1)
                {
                    if (controllerList[select].controllerType == ControllerType.DragDropItem)
                    {
                        dragItemCtrl = controllerList[select] as DragDropItemController;
                        dragItemCtrl.OnEnterDragMode();
                        dragMode = true;
                        // The back button stays inactive until the item has been put down (see
                        // TeleportDragItem and MouseUpInAdvance).
                        TUIManager.instance.uibackManager.activeBackButton = false;

                        // Casting from the item straight away from the camera keeps the item on
                        // the same line of sight when it is moved onto the plane.
                        Vector3 dragItemDir = (dragItemCtrl.transform.position - Camera.main.transform.position).normalized;
                        ray.origin = dragItemCtrl.transform.position;
                        ray.direction  = dragItemDir;
                        Vector3 pos = Vector3.zero;

                        if (RaycastPlane(ray, dragPlane, ref pos))
                        {
                            dragItemCtrl.transform.position = pos;
                        }

                        dragItemCtrl.transform.position += dragOffset;

                        for (int i = 0; i < dropSlots.Length; i++)
                        {
                            dropSlots[i].enableSelected = true;
                        }

                        if (playMaker)
                        {
                            playMaker.SetState(pickUpStateName);
                        }
                    }
                    else if (controllerList[select].controllerType == ControllerType.Button)
                    {
                        (controllerList[select] as ButtonController).OnClicked();
                    }
                }
            }
        }

        /// <summary>
        /// Carry and drop with mouse or touch. Each frame the pointer ray looks for a slot on the
        /// drop-zone layer. While the touch moves or rests, the item follows the drag plane and is
        /// told when it enters a new slot or is over none. When the touch ends, the item binds to a
        /// valid slot under the pointer, or otherwise returns to its original slot.
        /// </summary>
        private void MouseDragItemProcess()
        {
            Touch[] touches = TCrossPlatformInput.instance.GetTouches();

            if (touches != null)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                findDropSlot = false;
                select = -1;

                if (Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastDropZoneMask))
                {
                    select = FindDropSlotIndex(hit.collider.gameObject);
                }

                if (touches[0].phase == TouchPhase.Moved || touches[0].phase == TouchPhase.Stationary)
                {
                    if (RaycastPlane(ray, dragPlane, ref colPoint))
                    {
                        dragItemCtrl.transform.position = colPoint;
                    }

                    if (select != -1)
                    {
                        // Reporting only a change of slot makes OnEnterDropZone fire once per slot
                        // rather than every frame.
                        if (dropSlots[select] != dragItemCtrl.GetCurDropZone())
                        {
                            dragItemCtrl.OnEnterDropZone(dropSlots[select]);
                        }
                    }
                    else
                    {
                        dragItemCtrl.OnExitDropZone();
                    }
                }
                else if (touches[0].phase == TouchPhase.Ended)
                {
                    if (select != -1 && dragItemCtrl.CheckValidDropZone(dropSlots[select].gameObject))
                    {
                        int index = FindBindingItemIndex(dropSlots[select]);

                        if (index != -1)
                        {
                            DragDropItemController tDragItem = controllerList[index] as DragDropItemController;

                            // The slot's previous item, if it is a different one, is sent back to
                            // its original slot; both glides then run at the same time.
                            if (tDragItem != dragItemCtrl)
                            {
                                tDragItem.BindDropZone(tDragItem.orgBindSlot);
                                StartCoroutine(TeleportDragItem(tDragItem, tDragItem.orgBindSlot.transform.position));
                            }
                        }

                        dragItemCtrl.BindDropZone(dropSlots[select]);
                        StartCoroutine(TeleportDragItem(dragItemCtrl, dropSlots[select].transform.position));
                    }
                    else
                    {
                        dragItemCtrl.BindDropZone(dragItemCtrl.orgBindSlot);
                        dragItemCtrl.OnExitDropZone();
                        StartCoroutine(TeleportDragItem(dragItemCtrl, dragItemCtrl.orgBindSlot.transform.position));
                    }

                    for (int i = 0; i < dropSlots.Length; i++)
                    {
                        dropSlots[i].enableSelected = false;
                    }

                    if (playMaker)
                    {
                        playMaker.SetState(putDownStateName);
                    }

                    // Mouse drops do not rebuild the link graph; only the interact and return
                    // handlers do.
                    dragMode = false;
                }
            }
        }

        /// <summary>
        /// Does nothing while controllers are disabled or a glide is running. The joystick and
        /// keyboard checks are independent, so both can run in one frame; the keyboard input type
        /// drives the mouse/touch handlers.
        /// </summary>
        protected override void Update()
        {
            if (!enableControllers || teleportProcess)
                return;

            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                JoystickChangeSelectProcess();
            }

            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                if (!dragMode)
                {
                    MouseChangeSelectProcess();
                }
                else
                {
                    MouseDragItemProcess();
                }
            }
        }

        /// <summary>
        /// Returns the dropSlots index of the slot the item is bound to, falling back to its
        /// original slot when it is unbound.
        /// </summary>
        private int GetBindDropSlotIndex(DragDropItemController dragItemCtrl)
        {
            DropSlotController bindDropSlot = dragItemCtrl.GetBindDropZone();

            if (bindDropSlot == null)
            {
                bindDropSlot = dragItemCtrl.orgBindSlot;
            }

            return FindDropSlotIndex(bindDropSlot.gameObject);
        }

        /// <summary>
        /// Reacts to the cursor landing on node select. While carrying, it moves the item onto the
        /// drag plane in line with that node as seen from the camera, plus dragOffset. Otherwise it
        /// highlights the node's button or the item bound in the node's slot; any other controller
        /// type gives a highlight index of -1.
        /// </summary>
        private void AfterSelectChanged(int select)
        {
            if (dragMode)
            {
                Vector3 dragItemDir = (ctrlLinkData[select].controller.transform.position - Camera.main.transform.position).normalized;
                ray.direction = dragItemDir;
                ray.origin = ctrlLinkData[select].controller.transform.position;
                Vector3 pos = Vector3.zero;

                if (RaycastPlane(ray, dragPlane, ref pos))
                {
                    dragItemCtrl.transform.position = pos + dragOffset;
                }
            }
            else
            {
                int controllerIndex = -1;
                GameObject gameObj = null;
                BaseController ctrl = ctrlLinkData[select].controller;

                if (ctrl.controllerType == ControllerType.Button)
                {
                    gameObj = ctrlLinkData[select].controller.gameObject;
                }
                else if (ctrl.controllerType == ControllerType.DropSlot)
                {
                    gameObj = (ctrl as DropSlotController).bindItemController.gameObject;
                }

                if (gameObj)
                {
                    controllerIndex = FindControllerIndex(gameObj);
                }

                OnHighlightControllerChanged(controllerIndex);
            }
        }

        /// <summary>
        /// Follows the current node's link in one direction, and when the link leads to a different
        /// node, updates the item or highlight before storing the new index. Ignored when
        /// freeSelect is set and nothing is carried.
        /// </summary>
        private void OnChangeByDirType(LinkDirType type)
        {
            if (!freeSelect || (freeSelect && dragMode))
            {
                ControllerLinkData tempData = ctrlLinkData[selCtrlLinkIndex].linkDatas[(int)type];

                if (tempData != null)
                {
                    int newSelect = FindControllerLinkIndex(tempData.controller.gameObject);
                    if (newSelect != selCtrlLinkIndex)
                    {
                        AfterSelectChanged(newSelect);
                        selCtrlLinkIndex = newSelect;
                    }
                }
            }
        }

        /// <summary>
        /// Jumps the cursor to a ctrlLinkData index without following links; ignored while
        /// carrying, while controllers are disabled or while a glide is running.
        /// </summary>
        public void TrySwitchTo(int newSelect)
        {
            if (dragMode)
                return;

            if (!enableControllers || teleportProcess)
                return;

            AfterSelectChanged(newSelect);
            selCtrlLinkIndex = newSelect;
        }

        /// <summary>
        /// Ends a drag at once for the dropSlots index mouseUpIndex. A valid slot gets the item
        /// placed directly on it with no glide, any other occupant glides back to its original
        /// slot, and the item leaves drag mode. With -1 or an invalid slot the item is not rebound
        /// or moved here; only the drag flag, slot selection and state machine are reset.
        /// </summary>
        public void MouseUpInAdvance(int mouseUpIndex)
        {
            select = mouseUpIndex;

            if (mouseUpIndex != -1 && dragItemCtrl.CheckValidDropZone(dropSlots[mouseUpIndex].gameObject))
            {
                int index = FindBindingItemIndex(dropSlots[mouseUpIndex]);

                if (index != -1)
                {
                    DragDropItemController tDragItem = controllerList[index] as DragDropItemController;

                    if (tDragItem != dragItemCtrl)
                    {
                        tDragItem.BindDropZone(tDragItem.orgBindSlot);
                        StartCoroutine(TeleportDragItem(tDragItem, tDragItem.orgBindSlot.transform.position));
                    }
                }

                dragItemCtrl.BindDropZone(dropSlots[mouseUpIndex]);
                dragItemCtrl.transform.position = dropSlots[mouseUpIndex].transform.position;
                dragItemCtrl.OnExitDragMode();

                if (!delayBack)
                {
                    TUIManager.instance.uibackManager.activeBackButton = true;
                }
            }

            for (int i = 0; i < dropSlots.Length; i++)
            {
                dropSlots[i].enableSelected = false;
            }

            if (playMaker)
            {
                playMaker.SetState(putDownStateName);
            }

            dragMode = false;
        }

        protected override void OnChangeLeft()
        {
            OnChangeByDirType(LinkDirType.Left);
        }

        protected override void OnChangeRight()
        {
            OnChangeByDirType(LinkDirType.Right);
        }

        protected override void OnChangeUp()
        {
            OnChangeByDirType(LinkDirType.Up);
        }

        protected override void OnChangeDown()
        {
            OnChangeByDirType(LinkDirType.Down);
        }

        /// <summary>
        /// Interact button: outside drag mode it picks up the selected item or clicks the selected
        /// button. In drag mode it drops the item on the node under the cursor and then rebuilds
        /// the browse-mode links.
        /// </summary>
        private void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (!enableControllers)
                return;

            if (curSelController >= 0 && curSelController < controllerList.Length)
            {
                if (!dragMode)
                {
                    if (controllerList[curSelController].controllerType == ControllerType.DragDropItem)
                    {
                        dragItemCtrl = controllerList[curSelController] as DragDropItemController;

                        dragItemCtrl.OnEnterDragMode();

                        DropSlotController dropSlot = dragItemCtrl.GetBindDropZone();

                        if (dropSlot)
                        {
                            selCtrlLinkIndex = FindControllerLinkIndex(dropSlot.gameObject);
                        }

                        // The cursor starts on the item's own slot, and the links are then rebuilt
                        // so that only drop targets are reachable while carrying.
                        BuildControllerLinkDatas(true);
                        dragMode = true;
                        TUIManager.instance.uibackManager.activeBackButton = false;

                        Vector3 dragItemDir = (dragItemCtrl.transform.position - Camera.main.transform.position).normalized;
                        ray.origin = dragItemCtrl.transform.position;
                        ray.direction = dragItemDir;
                        Vector3 pos = Vector3.zero;

                        if (RaycastPlane(ray, dragPlane, ref pos))
                        {
                            dragItemCtrl.transform.position = pos;
                        }

                        dragItemCtrl.transform.position += dragOffset;

                        if (playMaker)
                        {
                            playMaker.SetState(pickUpStateName);
                        }
                    }
                    else if (controllerList[curSelController].controllerType == ControllerType.Button)
                    {
                        (controllerList[curSelController] as ButtonController).OnClicked();
                    }
                }
                else
                {
                    DropSlotController dropSlot = ctrlLinkData[selCtrlLinkIndex].controller as DropSlotController;

                    // Accepted targets are the carried item's own original slot (the only original
                    // slot enabled while carrying) or any slot the item reports as valid.
                    if (dropSlot.isOriginalBindSlot || dragItemCtrl.CheckValidDropZone(dropSlot.gameObject))
                    {
                        DragDropItemController tDragItem = dropSlot.bindItemController;

                        if (tDragItem != null && tDragItem != dragItemCtrl)
                        {
                            tDragItem.BindDropZone(tDragItem.orgBindSlot);
                            StartCoroutine(TeleportDragItem(tDragItem, tDragItem.orgBindSlot.transform.position));
                        }

                        dragItemCtrl.BindDropZone(dropSlot);
                        StartCoroutine(TeleportDragItem(dragItemCtrl, dropSlot.transform.position));
                    }
                    else
                    {
                        // Refused target: the item goes back to the slot it is bound to, or to its
                        // original slot, and the cursor follows it.
                        dropSlot = dragItemCtrl.GetBindDropZone();
                        if (dropSlot == null)
                            dropSlot = dragItemCtrl.orgBindSlot;
                        selCtrlLinkIndex = FindControllerLinkIndex(dropSlot.gameObject);
                        dragItemCtrl.BindDropZone(dropSlot);
                        StartCoroutine(TeleportDragItem(dragItemCtrl, dropSlot.transform.position));
                    }

                    if (playMaker)
                    {
                        playMaker.SetState(putDownStateName);
                    }

                    // Browse-mode links are rebuilt right after the bindings change, while the
                    // glide is still running.
                    BuildControllerLinkDatas(false);
                    dragMode = false;
                }
            }

        }

        /// <summary>
        /// Return button cancels a carry. The item glides back to the slot it is bound to (its
        /// original slot if unbound, and always with delayBack), and the cursor follows. The
        /// returnButton flag lets TeleportDragItem reactivate the back button under delayBack.
        /// </summary>
        private void OnReturnButtonDown(TGameObjEvent eventData)
        {
            if (!enableControllers)
                return;

            if (dragMode)
            {
                DropSlotController dropSlot = dragItemCtrl.GetBindDropZone();

                if (dropSlot == null)
                {
                    dropSlot = dragItemCtrl.orgBindSlot;
                }

                if (delayBack)
                {
                    dropSlot = dragItemCtrl.orgBindSlot;
                    dragItemCtrl.BindDropZone(dragItemCtrl.orgBindSlot);
                }

                selCtrlLinkIndex = FindControllerLinkIndex(dropSlot.gameObject);

                StartCoroutine(TeleportDragItem(dragItemCtrl, dropSlot.transform.position, true));

                if (playMaker)
                {
                    playMaker.SetState(putDownStateName);
                }

                BuildControllerLinkDatas(false);
                dragMode = false;
            }
        }
    }
}
