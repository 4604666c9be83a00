/*
 * Runs a three-stage rotation puzzle on four hexagon pieces and a check button, driven by touch
 * raycasts or by joystick selection. Start records each piece's rest rotation and instance ID and
 * registers the event handlers, and EnterStage sets up stage 0 on first entry. A press on a piece
 * turns it one step forward, tracked as an integer step in curJigsawState, and bRotating blocks
 * further presses until the animation ends. The check button compares the steps with the stage's
 * resultData and reports stage pass, puzzle pass or failure through the playMaker state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PassageWayPuzzleJigsaw : StageCommon
	{
		private void Start()
		{
			// With the default 12 steps each step is 30 degrees.
			this.stepAngle = 360f / (float)this.jigsawStepCount;
			for (int i = 0; i < 4; i++)
			{
				this.curJigsawState[i] = 0;
				if (this.jigsawHexagon[i])
				{
					// Instance IDs let ClickOperation map a raycast hit back to its piece index,
					// so the hit collider must be on the hexagon object itself; a piece listed
					// twice keeps its first index.
					int instanceID = this.jigsawHexagon[i].GetInstanceID();
					if (!this.mapJigsawIndex.ContainsKey(instanceID))
					{
						this.mapJigsawIndex.Add(instanceID, i);
					}
					// Every later rotation is applied on top of this rest rotation, so step angles
					// are relative to the scene pose.
					this.jigsawHexagonOrgRot[i] = this.jigsawHexagon[i].transform.rotation;
				}
				this.jigsawHintControllers[i] = this.jigsawHexagon[i].GetComponent<InteractHintController>();
				this.jigsawHintControllers[i].showHint = false;
			}
			this.checkHintController = this.checkButton.GetComponent<InteractHintController>();
			this.checkHintController.showHint = false;
			// All stage icons start hidden; ShowIconData reveals the current stage's icon.
			for (int j = 0; j < 3; j++)
			{
				this.stageJigsawData[j].iconData.SetActive(false);
			}
			this.ShowJigsawHexagon(true);
			this.gameStarted = false;
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, new GameObjEventHandler(this.TouchAction));
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, new GameObjEventHandler(this.OnInteractButtonDown));
		}

		private void OnDestroy()
		{
			if (TMonoSingleton<TEventManager>.GetInstance())
			{
				// New delegates over the same methods compare equal, so these calls remove the
				// listeners added in Start.
				TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_TouchEvent, new GameObjEventHandler(this.TouchAction));
				TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, new GameObjEventHandler(this.OnInteractButtonDown));
			}
		}

		private void Update()
		{
			// Only joystick navigation is handled here; touch input arrives through TouchAction.
			if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
			{
				return;
			}
			if (!base.CheckStageState())
			{
				return;
			}
			float horizontal;
			float vertical;
			TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out horizontal, out vertical, true);
			// Selection cycles through 0 to 4, where 0-3 are pieces and 4 is the check button;
			// pushing right at 4 wraps to 0 and left at 0 wraps to 4.
			if (Mathf.Abs(horizontal) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
			{
				if (this.enableInput)
				{
					this.ShowInteractHint(this.curSelectButton, false);
					if (horizontal > 0f)
					{
						this.curSelectButton++;
						if (this.curSelectButton >= 5)
						{
							this.curSelectButton = 0;
						}
					}
					else
					{
						this.curSelectButton--;
						if (this.curSelectButton < 0)
						{
							this.curSelectButton = 4;
						}
					}
					this.ShowInteractHint(this.curSelectButton, true);
					// One move per push: input stays locked until the stick drops under the
					// threshold, or until shiftDelayTime passes while it is held, which gives a
					// repeat every 0.5 s by default.
					this.enableInput = false;
				}
			}
			else
			{
				this.enableInput = true;
				this.frameTimer = 0f;
			}
			if (!this.enableInput)
			{
				this.frameTimer += Time.deltaTime;
				if (this.frameTimer >= this.shiftDelayTime)
				{
					this.enableInput = true;
					this.frameTimer = 0f;
				}
			}
		}

		private void ShowIconData(int stageIndex)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i != stageIndex)
				{
					this.stageJigsawData[i].iconData.SetActive(false);
				}
				else
				{
					this.stageJigsawData[i].iconData.SetActive(true);
				}
			}
		}

		private void InitStage(int index)
		{
			PassageWayPuzzleJigsaw.JigsawStageData jigsawStageData = this.stageJigsawData[index];
			for (int i = 0; i < 4; i++)
			{
				// Example: a piece on step 3 with initData 5 spins from 90 to 150 + 360 = 510
				// degrees, about 1.2 s at 360 degrees per second.
				this.initRotAngles[i] = (float)this.curJigsawState[i] * this.stepAngle;
				this.destRotAngles[i] = (float)jigsawStageData.initData[i] * this.stepAngle + 360f * (float)this.rotateCount;
				this.curJigsawState[i] = jigsawStageData.initData[i];
			}
			this.ShowIconData(index);
			base.StartCoroutine(this.JigsawInitRotateProcess(this.initRotAngles, this.destRotAngles));
		}

		private IEnumerator JigsawInitRotateProcess(float[] srcRotAngles, float[] destRotAngles)
		{
			this.bRotating = true;
			float[] curRotAngle = new float[]
			{
				0f,
				0f,
				0f,
				0f
			};
			for (int i = 0; i < 4; i++)
			{
				curRotAngle[i] = srcRotAngles[i];
			}
			// All four pieces turn together; each is clamped at its own target, and the loop ends
			// only when all four have arrived.
			for (;;)
			{
				bool processEnd = true;
				for (int i = 0; i < 4; i++)
				{
					curRotAngle[i] += this.initRotSpeedPerSec * Time.deltaTime;
					if (curRotAngle[i] >= destRotAngles[i])
					{
						curRotAngle[i] = destRotAngles[i];
					}
					else
					{
						processEnd = false;
					}
					this.jigsawHexagon[i].transform.rotation = this.jigsawHexagonOrgRot[i] * Quaternion.AngleAxis(curRotAngle[i], Vector3.up);
				}
				if (processEnd)
				{
					break;
				}
				yield return null;
			}
			this.bRotating = false;
			yield break;
		}

		/// <summary>
		/// Animates one piece from orgRotStep to the next step; at 30 degrees per step and 90
		/// degrees per second this takes a third of a second. The final angle is set after the loop
		/// so the last frame's overshoot is removed, and a turn from step 11 ends at 360 degrees,
		/// which looks the same as the wrapped state 0.
		/// </summary>
		private IEnumerator JigsawRotateProcess(int objIndex, int orgRotStep)
		{
			GameObject rotObj = this.jigsawHexagon[objIndex];
			if (rotObj)
			{
				this.bRotating = true;
				float curAngle = (float)orgRotStep * this.stepAngle;
				float destAngle = curAngle + this.stepAngle;
				Quaternion orgRot = this.jigsawHexagonOrgRot[objIndex];
				for (;;)
				{
					curAngle += this.rotSpeedPerSec * Time.deltaTime;
					if (curAngle >= destAngle)
					{
						break;
					}
					rotObj.transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, Vector3.up);
					yield return null;
				}
				curAngle = destAngle;
				rotObj.transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, Vector3.up);
				this.bRotating = false;
			}
			yield break;
		}

		private void ShowJigsawHexagon(bool show)
		{
			for (int i = 0; i < 4; i++)
			{
				if (this.jigsawHexagon[i])
				{
					MeshRenderer component = this.jigsawHexagon[i].GetComponent<MeshRenderer>();
					if (component)
					{
						component.enabled = show;
					}
				}
			}
		}

		private void ShowInteractHint(int selIndex, bool showHint)
		{
			// Indices 0-3 address a piece; any other value, 4 in the selection cycle, addresses
			// the check button.
			if (selIndex >= 0 && selIndex < 4)
			{
				this.jigsawHintControllers[selIndex].showHint = showHint;
			}
			else
			{
				this.checkHintController.showHint = showHint;
			}
		}

		public override void EnterStage()
		{
			base.EnterStage();
			// Only the first entry sets up stage 0; re-entering keeps the puzzle's progress and
			// current selection.
			if (!this.gameStarted)
			{
				this.stageIndex = 0;
				this.InitStage(this.stageIndex);
				this.curSelectButton = 0;
				this.gameStarted = true;
			}
			this.ShowInteractHint(this.curSelectButton, true);
		}

		public override void ExitStage()
		{
			this.ShowInteractHint(this.curSelectButton, false);
			base.ExitStage();
		}

		/// <summary>
		/// From CheckJigsawComplete this is reached only when stageIndex is below 2, which keeps it
		/// within the three stageJigsawData entries.
		/// </summary>
		public void NextStage()
		{
			this.stageIndex++;
			this.InitStage(this.stageIndex);
		}

		/// <summary>
		/// Lets outside logic wait until the stage-start spin or a step rotation has finished.
		/// </summary>
		public bool CheckRotateComplete()
		{
			return !this.bRotating;
		}

		public void RotateJigsawHexagon(int index)
		{
			// Presses during any animation are dropped, including during the stage-start spin.
			if (this.bRotating)
			{
				return;
			}
			if (index >= 0 && index < 4)
			{
				// The state advances at once, before the animation; for example step 11 wraps to 0
				// while the coroutine animates from 330 to 360 degrees.
				int orgRotStep = this.curJigsawState[index];
				this.curJigsawState[index]++;
				if (this.curJigsawState[index] >= this.jigsawStepCount)
				{
					this.curJigsawState[index] = 0;
				}
				if (this.jigsawHexagon[index])
				{
					base.StartCoroutine(this.JigsawRotateProcess(index, orgRotStep));
				}
			}
		}

		public void CheckJigsawComplete()
		{
			// The stored steps are already updated when a rotation starts, so the result holds
			// even if a piece is still turning.
			bool completed = true;
			for (int i = 0; i < 4; i++)
			{
				if (this.curJigsawState[i] != this.stageJigsawData[this.stageIndex].resultData[i])
				{
					completed = false;
					break;
				}
			}
			if (completed)
			{
				// Stages 0 and 1 lead on to the next layout; passing stage 2 finishes the whole
				// puzzle.
				if (this.stageIndex < 2)
				{
					this.playMaker.SetState(this.stagePassName);
					this.NextStage();
				}
				else
				{
					this.playMaker.SetState(this.passStateName);
				}
			}
			else
			{
				this.playMaker.SetState(this.stageFailName);
			}
		}

		private void ClickOperation(GameObject obj)
		{
			if (obj == this.checkButton)
			{
				this.CheckJigsawComplete();
			}
			else
			{
				int jigsawIndex;
				// Hits on objects that are neither the button nor a registered piece are ignored.
				if (this.mapJigsawIndex.TryGetValue(obj.GetInstanceID(), out jigsawIndex))
				{
					this.RotateJigsawHexagon(jigsawIndex);
				}
			}
		}

		private void TouchAction(TGameObjEvent eventData)
		{
			if (!base.CheckStageState())
			{
				return;
			}
			TouchEvent touchEvent = eventData as TouchEvent;
			// Only the first touch's Began phase counts, so a held finger gives a single click.
			if (touchEvent != null && touchEvent.touches.Length > 0 && touchEvent.touches[0].phase == TouchPhase.Began)
			{
				Ray ray = Camera.main.ScreenPointToRay(touchEvent.touches[0].position);
				RaycastHit raycastHit;
				if (Physics.Raycast(ray, out raycastHit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, TPrefabSingleton<TInputManager>.instance.raycastLayerMask))
				{
					this.ClickOperation(raycastHit.collider.gameObject);
				}
			}
		}

		private void OnInteractButtonDown(TGameObjEvent eventData)
		{
			if (!base.CheckStageState())
			{
				return;
			}
			if (this.curSelectButton >= 0 && this.curSelectButton < 4)
			{
				this.RotateJigsawHexagon(this.curSelectButton);
			}
			else
			{
				this.CheckJigsawComplete();
			}
		}

		private const int jigsawCount = 4;

		private const int stageCount = 3;

		/// <summary>
		/// One entry per stage, indexed by stageIndex.
		/// </summary>
		public PassageWayPuzzleJigsaw.JigsawStageData[] stageJigsawData = new PassageWayPuzzleJigsaw.JigsawStageData[3];

		public GameObject[] jigsawHexagon = new GameObject[4];

		public float initRotSpeedPerSec = 360f;

		public float rotSpeedPerSec = 90f;

		/// <summary>
		/// Steps in a full turn; piece states run from 0 to this value minus one.
		/// </summary>
		public int jigsawStepCount = 12;

		public GameObject checkButton;

		public string stagePassName = "StagePass";

		public string stageFailName = "StageFail";

		public string passStateName = "PuzzlePass";

		public float shiftDelayTime = 0.5f;

		private bool gameStarted;

		private bool bRotating;

		/// <summary>
		/// Current step of each piece, compared against the stage's resultData.
		/// </summary>
		private int[] curJigsawState = new int[4];

		private float[] destRotAngles = new float[4];

		private float[] initRotAngles = new float[4];

		private Quaternion[] jigsawHexagonOrgRot = new Quaternion[4];

		private float stepAngle;

		/// <summary>
		/// Extra full turns added to the stage-start spin.
		/// </summary>
		private int rotateCount = 1;

		private int stageIndex;

		private bool enableInput = true;

		/// <summary>
		/// 0-3 select a piece and 4 selects the check button.
		/// </summary>
		private int curSelectButton;

		private float frameTimer;

		/// <summary>
		/// Maps hexagon instance IDs to piece indices 0-3.
		/// </summary>
		private Dictionary<int, int> mapJigsawIndex = new Dictionary<int, int>();

		private InteractHintController[] jigsawHintControllers = new InteractHintController[4];

		private InteractHintController checkHintController;

		[Serializable]
		public class JigsawStageData
		{
			public GameObject iconData;

			/// <summary>
			/// Step each piece is turned to when the stage begins.
			/// </summary>
			public int[] initData = new int[4];

			/// <summary>
			/// Step each piece must be on for the stage to pass.
			/// </summary>
			public int[] resultData = new int[4];
		}
	}
}
