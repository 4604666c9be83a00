/*
 * Drives a UI hint icon made of three child objects: an interact icon, a joystick icon and an
 * effect icon, each with an Image and an Animator cached in Awake. The joystick child is shown
 * only while TInputManager is in joystick mode, and it is updated when the
 * input-controller-changed event arrives. In pointer-driven modes, hovering enlarges the icon and
 * swaps the effect animation for the interact animation. Releasing the left button inside the icon
 * calls the TInteractManager action chosen by triggerType.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
	public class TInteractHintData : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		private Image m_InteractImage;
		private Animator m_InteractAnimator;
		private string m_InteractAnimStateName;

		public Animator interactAnimator
		{
			get { return m_InteractAnimator; }
		}

		private Image m_JoystickImage;
		private Animator m_JoystickAnimator;

		/// <summary>
		/// 0 selects InteractAction, 1 ReserveAction and 2 BackpackAction on pointer up. Any other
		/// value does nothing.
		/// </summary>
		public int triggerType { get; set; }
		private int m_CurrentObjectType;

		public GameObject interactGameObject;
		public GameObject joystickGameObject;
		public GameObject EffectGameObject;
		private Animator m_EffectAnimator;
		private Image m_EffectImage;

		void Awake()
		{
			// interactGameObject, joystickGameObject and EffectGameObject must be assigned before
			// Awake, because their components are read here without checks.
			m_InteractImage = interactGameObject.GetComponent<Image>();
			m_InteractAnimator = interactGameObject.GetComponent<Animator>();

			m_JoystickImage = joystickGameObject.GetComponent<Image>();
			m_JoystickAnimator = joystickGameObject.GetComponent<Animator>();

			m_EffectImage = EffectGameObject.GetComponent<Image>();
			m_EffectAnimator = EffectGameObject.GetComponent<Animator>();
		}

		// Use this for initialization
		void Start()
		{
			// Start only hides the joystick icon. The listener shows or hides it again on every
			// later scheme change.
			TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InputControllerChanged, OnInputControllerChanged);
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				joystickGameObject.SetActive(false);
			}
        }

        // Update is called once per frame
        void Update()
		{

		}

		void OnInputControllerChanged(TGameObjEvent eventData)
		{
			joystickGameObject.SetActive(TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick);
		}

		public void SetJoystickImage(Sprite sprite)
		{
			m_JoystickImage.sprite = sprite;
		}

        public void SetInteractImage(Sprite sprite)
        {
            m_InteractImage.sprite = sprite;
        }

        public void SetInteractAnimatorState(string animStateName)
		{
			// A state is stored only if it exists on layer 0. The animator is then disabled so the
			// icon stays still until PlayInteractAnimator runs. An unknown name clears the stored
			// state, while a null or empty name keeps the previous one.
			if (!string.IsNullOrEmpty(animStateName) && null != m_InteractAnimator)
			{
				if (m_InteractAnimator.HasState(0, Animator.StringToHash(animStateName)))
				{
					m_InteractAnimStateName = animStateName;
					m_InteractAnimator.enabled = false;
				}
				else
				{
					m_InteractAnimStateName = null;
					Debug.LogError(animStateName + "不存在");
				}
			}
			// Joystick mode starts the interact animation at once. Other modes show the effect
			// animation and wait for a hover.
			if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
			{
				PlayInteractAnimator();
            }
			else
			{
				PlayEffectAnimator();
            }
		}

		public void PlayEffectAnimatorOnce()
		{
			if (m_EffectAnimator != null)
			{
				m_EffectAnimator.enabled = true;
				// Playing at normalized time 0 restarts the one-shot effect even if it is already
				// running.
				m_EffectAnimator.Play("icon_effect_once", 0, 0);
			}
		}

		public void PlayEffectAnimator()
		{
			if (m_EffectAnimator != null)
			{
				m_EffectAnimator.enabled = true;
				m_EffectAnimator.Play("icon_effect");
			}
		}

		public void StopEffectAnimator()
		{
			StartCoroutine(StopEffectAnimatorCoroutine());
		}

		/// <summary>
		/// The animation is rewound first and the animator disabled only after the frame ends, so
		/// the icon stops on the clip's first frame rather than mid-animation.
		/// </summary>
		IEnumerator StopEffectAnimatorCoroutine()
		{
			m_EffectAnimator.Play("icon_effect", 0, 0);
			yield return new WaitForEndOfFrame();
			m_EffectAnimator.enabled = false;
        }

		public void PlayInteractAnimator()
		{
			// With no valid stored state nothing plays. The speed is reset to 1 in case it was
			// changed elsewhere.
			if (m_InteractAnimStateName != null)
			{
				m_InteractAnimator.enabled = true;
				m_InteractAnimator.speed = 1;
				m_InteractAnimator.Play(m_InteractAnimStateName);
			}
		}

		public void StopInteractAnimator()
		{
			// Unlike the effect, this rewinds and disables in the same call, with no end-of-frame
			// wait.
			m_InteractAnimator.Play(m_InteractAnimStateName, 0, 0);
			m_InteractAnimator.enabled = false;
		}

		IEnumerator StopInteractAnimatorCoroutine()
		{
			m_InteractAnimator.Play(m_InteractAnimStateName, 0, 0);
			yield return new WaitForEndOfFrame();
			m_InteractAnimator.enabled = false;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			Debug.Log("TInteractHintData OnPointerEnter");
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.5f, 1.5f, 1.5f);
				PlayInteractAnimator();
				StopEffectAnimator();
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Debug.Log("TInteractHintData OnPointerExit");
			// The icon stays enlarged and animating while TInteractManager has a
			// currentSecondInteractObjectManager.
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick
				&& null == TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager)
			{
				gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
				StopInteractAnimator();
				PlayEffectAnimator();
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}

			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				PlayEffectAnimatorOnce();
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
			{
				return;
			}

			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}

			// The release position is tested against the icon's rectangle with the UI camera.
			// Pressing on the icon and releasing outside it triggers nothing.
			if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), eventData.position, TMonoSingleton<TUIManager>.instance.uiCamera))
			{
				return;
			}

			if (triggerType == 0)
			{
				TMonoSingleton<TInteractManager>.instance.InteractAction();
            }
			else if (triggerType == 1)
			{
				TMonoSingleton<TInteractManager>.instance.ReserveAction();
			}
			else if (triggerType == 2)
			{
				TMonoSingleton<TInteractManager>.instance.BackpackAction();
			}
		}
	}
}
