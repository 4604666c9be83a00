/*
 * PlayMaker action that starts an interaction on the target object and stays running until the
 * interaction's setup is done. OnEnter sends player-visibility and interact-state events,
 * optionally switches the camera through an Animator integer, plays a sound by key, activates bag
 * item targets, shows or hides the back button, and finally starts the target's IK process. The
 * action finishes when the IK controller reports that its coroutine has exited; without an IK
 * controller it finishes at once. Second-layer interact objects are activated or deactivated at
 * the end of the frame by a coroutine.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Assets.Scripts.Game.Common.GameLogic;
    using Assets.Scripts.Sound;
    using Assets.Scripts.Common;

    [HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Start interact\n|\nStart ik\n|\n[Camera]: animate\n|\n[Audio]: audio play\n|\n[Item]: set as active, open bag\n|\nShow ui")]
    public class TStartInteract : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField]
        public HutongGames.PlayMaker.FsmOwnerDefault gameObject;

        /// <summary>
        /// This value is inverted into the visibility event, so true hides the player during the
        /// interaction.
        /// </summary>
        [HutongGames.PlayMaker.ActionSection("Player")]
        public FsmBool hidePlayer = false;

		/// <summary>
		/// Copied into the interact-state event's delayHintOperation flag; the default is true.
		/// </summary>
		public FsmBool delayHintOperation = true;

        [HutongGames.PlayMaker.ActionSection("Camera")]
        [HutongGames.PlayMaker.CheckForComponent(typeof(Animator))]
        public FsmGameObject cameraSwitch;
        [HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.AnimatorInt)]
        public FsmString parameter;
        public FsmInt cameraIndex = -1;

        [HutongGames.PlayMaker.ActionSection("Audio")]
        public FsmString wwiseKey;

        [HutongGames.PlayMaker.ActionSection("Item")]
		[HutongGames.PlayMaker.Tooltip("需要激活背包item的target对象，绑定TUIItemTarget")]
        public HutongGames.PlayMaker.FsmGameObject activateItemTargetObject;
		[HutongGames.PlayMaker.Tooltip("需要激活背包item的名字")]
        public FsmString activateItemName;

		[HutongGames.PlayMaker.Tooltip("启用或关闭交互, 如果需要启用二层交互，gameobject 需要绑定TSecondInteractObjectManager")]
        public FsmBool activateSecondIneract;

		[HutongGames.PlayMaker.ActionSection("Back")]
		[HutongGames.PlayMaker.Tooltip("点击bakc按钮执行的playmaker")]
		public HutongGames.PlayMaker.FsmOwnerDefault playmakerGameObject;
		[HutongGames.PlayMaker.Tooltip("是否可用返回")]
		public FsmBool canBack;
		
        private Assets.Scripts.Common.TUIManager m_UIManager;
        private IKTriggerController ikCtrl;

        private float startTime;
        private float timer;
        private Animator _animator;

        private GameObject m_ownGameObject;

        InteractStateEvent evInteractState = new InteractStateEvent();

        private PlayerMoveCommonController m_PlayerMoveCommonController;
        /// <summary>
        /// Looks the player up by the Player tag and caches it once found. If no player is found,
        /// the cache stays null and the lookup is retried on the next access.
        /// </summary>
        private PlayerMoveCommonController playerMoveCommonController
        {
            get
            {
                if (m_PlayerMoveCommonController == null)
                {
                    GameObject _Player = GameObject.FindWithTag("Player");
                    if(_Player != null)
                    {
                        m_PlayerMoveCommonController = _Player.GetComponent<PlayerMoveCommonController>();
                    }
                }
                return m_PlayerMoveCommonController;
            }
        }

        public override void Reset()
        {
            gameObject          = null;

            hidePlayer          = false;

            // Camera
            cameraSwitch        = null;
            parameter           = null;
            cameraIndex         = -1;
            // Audio
            wwiseKey            = null;
            // Item
            activateItemName    = null;
			activateItemTargetObject = null;
			activateSecondIneract = false;

			canBack				= false;
        }
		
		/// <summary>
		/// Does nothing when the owner object is missing or has no TSecondInteractObjectManager.
		/// </summary>
		private void activateSecondInteractObject()
		{
			if(m_ownGameObject != null)
            {
                TSecondInteractObjectManager _manager = m_ownGameObject.GetComponent<TSecondInteractObjectManager>();
                if( _manager != null)
                {
                    if (activateSecondIneract.Value)
                    {
                        _manager.activate();
                    }
                    else
                    {
                        _manager.deactivate();
                    }
                }
            }
		}

		/// <summary>
		/// The activate or deactivate call waits until the end of the frame, so it runs after
		/// everything else OnEnter does in this frame.
		/// </summary>
		private System.Collections.IEnumerator DelayActivateSecondInteractObject()
		{
			yield return new WaitForEndOfFrame();
			activateSecondInteractObject();
		}

        public override void OnEnter()
        {
            // Stored so the delayed coroutine can read it after OnEnter returns.
            m_ownGameObject = Fsm.GetOwnerDefaultTarget(gameObject);

			StartCoroutine(DelayActivateSecondInteractObject());

            GamePlayerVisibleStateEvent _ev = new GamePlayerVisibleStateEvent();
            _ev.visibleState = !hidePlayer.Value;
            TMonoSingleton<TEventManager>.GetInstance().SendEvent(_ev);
            // Every entry sends enableInteractState as true; this action never sends it as false.
            evInteractState.enableInteractState = true;
            evInteractState.delayHintOperation = delayHintOperation.Value;
            TMonoSingleton<TEventManager>.GetInstance().SendEvent(evInteractState);

            // If the Animator lookup fails, the action finishes and returns, which skips the
            // audio, item, back button and IK steps.
            if (null != cameraSwitch.Value)
            {
                GameObject _switch = cameraSwitch.Value;
                if (_switch == null)
                {
                    Finish();
                    return;
                }

                _animator = _switch.GetComponent<Animator>();
                if (_animator == null)
                {
                    Finish();
                    return;
                }

                // The parameter name is hashed before use. For example, a cameraIndex of 2 sets
                // the named integer parameter to 2.
                _animator.SetInteger(Animator.StringToHash(parameter.Value), cameraIndex.Value);
            }

            // An unset or empty key plays nothing.
            if (wwiseKey != null && !string.IsNullOrEmpty(wwiseKey.Value))
            {
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(wwiseKey.Value);
            }

            m_UIManager = TUIManager.instance;
            // Without a UI manager the action ends here, before the timer, item, back button and
            // IK steps.
            if (m_UIManager == null)
            {
                Debug.Log("m_UIManager is null");
                Finish();
                return;
            }

            startTime = FsmTime.RealtimeSinceStartup;
            timer = 0.0f;

            // 激活Item
			if (activateItemTargetObject != null && activateItemTargetObject.Value != null)
			{
				GameObject _go = activateItemTargetObject.Value;

				TUIItemTarget _bagUIItemTarget = _go.GetComponent<TUIItemTarget>();
				if (_bagUIItemTarget != null)
				{
					// Each target name in the TUIItemTarget's list is registered as active with
					// the bag manager, in list order.
					for (int _index = 0; _index < _bagUIItemTarget.targetNameAndStateNameList.Count; _index++)
					{
						TUIItemTarget.TargetNameAndStateName _targetNameAndStateName = _bagUIItemTarget.targetNameAndStateNameList[_index];

						m_UIManager.uibagManager.AddActiveTargetName(_targetNameAndStateName.targetName, true);
					}
				}
			}

            // This runs after the target-object names, so a name that appears in both places is
            // passed to AddActiveTargetName twice.
            if (!string.IsNullOrEmpty(activateItemName.Value))
            {
                m_UIManager.uibagManager.AddActiveTargetName(activateItemName.Value, true);
            }

			// With canBack false, the back button is hidden. With canBack true, the button is
			// shown bound to the PlayMakerFSM on playmakerGameObject, and nothing changes if that
			// object or its FSM is missing.
			if(!canBack.Value)
			{
				TUIManager.instance.uibackManager.HideBack();
			}else
			{
				GameObject _playmakerGo = Fsm.GetOwnerDefaultTarget(playmakerGameObject);
				if(playmakerGameObject != null  && _playmakerGo != null)
				{
					PlayMakerFSM playMakerFSM = _playmakerGo.GetComponent<PlayMakerFSM>();
					if(playMakerFSM != null)
						TUIManager.instance.uibackManager.ShowBack(playMakerFSM);
				}
			}

            GameObject _go2 = Fsm.GetOwnerDefaultTarget(gameObject);
            ikCtrl = _go2.GetComponent<IKTriggerController>();

            // With an IK controller, the action keeps running until OnUpdate sees the IK coroutine
            // exit; without one, it finishes now.
            if(ikCtrl != null)
            {
                ikCtrl.StartIKProcess();
            }
            else
            {
                AfterProgress();
            }
        }

        private void AfterProgress()
        {
            Finish();
        }

        public override void OnUpdate()
        {
            // IK completion is checked first; the item timer branch applies only when no IK
            // controller was found.
            if(ikCtrl != null)
            {
                if(ikCtrl.CheckCoroutineExited())
                {
                    AfterProgress();
                }
            }
            else if (!string.IsNullOrEmpty(activateItemName.Value))
            {
                // Elapsed real seconds since OnEnter. For example, a start at 10.0 and a current
                // time of 11.5 give 1.5, which is then compared with addItemDuraction.
                timer = FsmTime.RealtimeSinceStartup - startTime;
                if (timer >= m_UIManager.uibagManager.addItemDuraction)
                {
                    Finish();
                }
            }
        }
    } 
}
