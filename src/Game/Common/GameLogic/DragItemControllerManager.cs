/*
 * Lets the player pick up a draggable controller and move it across a plane in front of this
 * object, by joystick or by mouse/touch, optionally held inside a box area. Update sends each
 * frame to a selection routine or a drag routine depending on dragMode. dragMode is set when a
 * DragItem controller is picked up, either by a touch beginning over it or by the interact button
 * event, and cleared by the touch ending or a second interact press. Pickup fixes the drag plane,
 * and later frames intersect camera rays with it. Start must run first, since it records
 * controller positions and the drag offset.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic {
	public class DragItemControllerManager : BaseControllerManager {
		public BoxCollider dragArea;
		public Vector3 dragItemOffset = Vector3.zero;

		protected bool dragMode;
		protected DragItemController dragItemCtrl;
		private float dragItemSpeed;
		/// <summary>
		/// World positions of each controller captured in Start, indexed like controllerList.
		/// </summary>
		private Vector3[] controllerOrgPos;
		private Plane dragPlane = new Plane();
		private Vector3 colPoint = Vector3.zero;
		private Vector3 dragOffset;
		private Vector3 dragItemOrgPos = Vector3.zero;
		/// <summary>
		/// Virtual cursor in screen pixels for joystick dragging; seeded on interact pickup and
		/// pushed by axis input.
		/// </summary>
		private Vector3 screenPosition = Vector3.zero;
		private int select = -1;
		private Ray ray;
		private RaycastHit hit;
		private bool findCollider;

		protected override void Start() {
			// 监听拖到背包钩机里面的按钮事件
			if (TMonoSingleton<TEventManager>.GetInstance () != null) {
				TMonoSingleton<TEventManager>.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_InteractButtonDown,OnInteractButtonDown);
			}
			controllerOrgPos = new Vector3[controllerList.Length];
			for (int i = 0; i < controllerList.Length; ++i) {
				controllerOrgPos [i] = controllerList [i].transform.position;
			}

			// Pixels per second: at 60 fps, full axis deflection moves the cursor about 384/60 =
			// 6.4 pixels per frame.
			dragItemSpeed = 384.0f;
			// Converted once as a direction, so this object's position and scale don't affect it
			// and later rotations are not picked up.
			dragOffset = this.transform.TransformDirection(dragItemOffset);

			base.Start();
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			// 取消监听拖到背包钩机里面的按钮事件
			if (TMonoSingleton<TEventManager>.GetInstance () != null) {
				TMonoSingleton<TEventManager>.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_InteractButtonDown,OnInteractButtonDown);			
			}

		}

		// return new intersect point position
		private bool RaycastPlane(Ray ray, Plane plane, ref Vector3 point) {
			// dist is the signed distance of the ray origin from the plane; rate is the
			// direction's component along the normal.
			float dist = plane.GetDistanceToPoint(ray.origin);
			float rate = Vector3.Dot(ray.direction, plane.normal);

			// A ray parallel to the plane has no intersection.
			if (rate == 0.0f)
				return false;

			// Example: origin 10 in front (dist 10), heading straight in (rate -1), gives origin +
			// direction * 10, which lies on the plane.
			point = ray.origin - ray.direction * (dist / rate);

			return true;
		}

		// return intersected
		private bool CheckDragArea(ref Vector3 point) {

			// With no area set there is no limit, and the point is left unchanged.
			if (dragArea == null)
				return false;			

			bool intersect = false;

			// 局部坐标
			Vector3 origin = dragArea.transform.TransformPoint(dragArea.center);
			Vector3 localP = point - origin;
			Vector3 extents = dragArea.size * 0.5f;

			// Projects onto the box's rotated axes and clamps each to half the size, e.g. size.x 4
			// gives extents 2, so localX 3 becomes 2.
			float localX = Vector3.Dot (localP, dragArea.transform.right);
			if (localX > extents.x) {
				localX = extents.x;
				intersect = true;
			} else if (localX < -extents.x) {
				localX = -extents.x;
				intersect = true;
			}

			float localY = Vector3.Dot (localP, dragArea.transform.up);
			if (localY > extents.y) {
				localY = extents.y;
				intersect = true;
			} else if (localY < -extents.y) {
				localY = -extents.y;
				intersect = true;
			}

			float localZ = Vector3.Dot (localP, dragArea.transform.forward);
			if (localZ > extents.z) {
				localZ = extents.z;
				intersect = true;
			} else if (localZ < -extents.z) {
				localZ = -extents.z;
				intersect = true;
			}

			// The point is rebuilt only when an axis was clamped; a point inside the box keeps its
			// exact value.
			if (intersect) {
				localP = dragArea.transform.right * localX;
				localP = localP + dragArea.transform.up * localY;
				localP = localP + dragArea.transform.forward * localZ;
				point = origin + localP;
			}

			return intersect;
		}

		private void JoystickDragItemProcess() {
			float x, y;
			if (TPrefabSingleton<TInputManager>.GetInstance ().GetAxisValue (out x, out y, true)) {
				float speed = dragItemSpeed * Time.deltaTime;
				screenPosition.x += x * speed;
				screenPosition.y += y * speed;
				ray = Camera.main.ScreenPointToRay (screenPosition);
				// 摇杆控制，暂停鼠标选中项目的变化
				select = -1;
				if (RaycastPlane (ray, dragPlane, ref colPoint)) {
					if (CheckDragArea (ref colPoint)) { // 物体拖动超出拖动区域
						// Pulls the virtual cursor back onto the clamped point so it can't drift
						// past the border and need travelling back.
						screenPosition = Camera.main.WorldToScreenPoint (colPoint);
					}					
					dragItemCtrl.transform.position = colPoint;								
				}

			}

		}

		private void MouseChangeSelectProcess() {
			Touch[] touches = TMonoSingleton<TCrossPlatformInput>.instance.GetTouches ();

			ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			select = -1; // 取消物件选中
			if (Physics.Raycast (ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastLayerMask)) {
				// 注：鼠标拿取对象模式下，一个拖拽物件Item可以和它的滑槽SlotController同时存在
				select = FindControllerIndex (hit.collider.gameObject);
				// Without a touch that began this frame, hovering only updates the highlight.
				if (touches == null || touches [0].phase != TouchPhase.Began) {
					OnHighlightControllerChanged (select);
				} else {
					if (select != -1) {
						if (controllerList [select].controllerType == ControllerType.DragItem) {
							// 鼠标左键召唤出拖拽物件Item，启动拖拽模式
							dragItemCtrl = controllerList [select] as DragItemController;
							dragItemCtrl.OnEnterDragMode ();
							dragMode = true;
							dragItemOrgPos = controllerOrgPos [select];
							// The plane faces along this object's forward through the item's
							// position plus the offset, keeping depth constant while dragging.
							dragPlane.SetNormalAndPosition (transform.forward, dragItemCtrl.transform.position + dragOffset);

						} else if (controllerList [select].controllerType == ControllerType.Button) {
							(controllerList [select] as ButtonController).OnClicked ();
						}
					}

				}

			}

		}

		private void MouseDragItemProcess() {
			Touch[] touches = TMonoSingleton<TCrossPlatformInput>.instance.GetTouches ();
			if(touches != null) {
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				// 鼠标模式下拖动拖拽物件
				if (RaycastPlane (ray, dragPlane, ref colPoint)) {
					CheckDragArea (ref colPoint);
					dragItemCtrl.transform.position = colPoint;
				}

				// 鼠标左键释放，结束拖拽模式
				if (touches [0].phase == TouchPhase.Ended) {
					dragItemCtrl.OnExitDragMode ();
					dragMode = false;
				}
			}

		}

		protected override void Update() {
			if (!enableControllers)
				return;
			// 如果为摇杆操作
			if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick)) {
				if (!dragMode) {
					JoystickChangeSelectProcess();
				} else {
					JoystickDragItemProcess();
				}
			}

			//如果为鼠标/触控操作，暂时保留鼠标操作模式
			if(TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard)) {
				if (!dragMode) {
					MouseChangeSelectProcess();
				} else {
					MouseDragItemProcess();
				}
			}

		}

		// 监听摇杆的交互按钮
		private void OnInteractButtonDown(TGameObjEvent eventData) {
			if (!enableControllers)
				return;
			// Ignores the press unless curSelController indexes a real controller, which also
			// excludes -1.
			if (curSelController >= 0 && curSelController < controllerList.Length) {
				if (!dragMode){
					if (controllerList [curSelController].controllerType == ControllerType.DragItem) {
						// 交互按钮召唤出拖拽物件Item，启动拖拽模式
						dragItemCtrl = controllerList [curSelController] as DragItemController;
						dragItemCtrl.OnEnterDragMode ();
						dragMode = true;
						dragPlane.SetNormalAndPosition (transform.forward, dragItemCtrl.transform.position + dragOffset);
						// Seeds the joystick cursor at the item's projected screen position so
						// dragging starts under the item.
						screenPosition = Camera.main.WorldToScreenPoint (dragItemCtrl.transform.position + dragOffset);
					} else if (controllerList [curSelController].controllerType == ControllerType.Button) {
						(controllerList [curSelController] as ButtonController).OnClicked ();
					}
				} else { // End Dragging
					// A second press while dragging drops the item wherever it is.
					dragItemCtrl.OnExitDragMode ();
					dragMode = false;
				}
			}

		}

	}

}
