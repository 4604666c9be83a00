/*
 * Runs a grid puzzle in which pressing a stick moves one or more roles along gridList by fixed
 * step counts, then judges per-section success and failure conditions. InitData places each role
 * on its configured grid cell, records its cell index in m_RoleForIndex and maps each stick's
 * instance ID to the role/step pairs it drives. A press reaches Move by mouse through OnClicked,
 * by ray through TouchAction, or by the selected stick through MoveRole. Move either rejects an
 * out-of-range press with a shake animation, or updates the indices at once and builds a DOTween
 * sequence of one-cell jumps. While the jumps play, Update polls Intersect failures by world
 * distance; when they end, ResultHandle checks position failures and then success. SuccessCallback
 * or FailureCallback then advances section and sets the PlayMaker FSM state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using DG.Tweening;
using System;
using Spine.Unity;

namespace Assets.Scripts.Game.Attric.GameLogic
{
	/// <summary>
	/// m_IsInteraction is the input gate: true accepts a new press, false means a jump sequence or
	/// a timed animation coroutine is running, and Update checks intersections only while it is
	/// false.
	/// </summary>
	public class AtticPuzzle03 : TSecondInteractObjDispatcher
	{
	    /// <summary>
	    /// Inspector entry pairing a role with its starting cell; grid must be one of gridList's
	    /// objects, or InitData gives the role no index and Move and FixedPosition checks skip it.
	    /// </summary>
	    [Serializable]
	    public class AtticPuzzle03Data
	    {
	        public GameObject role;
	        public GameObject grid;
	    }

	    /// <summary>
	    /// One role driven by a stick pair: the right stick moves role by step cells and the left
	    /// stick by -step, e.g. step 2 gives +2 and -2.
	    /// </summary>
	    [Serializable]
	    public class AtticPuzzle03StickData
	    {
            public GameObject leftStick;
		    public GameObject rightStick;
		    public GameObject role;
		    public int step;
	    }

	    /// <summary>
	    /// Runtime form of a stick entry: the signed step that one particular stick applies to
	    /// role.
	    /// </summary>
	    public class StickRoleStepData
	    {
		    public StickRoleStepData(GameObject arole, int astep)
		    {
			    role = arole;
			    step = astep;
		    }
		    public GameObject role;
		    public int step;
	    }

        /// <summary>
        /// Stick instance ID to every role/step pair that stick moves together; built by InitData,
        /// read by ClickOperation and OnClicked.
        /// </summary>
        Dictionary<int, List<StickRoleStepData>> m_StickRoleStepData;
	    /// <summary>
	    /// Role instance ID to its current gridList index; Move writes the final index while
	    /// building the sequence, before the jumps play, so condition checks read logical cells,
	    /// not transforms.
	    /// </summary>
	    Dictionary<int, int> m_RoleForIndex;

        /// <summary>
        /// index is the gridList cell used by FixedPosition; roles lists the roles checked,
        /// SamePosition needs at least two and Intersect exactly two.
        /// </summary>
        [Serializable]
	    public class AtticPuzzle03Condition
	    {
		    public AtticPuzzle03ConditionType type;
		    public int index;
		    public List<GameObject> roles;
	    }

	    [Serializable]
        public class AtticPuzzle03SuccessAndFailureCondition
        {
            /// <summary>
            /// 成功条件
            /// </summary>
            [Tooltip("全部条件满足为成功")]
            public List<AtticPuzzle03Condition> successCondition;
            /// <summary>
            /// 失败条件
            /// </summary>
            [Tooltip("任一条件满足为失败")]
            public List<AtticPuzzle03Condition> failureCondition;
        }
        /// <summary>
        /// FixedPosition and SamePosition are judged on grid indices after a move ends; Intersect
        /// is judged every frame during the move on world distance.
        /// </summary>
        public enum AtticPuzzle03ConditionType
	    {
		    FixedPosition,
		    SamePosition,
            Intersect,
	    }

	    /// <summary>
	    /// Type of the last condition that ended a round in failure; success leaves it unchanged.
	    /// </summary>
	    public AtticPuzzle03ConditionType resultConditionType { get { return m_ResultConditionType; } }
        AtticPuzzle03ConditionType m_ResultConditionType;

	    /// <summary>
	    /// Returns the tracked grid index, or -1 when the role has no entry, e.g. its grid was not
	    /// in gridList.
	    /// </summary>
	    public int IndexOfRole(int roleGameObjectID)
	    {
	        int arrayIndex = -1;
	        if (m_RoleForIndex.TryGetValue(roleGameObjectID, out arrayIndex))
	        {
	            return arrayIndex;
	        }

	        return -1;
	    }

	    /* data member */
		public List<GameObject> gridList;
		public GameObject parent;
		public List<AtticPuzzle03Data> roleData;
		public List<AtticPuzzle03StickData> stickData;
		/// <summary>
		/// Phase the first touch must be in for TouchAction to raycast.
		/// </summary>
		public TouchPhase touchPhase;
        /// <summary>
        /// Indexed by section; each round uses sectionCondition[section], and once section passes
        /// the last entry ResultHandle stops judging.
        /// </summary>
        [Tooltip("成功和失败条件")]
		public List<AtticPuzzle03SuccessAndFailureCondition> sectionCondition;
	    bool m_IsInteraction;
        /// <summary>
        /// Current round, starting at 0; success and failure both add one, and ResetData returns it
        /// to 0. Section 1 also changes which pair Move skips and which sprite child is used.
        /// </summary>
        public int section;
		public PlayMakerFSM playmaker;
	    /// <summary>
	    /// Jump sequence of the latest move; Update pauses it on an intersect failure, which also
	    /// keeps its final callback from running.
	    /// </summary>
	    Sequence m_Sequence;
		public float shiftDelayTime = 0.5f;

	    /// <summary>
	    /// Intersect-type failures of the current section only, rebuilt by InitData and
	    /// SuccessCallback and polled by Update.
	    /// </summary>
	    List<AtticPuzzle03Condition> m_FailureCoditionForIntersect;
        /// <summary>
        /// Six stick buttons for keyboard/joystick selection, filled by InitData; curSelectStick
        /// indexes it, with -1 meaning none selected.
        /// </summary>
        GameObject[] stickControllers = new GameObject[6];
        int curSelectStick = 0;
        int preSelectStick = 0;
        float frameTimer = 0;

        /// <summary>
        /// Signed step of the first pair of the last stick pressed; its absolute value picks the
        /// Animator state name, e.g. -2 gives step2.
        /// </summary>
        int girlStep;
        /// <summary>
        /// Per-button effects; SwitchButton shows only the one at the selected index, and reaching
        /// section 2 hides them all.
        /// </summary>
        public GameObject[] fxArr;

		/* public function member */
		void Awake()
		{
            // Builds the index maps and stickControllers before Start reads them.
            InitData();
		}

		void Start()
		{
		    // Highlights slot 0, the initial curSelectStick; does nothing if that slot was never
		    // filled.
		    SetButtonSelectState(stickControllers[curSelectStick], true);
		}

		void OnDestroy()
		{
		}

        bool CheckButtonActive()
        {
            // True only when all six slots hold objects; otherwise MoveRole refuses to act.
            for (int i = 0; i < stickControllers.Length; ++i)
            {
                if (!stickControllers[i])
                {
                    return false;
                }
            }
            return true;
        }
        void SetButtonSelectState(GameObject button, bool select)
        {
            if (button)
            {
                AtticPuzzle02ButtonController b = button.GetComponent<AtticPuzzle02ButtonController>();
                if (b)
                {
                    b.showInteractHint = select;	//设为true无论选中与否均显示交互状态
                    b.HighLightObject(select);
                }
            }
        }

        /// <summary>
        /// An index of -1 or one past fxArr leaves the effects as they are but still changes the
        /// selection.
        /// </summary>
        public void SwitchButton(int index)
        {
            if (index != -1 && index < fxArr.Length)
            {
                for (int i = 0; i < fxArr.Length; ++i)
                {
                    fxArr[i].SetActive(i == index);
                }
            }
            SetCurrentSelectIndex(index, false);
        }

        public void MoveRole()
        {
            if (!CheckButtonActive())
            {
                return;
            }
            // A move in progress (m_IsInteraction false) or no selection blocks the press.
            if (!m_IsInteraction || -1 == curSelectStick)
            {
                return;
            }
            ClickOperation(stickControllers[curSelectStick]);
            // Still false after the press means a move started, so the highlight drops until
            // Move's final callback restores it; a bounds rejection leaves m_IsInteraction true
            // and keeps the highlight.
            if (!m_IsInteraction)
            {
                SetButtonSelectState(stickControllers[curSelectStick], false);
            }
        }

        /// <summary>
        /// Shared by MoveRole and TouchAction; unlike OnClicked it reports the press to the stick's
        /// own FSM. Objects not in the stick map only receive that FSM event.
        /// </summary>
        void ClickOperation(GameObject gameObj)
        {
            int instanceID = gameObj.GetInstanceID();

            List<StickRoleStepData> datalist;
			if (m_StickRoleStepData.TryGetValue(instanceID, out datalist))
			{
                // girlStep comes from the first pair in the list, whichever role it drives.
                girlStep = datalist[0].step;
                Move(datalist);
			}

            SendFSMEvent(gameObj, "BUTTON CLICKED");
        }

        /// <summary>
        /// Mouse path: the same lookup and move as ClickOperation, then the object is handed to the
        /// base dispatcher.
        /// </summary>
        public override void OnClicked(GameObject gameObject)
        {
            int instanceID = gameObject.GetInstanceID();

            List<StickRoleStepData> datalist;
            if (m_StickRoleStepData.TryGetValue(instanceID, out datalist))
            {
                girlStep = datalist[0].step;
                Move(datalist);
            }
            base.OnClicked(gameObject);
        }

        /// <summary>
        /// Objects without an AtticPuzzle02ButtonController are ignored.
        /// </summary>
        void SendFSMEvent(GameObject gameObj, string eventName)
        {
            AtticPuzzle02ButtonController stickController = gameObj.GetComponent<AtticPuzzle02ButtonController>();
            if (stickController != null)
            {
                stickController.SendFSMEvent(eventName);
            }
        }

        /// <summary>
        /// Linear search; returns -1 for null or for an object not among the six slots.
        /// </summary>
        int FindSelectIndex(GameObject gameObj)
        {
            if (gameObj)
            {
                for (int i = 0; i < stickControllers.Length; ++i)
                {
                    if (stickControllers[i] == gameObj)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// No-op when the index is unchanged. The old button gets BUTTON UNSELECTED and the new one
        /// BUTTON SELECTED; mouseOper true sends only these events and leaves highlights untouched.
        /// </summary>
        void SetCurrentSelectIndex(int selectIndex, bool mouseOper)
        {
            if (selectIndex != curSelectStick)
            {
                if (-1 != curSelectStick)
                {
                    SendFSMEvent(stickControllers[curSelectStick], "BUTTON UNSELECTED");
                    if (!mouseOper)
                    {
                        SetButtonSelectState(stickControllers[curSelectStick], false);
                    }
                }
                curSelectStick = selectIndex;
                if (-1 != curSelectStick)
                {
                    SendFSMEvent(stickControllers[curSelectStick], "BUTTON SELECTED");
                    if (!mouseOper)
                    {
                        SetButtonSelectState(stickControllers[curSelectStick], true);
                    }
                }
            }
        }

        void TouchAction(TGameObjEvent eventData)
        {
            if (!m_IsInteraction)
            {
                return;
            }

            // Raycast presses are taken only while the input manager reports the Keyboard
            // controller type.
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }
            TouchEvent touchEvent = eventData as TouchEvent;
            if (touchEvent.touches[0].phase == touchPhase)
            {
                Ray ray = Camera.main.ScreenPointToRay(touchEvent.touches[0].position);
                RaycastHit hitInfo;
                // Uses the input manager's distance and layer mask; the collider hit goes to
                // ClickOperation.
                if (Physics.Raycast(ray, out hitInfo, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, TPrefabSingleton<TInputManager>.instance.raycastLayerMask))
                {
                    ClickOperation(hitInfo.collider.gameObject);
                }
            }
        }

		void Update()
		{
            // m_IsInteraction is false while jumps play and during timed animation coroutines, so
            // Intersect failures are checked every frame then.
            if (!m_IsInteraction) {
                foreach (AtticPuzzle03Condition cond in m_FailureCoditionForIntersect) {
                	if (cond.type == AtticPuzzle03ConditionType.Intersect) {
                		if (CompareIntersect(cond)) {
                		    Debug.Log("intersect failure");
                            m_ResultConditionType = cond.type;
                		    // A pair that includes roleData[2] plays the attack, which calls
                		    // FailureCallback after its delay; other pairs fail at once.
                		    if (cond.roles.Contains(roleData[2].role)) {
                		        BatAttack();
                		    } else {
                		        FailureCallback();
                		    }
                            // Pausing stops the remaining jumps and the final callback, so
                            // ResultHandle does not run for this move; m_RoleForIndex already
                            // holds the final cells.
                            m_Sequence.Pause();
                            TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton = true;
                            // Reopens input at once; returning after the first hit handles at most
                            // one failure per frame.
                            m_IsInteraction = true;
                            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
                            {
                                SetButtonSelectState(stickControllers[curSelectStick], true);
                            }
                			return;
                		}
                	}
                }
            }
        }

		/// <summary>
		/// Two passes over the pairs: the first validates every target cell and finds the longest
		/// step, the second builds one sequence stage per cell moved.
		/// </summary>
		void Move(List<StickRoleStepData> data)
		{
			int maxStep = 0;
		    int i = 0;
			foreach (StickRoleStepData kv in data)
			{
                ++i;
			    // In section 1 the pair at list position 2 (i is counted before the test) is
			    // skipped in both passes, so that role neither moves nor blocks the press.
			    if (section == 1 && i == 2) {
			        continue;
			    }
				int arrayIndex = -1;
				if (m_RoleForIndex.TryGetValue(kv.role.GetInstanceID(), out arrayIndex))
				{
					// Any out-of-range target cancels the whole press, e.g. with 5 cells, a role
					// at index 3 with step +2 aims at 5 > 4; no role moves and all three play a
					// non-looping shake.
					if (arrayIndex + kv.step > (gridList.Count - 1) || arrayIndex + kv.step < 0)
					{   // 触碰到边界,执行身体摇摆动画
                        roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                        roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                        roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                        if (section == 0) {
                            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_v";
                        }
                        else {
                            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_v_pifeng";
                        }
                        roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_v";
                        roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "bianfu_v";
                        // WaitForCharacterShake restores looping idles after 0.25 s;
                        // m_IsInteraction stays true, so input remains open.
                        StartCoroutine(WaitForCharacterShake());
                        return;
					}

					// maxStep is the largest |step|, e.g. steps +1 and -3 give 3 stages.
					if (maxStep < Mathf.Abs(kv.step))
					{
						maxStep = Mathf.Abs(kv.step);
					}
				}
			}
		    // Input closes before the sequence starts and reopens only in the final callback, an
		    // Update failure or a coroutine.
		    m_IsInteraction = false;
		    List<Dictionary<int, int>> temp = new List<Dictionary<int, int>>();
            m_Sequence = DOTween.Sequence();
			// Stage j moves every role whose |step| is at least j by one cell, so with steps +1
			// and -3 both jump in stage 1 and only the second in stages 2 and 3.
			for (int j = 1; j < maxStep + 1; ++j)
			{
                bool first = true;
                Dictionary<int, int> arrayIndexs = new Dictionary<int, int>();
			    temp.Add(arrayIndexs);
			    i = 0;
                foreach (StickRoleStepData kv in data)
                {
                    ++i;
                    if (section == 1 && i == 2) {
                        continue;
                    }
                    int arrayIndex = -1;
                    if (m_RoleForIndex.TryGetValue(kv.role.GetInstanceID(), out arrayIndex))
                    {
                        if (j < Mathf.Abs(kv.step) + 1)
                        {
                            int nextArrayIndex = 0;
                            
                            // Child 0's x scale is forced positive so facing comes only from the
                            // root scale set below.
                            Vector3 pos = kv.role.transform.GetChild(0).transform.localScale;
                            kv.role.transform.GetChild(0).transform.localScale = new Vector3(Mathf.Abs(pos.x), pos.y, pos.z);
                            if (kv.role.transform.childCount > 2) {
                                kv.role.transform.GetChild(2).transform.localScale = new Vector3(Mathf.Abs(pos.x), pos.y, pos.z);
                            }
                            if (kv.step > 0)
                            {
                                nextArrayIndex = arrayIndex + 1;
                                // Root x scale of +0.5 or -0.5 mirrors the role toward its
                                // direction of travel.
                                kv.role.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                            }
                            else
                            {
                                nextArrayIndex = arrayIndex - 1;
                                kv.role.transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
                            }
                            // The index moves one cell per stage, so after the last stage it
                            // equals start + step; this happens while building, not when the jump
                            // plays.
                            m_RoleForIndex[kv.role.GetInstanceID()] = nextArrayIndex;

                            if (arrayIndexs.ContainsKey(kv.role.GetInstanceID()))
                            {
                                arrayIndexs[kv.role.GetInstanceID()] = nextArrayIndex;
                            }
                            else
                            {
                                arrayIndexs.Add(kv.role.GetInstanceID(), nextArrayIndex);
                            }
                            // The first jump of a stage is appended and the rest joined, so roles
                            // in one stage jump together and stages run one after another.
                            if (first)
                            {
                                m_Sequence.Append(kv.role.transform.DOJump(gridList[nextArrayIndex].transform.position, 0.1f, 1, 0.5f));
                                first = false;
                            }
                            else
                            {
                                m_Sequence.Join(kv.role.transform.DOJump(gridList[nextArrayIndex].transform.position, 0.1f, 1, 0.5f));
                            }

                            // Roles with more than two children hide a section-dependent child;
                            // ShowSpriteAgain re-enables the matching one.
                            if (kv.role.transform.childCount > 2) {
                                if (section == 0) {
                                    kv.role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                                } else {
                                    kv.role.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = false;
                                }
                            }
                            else {
                                kv.role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                            }
                        }
                    }

                }
			    m_Sequence.AppendCallback(delegate () {
                    if (section > sectionCondition.Count - 1)
                    {
                        return;
                    }
                });
			    // A 0.1 s gap between stages, each jump lasting 0.5 s.
			    m_Sequence.AppendInterval(0.1f);
			}
            // The back button stays disabled until ResultHandle or an intersect failure re-enables
            // it.
            TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton = false;
            // Runs after the last stage: restores the joystick highlight, judges the result, then
            // shows the hidden sprites.
            m_Sequence.AppendCallback(delegate () {
                m_IsInteraction = false;
                if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
                {
                    SetButtonSelectState(stickControllers[curSelectStick], true);
                }
                ResultHandle();
                ShowSpriteAgain();
            });

		}

        /// <summary>
        /// Mirrors the hiding in Move: roleData[0] uses child 0 in section 0 and child 2 later, the
        /// others child 0. It reads section after ResultHandle may have advanced it.
        /// </summary>
        void ShowSpriteAgain() {
            if (section == 0) {
                roleData[0].role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            }
            else {
                roleData[0].role.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
            }
            roleData[1].role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            roleData[2].role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        }

        /// <summary>
        /// Holds input closed for 0.72 s of the attack animation, then reopens it and applies the
        /// failure.
        /// </summary>
        IEnumerator WaitForBatAttack()
        {
            m_IsInteraction = false;
            yield return new WaitForSeconds(0.72f);
            m_IsInteraction = true;
            FailureCallback();
        }

        /// <summary>
        /// Ends the boundary shake: after 0.25 s all three roles loop their idle again, roleData[0]
        /// using the section-dependent idle.
        /// </summary>
        IEnumerator WaitForCharacterShake()
        {
            yield return new WaitForSeconds(0.25f);
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            if (section == 0) {
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_idle";
            }
            else {
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "girl_hug_cat_idle";
            }
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_idle";
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Bianfu_idle";
        }

        /// <summary>
        /// Closes input for 1 s while roleData[1]'s non-looping animation plays, then loops its
        /// idle and reopens input.
        /// </summary>
        IEnumerator CatFailThenIdle() {
            m_IsInteraction = false;
            yield return new WaitForSeconds(1f);
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_idle";
            m_IsInteraction = true;
        }

        /// <summary>
        /// Same pattern for roleData[0], with a 1.333 s wait.
        /// </summary>
        IEnumerator GirlFailThenIdle() {
            m_IsInteraction = false;
            yield return new WaitForSeconds(1.333f);
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_idle";
            m_IsInteraction = true;
        }

		/// <summary>
		/// Order matters: position failures are checked before success, so a move meeting both
		/// fails. Only FixedPosition and SamePosition are judged here; Intersect entries are left
		/// to Update and count as met in the success list.
		/// </summary>
		void ResultHandle()
		{
            TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton = true;
            // Past the last section nothing is judged, and m_IsInteraction stays false as the
            // final callback left it.
            if (section > sectionCondition.Count - 1)
			{
				return;
			}

            // Reopens input before judging; coroutines started below may close it again for their
            // duration.
            m_IsInteraction = true;

            //失败时片段
            if (section == 0 && sectionCondition[0].successCondition[0].index == IndexOfRole(roleData[1].role.GetInstanceID()) && sectionCondition[0].successCondition[0].index != IndexOfRole(roleData[0].role.GetInstanceID())) {
                // Section 0 only: when exactly one of roleData[0] and roleData[1] stands on the
                // first success condition's cell, that role plays a reaction, e.g. target 4 with
                // roleData[1] at 4 and roleData[0] at 2 plays roleData[1]'s jump. Conditions are
                // still judged afterwards.
                roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_jump_1";
                StartCoroutine(CatFailThenIdle());
            }
            // The mirror case: roleData[0] on the target cell without roleData[1].
            if (section == 0 && sectionCondition[0].successCondition[0].index != IndexOfRole(roleData[1].role.GetInstanceID()) && sectionCondition[0].successCondition[0].index == IndexOfRole(roleData[0].role.GetInstanceID())) {
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_gou";
                StartCoroutine(GirlFailThenIdle());
            }

            // Lists of the current section; section is in range thanks to the check above.
            List<AtticPuzzle03Condition> successCondition = sectionCondition[section].successCondition;
			List<AtticPuzzle03Condition> failureCondition = sectionCondition[section].failureCondition;
			/*判断失败条件，存在则失败*/
			foreach (AtticPuzzle03Condition cond in failureCondition)
			{
			    // Any matching failure ends the round, and the first one found sets
			    // m_ResultConditionType.
			    if (cond.type == AtticPuzzle03ConditionType.FixedPosition)
			    {
			        if (CompareFixedPosition(cond))
			        {
			            m_ResultConditionType = cond.type;
                        Debug.Log("fixposition failure");
			            FailureCallback();
			            return;
			        }
			    }
                else if (cond.type == AtticPuzzle03ConditionType.SamePosition)
                {
                    if (CompareSamePosition(cond))
                    {
                        m_ResultConditionType = cond.type;
                        Debug.Log("sameposition failure");
                        // Same rule as Update: roleData[2] in the pair means the delayed attack
                        // path.
                        if (cond.roles.Contains(roleData[2].role))
                        {
                            BatAttack();
                        }
                        else
                        {
                            FailureCallback();
                        }
                        return;
                    }
                }
			}
			/*判断成功条件，全部满足则成功*/
		    Debug.Log(successCondition.Count);
			// Every condition must hold; an empty list passes at once.
			foreach (AtticPuzzle03Condition cond in successCondition)
			{
				if (cond.type == AtticPuzzle03ConditionType.FixedPosition)
				{
					if (!CompareFixedPosition(cond))
					{
						return;
					}
				}else if (cond.type == AtticPuzzle03ConditionType.SamePosition)
				{
					if (!CompareSamePosition(cond))
					{
						return;
					}
				}
			}
			SuccessCallback();
		    Debug.Log("success:" + section);
            // SuccessCallback has already added one, so this equals Count only after the last
            // section.
            if (section == sectionCondition.Count)
		    {
                Debug.Log("全部完成");
            }
            
		}

        /// <summary>
        /// Last step of the section-0 success: after 0.333 s roleData[0] loops its new idle, child
        /// 0 is replaced by child 2 set to the same stepN state, and input reopens.
        /// </summary>
        IEnumerator ClothGirlCatIdle() {
            yield return new WaitForSeconds(0.333f);
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "girl_hug_cat_idle";
            roleData[0].role.transform.GetChild(0).gameObject.SetActive(false);
            roleData[0].role.transform.GetChild(2).gameObject.SetActive(true);
            roleData[0].role.transform.GetChild(2).GetComponent<Animator>().CrossFade("step" + Mathf.Abs(girlStep).ToString(), 0);
            m_IsInteraction = true;
        }

        /// <summary>
        /// Keeps input closed for 1.4 s so the first success animation on roleData[0] plays out
        /// before the next is set.
        /// </summary>
        IEnumerator ClothGirlHug() {
            m_IsInteraction = false;
            yield return new WaitForSeconds(1.4f);
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "girl_hug_cat";
            StartCoroutine(ClothGirlCatIdle());
        }

        /// <summary>
        /// Sets the FSM success state; in section 0 it also shows child 0 at Animator state stepN
        /// (N = |girlStep|), deactivates roleData[1] and starts the two-stage animation chain.
        /// </summary>
        void SuccessCallback()
		{
		    if (playmaker != null)
		    {
		        playmaker.SetState("AtticPuzzle03_Success");
		    }
		    if (section == 0)
		    {
		        roleData[0].role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;

		        roleData[0].role.transform.GetChild(0).gameObject.SetActive(true);
		        roleData[0].role.transform.GetChild(0).GetComponent<Animator>().CrossFade("step" + Mathf.Abs(girlStep).ToString(), 0);
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_jump_2";
                roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
                roleData[1].role.SetActive(false);

                StartCoroutine(ClothGirlHug());
            }
            // Advances to the next round; reaching section 2 turns off every button effect.
            section += 1;
		    if (section == 2)
		    {
		        for (int i = 0; i < fxArr.Length; ++i)
		        {
		            fxArr[i].SetActive(false);
		        }
            }
            // Intersect polling switches to the new section's failures; past the last section the
            // list stays empty, so Update finds nothing.
            m_FailureCoditionForIntersect = new List<AtticPuzzle03Condition>();
            if (section > sectionCondition.Count - 1)
            {
                return;
            }
		    List<AtticPuzzle03Condition> failureCondition = sectionCondition[section].failureCondition;
            foreach (AtticPuzzle03Condition cond in failureCondition)
            {
                if (cond.type == AtticPuzzle03ConditionType.Intersect)
                {
                    m_FailureCoditionForIntersect.Add(cond);
                }
            }
        }

	    /// <summary>
	    /// Sets the FSM attack state and plays roleData[2]'s non-looping hit; FailureCallback
	    /// follows 0.72 s later through WaitForBatAttack.
	    /// </summary>
	    void BatAttack()
	    {
            Debug.Log("bat intersect other character");  
            if (playmaker != null)
            {
                playmaker.SetState("AtticPuzzle03_Attack");
            }
            
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = false;
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "bianfu_hit2";
            StartCoroutine(WaitForBatAttack());
        }

	    /// <summary>
	    /// Advances section just as success does; ResetData is what puts it back to 0.
	    /// </summary>
	    void FailureCallback()
		{
		    if (playmaker != null)
		    {
		        playmaker.SetState("AtticPuzzle03_Failure");
		    }
		    section += 1;
		}

		/// <summary>
		/// Passes unless a listed role with a tracked index sits off cond.index; untracked roles,
		/// an empty list and any other condition type pass.
		/// </summary>
		bool CompareFixedPosition(AtticPuzzle03Condition cond)
		{
			if (cond.type == AtticPuzzle03ConditionType.FixedPosition)
			{
				foreach (GameObject role in cond.roles)
				{
					int arrayIndex = -1;
				    if (m_RoleForIndex.TryGetValue(role.GetInstanceID(), out arrayIndex))
					{
                        if (arrayIndex != cond.index)
                        {
                            return false;
                        }
                    }
				}
			}
			return true;
		}

		/// <summary>
		/// Fewer than two roles never match; all listed roles must share the first one's index. The
		/// indexer needs every listed role tracked, or KeyNotFoundException is thrown.
		/// </summary>
		bool CompareSamePosition(AtticPuzzle03Condition cond)
		{
			if (cond.type == AtticPuzzle03ConditionType.SamePosition)
			{
                if (cond.roles.Count < 2)
                {
                    return false;
                }
				int index = m_RoleForIndex[cond.roles [0].GetInstanceID()];
				for (int i = 1; i < cond.roles.Count;++i)
				{
					var role = cond.roles [i];
					if (m_RoleForIndex [role.GetInstanceID()] != index) 
					{
						return false;
					}
				}
			}
			return true;
		}

        /// <summary>
        /// Uses world positions rather than indices, so it sees roles mid-jump; true when the two
        /// roles are closer than 0.2 units.
        /// </summary>
        bool CompareIntersect(AtticPuzzle03Condition cond) {
            if (cond.type == AtticPuzzle03ConditionType.Intersect) {
                if (2 != cond.roles.Count) {
                    return false;
                }
                if (Vector3.Distance(cond.roles[0].transform.position, cond.roles[1].transform.position) < 0.2f) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Restores the starting layout: InitData repositions roles and rebuilds the maps, then
        /// roleData[1] is reactivated, all idles restored, and roleData[0] shown with child 0
        /// instead of child 2. The Animator state uses the girlStep left from the last press.
        /// </summary>
        public void ResetData()
	    {
            // Zeroed before InitData so its intersect list is read from section 0.
            section = 0;
	        InitData();
            roleData[1].role.SetActive(true);
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().loop = true;
            roleData[0].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Girl_idle";
            roleData[1].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "CAt_idle";
            roleData[2].role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName = "Bianfu_idle";
            roleData[0].role.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            roleData[0].role.transform.GetChild(0).gameObject.SetActive(true);
            roleData[0].role.transform.GetChild(0).GetComponent<Animator>().CrossFade("step" + Mathf.Abs(girlStep).ToString(), 0);
            roleData[0].role.transform.GetChild(2).gameObject.SetActive(false);
            ShowSpriteAgain();
	    }

	    /// <summary>
	    /// Rebuilds every runtime map from the inspector lists; called from Awake and ResetData.
	    /// </summary>
	    void InitData()
	    {
            // sectionCondition needs an entry at the current section for this read.
            List<AtticPuzzle03Condition> failureCondition = sectionCondition[section].failureCondition;
            m_FailureCoditionForIntersect = new List<AtticPuzzle03Condition>();
            foreach (AtticPuzzle03Condition cond in failureCondition) {
                if (cond.type == AtticPuzzle03ConditionType.Intersect) {
                    m_FailureCoditionForIntersect.Add(cond);
                }
            }
            Dictionary<int, List<int>> temp = new Dictionary<int, List<int>>();
            section = 0;
            // Input opens and section resets to 0.
            m_IsInteraction = true;
            m_RoleForIndex = new Dictionary<int, int>();
            for (int i = 0; i < roleData.Count; ++i)
            {
                AtticPuzzle03Data data = roleData[i];
                // Snaps each role to its configured grid and tracks that grid's index in gridList;
                // if the grid appears more than once, the last index wins.
                data.role.transform.position = data.grid.transform.position;
                for (int j = 0; j < gridList.Count; ++j)
                {
                    if (data.grid == gridList[j])
                    {
                        int arrayIndex = -1;
                        if (!m_RoleForIndex.TryGetValue(data.role.GetInstanceID(), out arrayIndex))
                        {
                            m_RoleForIndex.Add(data.role.GetInstanceID(), arrayIndex);
                        }
                        m_RoleForIndex[data.role.GetInstanceID()] = j;
                    }
                }
            }

		    m_StickRoleStepData = new Dictionary<int, List<StickRoleStepData>>();
            for (int i = 0; i < stickData.Count; ++i)
			{
				AtticPuzzle03StickData data = stickData [i];
                int instanceID = data.leftStick.GetInstanceID();
                List<StickRoleStepData> datalist;
                if (!m_StickRoleStepData.TryGetValue(instanceID, out datalist))
				{
					datalist = new List<StickRoleStepData>();
					m_StickRoleStepData.Add(instanceID, datalist);
				}
				// The left stick gets the negated step, the right stick the step as given.
				datalist.Add(new StickRoleStepData(data.role, data.step *-1));

			    int instanceID1 = data.rightStick.GetInstanceID();
                List<StickRoleStepData> datalist1;
                if (!m_StickRoleStepData.TryGetValue(instanceID1, out datalist1))
			    {
			        datalist1 = new List<StickRoleStepData>();
			        m_StickRoleStepData.Add(instanceID1, datalist1);
			    }
			    datalist1.Add(new StickRoleStepData(data.role, data.step));

                // Pairs are keyed by the sum of their stick IDs; the same role listed twice for
                // one pair logs a conflict error but is still added.
                int hashKey = instanceID + instanceID1;
			    List<int> roleList;
			    if (temp.TryGetValue(hashKey, out roleList))
			    {
			        if (roleList.Contains(data.role.GetInstanceID()))
			        {
			            Debug.LogError("控制"+ data.role.name + "存在冲突");
			        }
			    }
			    else
			    {
			        roleList = new List<int>();
			        temp.Add(hashKey, roleList);
			    }
                roleList.Add(data.role.GetInstanceID());

                // Entries 0, 3 and 6 fill slots 0-1, 2-3 and 4-5, so all six need at least seven
                // entries; an entry at 9 or later would index past the six slots.
                if (i % 3 == 0)
                {
                    int index = i / 3;
                    stickControllers[index * 2] = data.leftStick;
                    stickControllers[index * 2 + 1] = data.rightStick;
                }
			}

	    }
	}
}
