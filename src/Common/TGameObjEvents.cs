/*
 * Defines the concrete events sent through TEventManager. Each class pairs a GetEventType
 * override, which returns its own TGameObjEventType value, with the fields its listeners read;
 * several carry no fields and act as signals. Input comes in game-side button and axis events and
 * UI-side ones, where the UI buttons add isButtonDown. AppPauseUtil and TButtonHintData each keep
 * one instance and refill it before every send, so a listener sees values the next send
 * overwrites.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class InteractObjClickEvent : TGameObjEvent
    {
        /// <summary>
        /// A direct GameObject reference, so listeners can read the clicked object's components.
        /// </summary>
        public GameObject interactObject;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_InteractObjClick;
    }

    /// <summary>
    /// Same shape as InteractObjClickEvent but with its own type, so it reaches only listeners
    /// registered for EventType_ShadowTransGateClick.
    /// </summary>
    public class ShadowTransGateClickEvent : TGameObjEvent
    {
        public GameObject shadowTransGate;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ShadowTransGateClick;
    }

    public class ShadowWallClickEvent : TGameObjEvent
    {
        public GameObject shadowWallObject;
        /// <summary>
        /// The wall click carries a position along with the wall; GroundClickEvent carries the same
        /// Vector3 without an object.
        /// </summary>
        public Vector3 sourcePosition;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ShadowWallClick;
    }

    /// <summary>
    /// No fields: the event type alone is the message.
    /// </summary>
    public class ButtonControllerClickEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ButtonControllerClick;
    }

    public class GroundClickEvent : TGameObjEvent
    {
        public Vector3 sourcePosition;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_GroundClick;
    }

    /// <summary>
    /// Left clicks carry the hit object, while right clicks carry only the mouse position.
    /// </summary>
    public class MouseLeftButtonClickEvent : TGameObjEvent
    {
        public GameObject hitGameObject;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_MouseLeftButtonClick;
    }

    public class MouseRightButtonClickEvent : TGameObjEvent
    {
        public Vector3 mousePosition;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_MouseRightButtonClick;
    }

    public class InputControllerChangedEvent : TGameObjEvent
    {
        /// <summary>
        /// Being a mask, it can hold more than one input type bit at once, for example 1 | 2 = 3
        /// for types 0 and 1.
        /// </summary>
        public int inputCtrlFlag;    // 1 << (int)TInputManager.InputType
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_InputControllerChanged;
    }

    /// <summary>
    /// Both mode events carry a single bool and differ only in event type.
    /// </summary>
    public class UiOperateModeChangedEvent : TGameObjEvent
    {
        public bool value;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UiOperateModeChanged;
    }

    public class EnableInputControllerChangedEvent : TGameObjEvent
    {
        public bool value;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_EnableInputControllerChanged;
    }

    public class JoystickConnectedEvent : TGameObjEvent
    {
        public bool joystickConnected;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_JoystickConnected;
    }

    /// <summary>
    /// The game-side button events carry no payload; their UI counterparts further down add
    /// isButtonDown.
    /// </summary>
    public class InteractButtonDownEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_InteractButtonDown;
    }

    public class ReturnButtonDownEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ReturnButtonDown;
    }

    public class EscapeButtonDownEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_EscapeButtonDown;
    }

    public class StartButtonDownEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_StartButtonDown;
    }

    /// <summary>
    /// The class name lacks Down, but it maps to EventType_BackpackButtonDown, just as
    /// ReserveButtonEvent maps to EventType_ReserveButtonDown.
    /// </summary>
    public class BackpackButtonEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_BackpackButtonDown;
    }

    public class ReserveButtonEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ReserveButtonDown;
    }

    /// <summary>
    /// Immediate and delayed axis events share the same two floats and differ only in type, so a
    /// listener chooses which to hear by registering for that type.
    /// </summary>
    public class JoystickAxisEvent : TGameObjEvent
    {
        public float horizontal;
        public float vertical;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_JoystickAxis;
    }

    public class DelayJoystickAxisEvent : TGameObjEvent
    {
        public float horizontal;
        public float vertical;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_DelayJoystickAxis;
    }

    public class UIInteractButtonEvent : TGameObjEvent
    {
        /// <summary>
        /// One class covers both edges of the UI button, with isButtonDown telling them apart.
        /// </summary>
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_InteractButton;
    }

    public class UIReturnButtonEvent : TGameObjEvent
    {
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_ReturnButton;
    }

    public class UIBackpackButtonEvent : TGameObjEvent
    {
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_BackpackButton;
    }

    public class UIReserveButtonEvent : TGameObjEvent
    {
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_ReserveButton;
    }

    public class UIStartButtonEvent : TGameObjEvent
    {
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_StartButton;
    }

    public class UIEscapeButtonEvent : TGameObjEvent
    {
        public bool isButtonDown;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_EscapeButton;
    }

    /// <summary>
    /// These three UI axis variants share horizontal and vertical and differ only in event type.
    /// </summary>
    public class UIJoystickAxisEvent : TGameObjEvent
    {
        public float horizontal;
        public float vertical;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_JoystickAxis;
    }

    public class UIDelayJoystickAxisEvent : TGameObjEvent
    {
        public float horizontal;
        public float vertical;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_DelayJoystickAxis;
    }

    public class UIKeyboardJoystickAxisEvent : TGameObjEvent
    {
        public float horizontal;
        public float vertical;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_KeyboardJoystickAxis;
    }

    public class UIMouseRightButtonClickEvent : TGameObjEvent
    {
        /// <summary>
        /// Same payload as MouseRightButtonClickEvent but keyed to the UI type.
        /// </summary>
        public Vector3 mousePosition;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_UI_MouseRightButtonClick;
    }

    public class TouchEvent : TGameObjEvent
    {
        /// <summary>
        /// Touch is a value type, so the array holds copies of the touches as they were when it was
        /// filled.
        /// </summary>
        public Touch[] touches;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_TouchEvent;
    }

    public class ChangeResolutionEvent : TGameObjEvent
    {
        /// <summary>
        /// No payload: only the type tells listeners that the resolution changed.
        /// </summary>
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ChangeResolution;
    }

    public class ChangeGammaValueEvent : TGameObjEvent
    {
        /// <summary>
        /// GammaCorrectionEffect casts the event to this class and stores gammaVal into its
        /// material's _Gamma property.
        /// </summary>
        public float gammaVal;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ChangeGammaValue;
    }

    public class ShowInterestHintsEvent : TGameObjEvent
    {
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ShowInterestHints;
    }

    public class GamePausedEvent : TGameObjEvent
    {
        /// <summary>
        /// AppPauseUtil sends this only when the pause state actually changes, with the new state
        /// in gamePaused.
        /// </summary>
        public bool gamePaused;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_GamePaused;
    }

    public class LoadSceneEvent : TGameObjEvent
    {
        /// <summary>
        /// The target scene is given by name.
        /// </summary>
        public string sceneName;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_LoadScene;
    }

    public class PuzzleCompletedEvent : TGameObjEvent
    {
        /// <summary>
        /// Pairs the solved puzzle object with a save point name.
        /// </summary>
        public GameObject completedPuzzle;
        public string savePointName;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_PuzzleCompleted;
    }

    public class InteractStateEvent : TGameObjEvent
    {
        /// <summary>
        /// Two separate flags travel together, one for the interact state and one for the hint
        /// operation.
        /// </summary>
        public bool enableInteractState;
        public bool delayHintOperation;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_InteractState;
    }

    public class SecondInteractObjectManagerUnFreezeEvent : TGameObjEvent
    {
        /// <summary>
        /// No payload; the type alone signals the unfreeze.
        /// </summary>
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_SecondInteractObjectManagerUnFreeze;
    }

    public class SelectSecondObjectChangedEvent : TGameObjEvent
    {
        public bool isBag;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_SelectSecondObjectChanged;
    }

    public class ButtonHintClickedEvent : TGameObjEvent
    {
        /// <summary>
        /// TButtonHintData fills this from its own buttonHintController property before each send.
        /// </summary>
        public Component buttonHintController;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ButtonHintClicked;
    }

    public class PlaymakerDispatchEvent : TGameObjEvent
    {
        public bool isActive;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_PlaymakerDispatch;
    }

    public class EnableMoveControllerEvent : TGameObjEvent
    {
        public bool enableMoveCtrl;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_EnableMoveController;
    }

    public class SetInclineMoveModeEvent : TGameObjEvent
    {
        public bool enableInclineMoveMode;
        public float inclineAngle;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_SetInclineMoveMode;
    }

    /// <summary>
    /// A start flag plus the trigger object; IKInteractionEvent carries the same flag without an
    /// object.
    /// </summary>
    public class ShadowSwitchEvent : TGameObjEvent
    {
        public bool isStart;
        public GameObject switchTrigger;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_ShadowSwitch;
    }

    public class IKInteractionEvent : TGameObjEvent
    {
        public bool isStart;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_IKInteraction;
    }

    /// <summary>
    /// The class name and event type differ: it maps to EventType_PlayerVisibleState, just as
    /// GameSetPlayerTransformEvent maps to EventType_SetPlayerTransform.
    /// </summary>
    public class GamePlayerVisibleStateEvent : TGameObjEvent
    {
        public bool visibleState;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_PlayerVisibleState;
    }

    public class GameSetPlayerTransformEvent : TGameObjEvent
    {
        public Transform playerTransform;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_SetPlayerTransform;
    }

    public class EnableTimelineProxyEvent : TGameObjEvent
    {
        /// <summary>
        /// A plain bool field, unrelated to Behaviour.enabled, since this class is not a component.
        /// </summary>
        public bool enabled;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_EnableTimelineProxy;
    }

    /// <summary>
    /// Fade out and fade in each carry one duration and differ only in event type.
    /// </summary>
    public class FadeOutPlayerEvent : TGameObjEvent
    {
        public float duration;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_FadeOutPlayer;
    }

    public class FadeInPlayerEvent : TGameObjEvent
    {
        public float duration;
        public override TGameObjEventType GetEventType() => TGameObjEventType.EventType_FadeInPlayer;
    }
}
