/*
 * Tracks an interactable scene object, drives its hint visuals and passes interaction calls on to
 * optional trigger components on the same object. The interactable property is the master gate.
 * Turning it off disables the collider and forces the highlight, attention hint and interact hint
 * off. The requested states stay in private fields, so turning it back on restores them. Awake
 * caches the sibling controllers and seeds those fields, and Start applies interactableState
 * through the setter. OnEnable and OnDisable keep a static list of enabled instances, which other
 * code reads through GetInterableObjectList.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class InteractObjectEx : MonoBehaviour
    {
        #region Event
        public GameObject interactTrigger;

        #endregion

        #region attribute
        public GameObject artGameObject;            // just game graphic
        public BoxCollider joystickBoxCollider;      // collide for joystick
        public bool enableRMouseClickExit;              // enable mouse right button click exit
        public bool enableAutoExit = false;             // enable auto exit interaction
        public bool interactableState = true;
        public bool holdInteractHint;                 // hold Interact Hint, don't be controlled 
        public bool showByToggle = false;               // do not contorl by showAttenionHint, OnShowByToggle controls instead

        /// <summary>
        /// Set only by showAttentionHintByToggle and read when showInteractHint is assigned, so a
        /// change here takes effect at the next assignment.
        /// </summary>
        private bool m_OnShowByToggle;
        private bool _showInteractHint = false;

        /// <summary>
        /// The stored value always records the request; the interact hint controller shows it only
        /// while interactable is true.
        /// </summary>
        public bool showInteractHint
        {
            get
            {
                return _showInteractHint;
            }
            set
            {
                if (interactHintController)
                {
                    // Example: value true with interactable false gives expHint false, and the
                    // controller is written only when its value differs.
                    bool expHint = interactable ? value : false;
                    if (interactHintController.showHint != expHint)
                    {
                        interactHintController.showHint = expHint;
                    }
                }

                _showInteractHint = value;
                // In toggle mode the attention hint shows the opposite of the interact hint. With
                // the toggle flag on, value true hides the attention hint and false shows it; with
                // the flag off it stays hidden.
                if (showByToggle == true)
                {
                    if (m_OnShowByToggle == true)
                    {
                        if (uiHintController)
                        {
                            uiHintController.showHint = !value;
                        }
                    }
                    else
                    {
                        if (uiHintController)
                        {
                            uiHintController.showHint = false;
                        }
                    }
                }
            }
        }

        public bool activeInteractHint
        {
            get
            {
                if (interactHintController)
                {
                    return interactHintController.enableHintController;
                }

                return false;
            }
            set
            {
                if (interactHintController)
                {
                    interactHintController.enableHintController = value;
                }
            }
        }

        /// <summary>
        /// Uses the attention icon when a UIHintController is present and the art object's
        /// highlight otherwise; the getter reports what is shown, not a stored request.
        /// </summary>
        public bool showAttentionHint
        {
            get
            {   
                if(uiHintController)
                {
                    return uiHintController.showHint;
                }   // attention icon
                else
                {
                    return GetHighLight();
                }    // high light effect
            }
            set
            {
                // In toggle mode this setter is ignored, because showInteractHint drives the
                // attention icon instead.
                if (showByToggle == false)
                {
                    if (uiHintController)
                    {
                        uiHintController.showHint = value;
                    }  // attention icon
                    else
                    {
                        SetHighLight(value);
                    }  // high light effect
                }
            }
        }

        public void showAttentionHintByToggle(bool ashowAttentionHint)
        {
            m_OnShowByToggle = ashowAttentionHint;
        }

        /// <summary>
        /// With an attention icon the getter returns the stored request, which can be true while
        /// the controller is held off because interactable is false.
        /// </summary>
        public bool activeAttentionHint
        {
            get
            {
                if (uiHintController)
                {
                    return _enableHintController;
                }   // attention icon
                else
                {
                    return CheckHighLightObjectActive();
                }     // high light effect
            }
            set
            {
                if (uiHintController)  // attention icon          
                {
                    _enableHintController = value;
                    // Example: value true while not interactable stores true but leaves the
                    // controller disabled; setting interactable to true later applies the stored
                    // true.
                    uiHintController.enableHintController = (interactable ? _enableHintController : false);
                }
                else               // high light effect
                {
                    ActiveHighLightObject(value);
                }
            }
        }
        #endregion

        #region logic method

        #region IInteractive methods

        /// <summary>
        /// Requested highlight-object state, kept apart from what the controller shows so the
        /// interactable setter can restore it.
        /// </summary>
        private bool activeHighLightObject = true;

        public void SetHighLight(bool highlight)
        {
            if (highLightController)
            {
                highLightController.highlight = highlight;
            }
        }

        public bool GetHighLight()
        {
            if (highLightController)
            {
                return highLightController.highlight;
            }

            return false;
        }

        public void ActiveHighLightObject(bool bActive)
        {
            activeHighLightObject = bActive;
            if (highLightController)
            {
                highLightController.EnableHighLightObject(interactable ? bActive : false);
            }
        }

        public bool CheckHighLightObjectActive()
        {
            return activeHighLightObject;
        }

        #endregion
        
        #endregion

        #region Event
        private StartInteractTrigger startInteractTrigger;
        private EnterInteractObjTrigger enterInteractObjTrigger;
        private ExitInteractObjTrigger exitInteractObjTrigger;

        /// <summary>
        /// Each of these three methods passes the call to the matching trigger component cached in
        /// Awake and does nothing when that component is absent.
        /// </summary>
        public void StartInteract()
        {
            if (startInteractTrigger != null)
            {
                startInteractTrigger.SendEvent();
            }
        }

        public void EnterInteractObject()
        {
            if (enterInteractObjTrigger != null)
            {
                enterInteractObjTrigger.SendEvent();
            }
        }

        public void ExitInteractObject()
        {
            if (exitInteractObjTrigger != null)
            {
                exitInteractObjTrigger.SendEvent();
            }
        }
        #endregion

        #region Unity3D methods

        private HighlightController highLightController;
        private UIHintController uiHintController;
        private InteractHintController interactHintController;

        private bool _enableHintController = true;
        [Header("Interaction CD")]
        public float boxCollideExpand = 0.3f;

        public Vector3 highLightObjPos
        {
            get
            {
                return this.transform.position;
            }
        }
        
        private bool _interactable = true;
        
        public bool interactable
        {
            get
            {
                return _interactable;
            }
            set
            {
                // Runs only on a real change, so assigning the current value has no effect, as
                // happens in Start when interactableState is true.
                if (_interactable != value)
                {
                    // enable collider 
                    Collider collider = GetComponent<Collider>();
                    if(collider != null )
                    {
                        collider.enabled = value;
                    }

                    // disable high light
                    if (highLightController != null)
                    {
                        // Re-enabling restores each stored request rather than forcing the hints
                        // on.
                        highLightController.EnableHighLightObject(value ? activeHighLightObject : false);
                    }

                    // disable attention hint
                    if (uiHintController != null)
                    {
                        uiHintController.enableHintController = value ? _enableHintController : false;     
                    }

                    // disable invite hint
                    if (interactHintController != null)
                    {
                        interactHintController.showHint = value ? _showInteractHint : false;
                    }

                    _interactable = value;
                    // interactableState mirrors the current value so the serialized field stays in
                    // step with changes made from code.
                    interactableState = value;
                }
            }
        }
        
        /// <summary>
        /// Shared by every instance; GetInterableObjectList hands out this same list, so callers
        /// see later additions and removals.
        /// </summary>
        static readonly List<InteractObjectEx> interactObjects = new List<InteractObjectEx>();
        /// <summary>
        /// Gets the interable object list.
        /// </summary>
        public static System.Collections.Generic.List<InteractObjectEx> GetInterableObjectList()
        {
            return interactObjects;
        }

        static private void AddInteractObject(InteractObjectEx obj)
        {
            // A linear scan keeps each instance in the list at most once.
            var node = interactObjects.GetEnumerator();
            while (node.MoveNext())
            {
                if (node.Current == obj)
                {
                    return;
                }
            } 

            interactObjects.Add(obj);
        }

        static private void RemoveInteractObject(InteractObjectEx obj)
        {
            // List.Remove does nothing when the instance is absent.
            interactObjects.Remove(obj);
        }

        private bool isForPuzzle;
        // Use this for initialization
        void Awake()
        {
            if (artGameObject != null)
            {
                // The highlight controller is looked up on the art object, not on this object, so
                // without artGameObject the highlight calls do nothing.
                highLightController = artGameObject.GetComponent<HighlightController>();
            }
            uiHintController = GetComponent<UIHintController>();
            if(uiHintController)
            {
                // Seeds the stored attention request from the controller's initial setting, so the
                // first interactable change restores that setting.
                _enableHintController = uiHintController.enableHintController;
            }

            interactHintController = GetComponent<InteractHintController>();
            if (interactHintController)
            {
                // The interact hint starts hidden and its stored request starts false, so it
                // appears only after showInteractHint is set.
                interactHintController.showHint = false;
            }

            _showInteractHint = false;

            startInteractTrigger = GetComponent<StartInteractTrigger>();
            enterInteractObjTrigger = GetComponent<EnterInteractObjTrigger>();
            exitInteractObjTrigger = GetComponent<ExitInteractObjTrigger>();

            if(this.gameObject.CompareTag("PuzzleInteractObject")){
                isForPuzzle = true;
            }else{
                isForPuzzle = false;
            }

        }

        // Use this for initialization
        void Start()
        {
            // Applies the serialized value through the setter; because _interactable starts true,
            // only a false value changes anything here.
            interactable = interactableState;
        }

        void OnEnable()
        {
            // Registration follows the enable state, so disabling an object drops it from the
            // shared list.
            AddInteractObject(this);
        }

        void OnDisable()
        {
            RemoveInteractObject(this);
        }

        #endregion
    }

}
