/*
 * Runs a cube puzzle stage whose controls change between joystick and pointer input. Start and the
 * input-controller-changed event show or hide the mesh renderers of the first eight children, swap
 * the joystick controller and click receiver objects, and set the hint controller's enable flag.
 * While the stage is active in joystick mode, Update turns horizontal stick pushes into "select
 * cubes" FSM states, throttled by a delay, and the interact button moves the FSM to "rotate
 * cubes". The hint controller is fetched in Start, so EnterStage and ExitStage rely on Start
 * having run first.
 */
using UnityEngine;

using Assets.Scripts;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
    public class PuzzleCube : StageCommon
    {
        /// <summary>
        /// Taken from this GameObject in Start; it is enabled only in joystick mode while the stage
        /// is active.
        /// </summary>
        private BaseHintController checkHintController;

        public GameObject clickReceiver;    

        public GameObject joystickController;
        public PlayMakerFSM joystickFsm;

        /// <summary>
        /// Seconds the stick must stay pushed before another select shift fires.
        /// </summary>
        public float shiftDelayTime = 0.5f;
        /// <summary>
        /// Adds up Time.deltaTime while input is blocked and is reset to zero whenever the stick
        /// returns inside the threshold.
        /// </summary>
        float frameTimer = 0;
        bool enableInput = true;

        public override void EnterStage()
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                // Pointer mode leaves the flag as it is, which Start or ExitStage has already
                // cleared.
                EnableHintController(true);
            }
            base.EnterStage();
        }

        public override void ExitStage()
        {
            EnableHintController(false);
            base.ExitStage();
        }

        void EnableHintController(bool enableCtrl)
        {
            checkHintController.enableHintController = enableCtrl;                
        }

        // Use this for initialization
        void Start()
        {            
            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                // Expects at least eight children, because GetChild throws for an index past the
                // child count.
                for (int i = 0; i < 8; ++i)
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
                }

                joystickController.SetActive(true);
                clickReceiver.SetActive(false);
            }
            else
            {
                for (int i = 0; i < 8; ++i)
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().enabled = false;
                }

                joystickController.SetActive(false);
                clickReceiver.SetActive(true);
            }

            if (null == joystickFsm)
            {
                Debug.LogError("joystick playmaker fsm is null!");
            }
            
            checkHintController = this.GetComponent<BaseHintController>();
            // showHint is cleared while the controller is disabled and set back afterward.
            checkHintController.showHint = false;
            EnableHintController(false);
            checkHintController.showHint = true;

            // These listeners are removed in OnDestroy.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputCtrlChanged);
        }

        void OnDestroy()
        {
            // The event manager may already be destroyed during teardown, so it is checked before
            // unregistering.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputCtrlChanged);
            }
        }
        // Update is called once per frame
        void Update()
        {
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                return;
            }
            if (!CheckStageState())
            {                
                return;
            }

            float horz, vert;
            TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out horz, out vert, true);

            // Only a horizontal push past buttonShiftValue counts; a positive value selects
            // forward and a negative value selects the inverted way.
            if (Mathf.Abs(horz) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
            {
                // if is rotating then ignore rotating action.
                if (enableInput && !joystickFsm.FsmVariables.GetFsmBool("is rotating").Value)
                {
                    if (horz > 0)
                    {
                        joystickFsm.SetState("select cubes");
                    }
                    else
                    {
                        joystickFsm.SetState("select cubes invert");
                    }

                    // A held stick fires once per frame only while this is true, so blocking it
                    // limits shifts to one per shiftDelayTime.
                    enableInput = false;
                }
            }
            else
            {
                enableInput = true;
                frameTimer = 0;
            }

            // With a delay of 0.5 and the stick held, the first frame fires and starts the timer,
            // and about 0.5 seconds later input is re-enabled, so the next frame fires again.
            if (false == enableInput)
            {
                frameTimer += Time.deltaTime;
                if (frameTimer >= this.shiftDelayTime)
                {
                    enableInput = true;
                    frameTimer = 0;
                }
            }
        }

        void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (!CheckStageState())
            {                
                return;
            }
            // The press is ignored while the FSM's "is rotating" bool is set, so rotations never
            // stack.
            if (!joystickFsm.FsmVariables.GetFsmBool("is rotating").Value)
            {
                joystickFsm.SetState("rotate cubes");
            }
        }

        void OnInputCtrlChanged(TGameObjEvent eventData)
        {
            // Hints come back on after switching to joystick only if the stage is active.
            bool inStage = CheckStageState();

            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                
                joystickController.SetActive(true);
                clickReceiver.SetActive(false);

                for (int i = 0; i < 8; ++i)
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
                }
                EnableHintController(inStage);
            }
            else
            {
                joystickController.SetActive(false);
                clickReceiver.SetActive(true);

                for (int i = 0; i < 8; ++i)
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().enabled = false;
                }

                EnableHintController(false);
            }
        }
    }
}
