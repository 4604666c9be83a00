/*
 * Drives one on-screen button hint. Awake caches the image and animator on the button object and
 * the image on the pad object, and Start shows the pad glyph only in joystick mode. A highlight
 * scales the hint to 1.5 and plays the stored animation state. Freezing, turning off
 * enableInputProcess or being in joystick mode makes the pointer handlers ignore the mouse. A left
 * release inside the hint's rectangle sends one reused clicked event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
    // Button-hint counterpart of TInteractHintData: icon, animator, pad glyph; a mouse click sends ButtonHintClickedEvent.
    public class TButtonHintData : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        public GameObject buttonGameObject;
        public GameObject joystickGameObject;

        private Image m_ButtonImage;
        private Animator m_ButtonAnimator;
        private string m_ButtonAnimStateName;
        private Image m_JoystickImage;
        private bool m_IsFreeze = false;
        private bool m_SelectedState = false;
        /// <summary>
        /// This one event object is reused for every click, and its controller field is overwritten
        /// on each send.
        /// </summary>
        private ButtonHintClickedEvent m_ClickedEvent = new ButtonHintClickedEvent();

        /// <summary>
        /// Copied into the click event on each release, so listeners can tell which controller's
        /// hint was clicked.
        /// </summary>
        public Component buttonHintController { get; set; }

        public bool isFreeze
        {
            get { return m_IsFreeze; }
            set
            {
                m_IsFreeze = value;
                // Freezing drops any highlight at once. Unfreezing does not bring it back, even
                // when selectedState is true.
                if (value)
                {
                    ShowHighlight(false);
                }
            }
        }

        public bool enableInputProcess { get; set; } = true;

        public bool selectedState
        {
            get { return m_SelectedState; }
            set
            {
                m_SelectedState = value;
                // A frozen hint stays unhighlighted, but its selection is still recorded.
                ShowHighlight(value && !m_IsFreeze);
            }
        }

        void Awake()
        {
            m_ButtonImage = buttonGameObject.GetComponent<Image>();
            m_ButtonAnimator = buttonGameObject.GetComponent<Animator>();
            m_JoystickImage = joystickGameObject.GetComponent<Image>();
        }

        void Start()
        {
            joystickGameObject.SetActive(TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick);
        }

        public void SetButtonImage(Sprite sprite)
        {
            m_ButtonImage.sprite = sprite;
        }

        public void SetJoystickImage(Sprite sprite)
        {
            m_JoystickImage.sprite = sprite;
        }

        public void SetButtonAnimatorState(string animStateName)
        {
            // Empty names are stored as null, which makes ShowHighlight skip the animator and only
            // change the scale.
            m_ButtonAnimStateName = string.IsNullOrEmpty(animStateName) ? null : animStateName;
        }

        /// <summary>
        /// Writes the backing fields directly, so the property side effects are skipped and only
        /// the final ShowHighlight(false) applies.
        /// </summary>
        public void Reset()
        {
            m_IsFreeze = false;
            enableInputProcess = true;
            m_SelectedState = false;
            ShowHighlight(false);
        }

        void ShowHighlight(bool highlight)
        {
            GetComponent<RectTransform>().localScale = highlight ? new Vector3(1.5f, 1.5f, 1.5f) : Vector3.one;
            if (m_ButtonAnimator == null || m_ButtonAnimStateName == null)
            {
                return;
            }
            if (highlight)
            {
                m_ButtonAnimator.enabled = true;
                m_ButtonAnimator.Play(m_ButtonAnimStateName);
            }
            else
            {
                // Rewinding to normalized time 0 before disabling leaves the animator resting on
                // the state's first frame.
                m_ButtonAnimator.Play(m_ButtonAnimStateName, 0, 0);
                m_ButtonAnimator.enabled = false;
            }
        }

        bool AcceptMouse()
        {
            return !m_IsFreeze && enableInputProcess
                && TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (AcceptMouse())
            {
                ShowHighlight(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (AcceptMouse())
            {
                ShowHighlight(false);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!AcceptMouse() || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            // Pointer up also fires when the press started on the hint and was released elsewhere.
            // This rectangle test, done with the UI camera, drops such releases.
            if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), eventData.position, TMonoSingleton<TUIManager>.instance.uiCamera))
            {
                return;
            }
            m_ClickedEvent.buttonHintController = buttonHintController;
            TMonoSingleton<TEventManager>.instance.SendEvent(m_ClickedEvent);
        }
    }
}
