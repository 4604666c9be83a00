/*
 * Drives the mouse cursor. It switches between a system texture cursor and an animated UI image
 * that follows the mouse, and it shows a separate click-feedback icon. Awake turns the inspector
 * list of CursorConfigurations into a map by CursorType, folding each entry's state list into a
 * bit mask. Each frame, Update raycasts from the mouse and takes a configuration from the hit
 * object's CursorConfigData, else from its tag via CursorTags, else from the UI set; it also posts
 * hover sounds when the hovered object changes. Clicks arrive through TEventManager and pick a
 * click configuration the same way. A non-mouse controller hides all cursor visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TOSSystem;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{

    /// <summary>
    /// One cursor look and the state values it serves; typesFlag is derived from types by
    /// CursorConfigurations.Init and is hidden in the inspector.
    /// </summary>
    [Serializable]
    public class CursorConfiguration
    {
        public CursorStateType[]  types;
        [HideInInspector]
        public int typesFlag;

        public Texture2D cursorTexture2D;
        public string animStateName;
    }

    [Serializable]
    public class CursorConfigurations
    {
        public CursorType cursorType;
        public CursorConfiguration[] cursors;
        /// <summary>
        /// Sets one bit per listed state value; types {0, 2} give 1 | 4 = 5. C# masks an int shift
        /// count to five bits, so a value of 32 wraps back to bit 0. InitData calls this before any
        /// lookup.
        /// </summary>
        public void Init()
        {
            for(int i=0;i<cursors.Length;i++)
            {
                cursors[i].typesFlag = 0;
                for(int j=0;j< cursors[i].types.Length;j++)
                {
                    cursors[i].typesFlag |= 1 << (int)(cursors[i].types[j]);
                }
            }
        }

        /// <summary>
        /// Returns the first entry sharing any bit with the mask, so entry order decides ties and
        /// multi-bit queries; returns null when nothing matches.
        /// </summary>
        public CursorConfiguration GetCursorConfigByStateType(int typesFlag)
        {
            for (int i = 0; i < cursors.Length; i++)
            {
                if ((cursors[i].typesFlag & typesFlag) != 0)
                {
                    return cursors[i];
                }
            }
            return null;
        }
    }
  
    public class TCursorManager : MonoBehaviour
    {
        /// <summary>
        /// Default cursor set per GameObject tag; tags not listed here fall back to the UI set.
        /// </summary>
        private static Dictionary<string, CursorType> CursorTags = new Dictionary<string, CursorType>(){
        { "UI", CursorType.UI},{"InteractObject", CursorType.NormalInteractObj},{"ShadowTransGate", CursorType.NormalInteractObj},
        { "ButtonController", CursorType.NormalInteractObj }, { "PuzzleInteractObject", CursorType.PuzzleInteractObj },
        { "Footprint", CursorType.Footprint } };

        // Library cursorLib.
        public List<CursorConfigurations> cursorLib = null;
        // A picture use to display the cursor.
        public GameObject target = null;

        // click icon target 
        public GameObject clickIconTarget = null;

        //  The current tip on the UI size of the Canvas.
        private Canvas uiCanvas = null;

        // Current cursor.
        private GameObject m_CurrentCursor = null;

        // The camera to capture changes in the position of the mouse to the UI interface.
        private Camera m_UICamera = null;

        // Current cursor type.
        private CursorType m_CurrentType;

        private string m_CurrentCursorName = string.Empty;

        private Dictionary<CursorType, CursorConfigurations> m_CursorMap = null;

        RectTransform cursorObj = null;
        private Canvas m_Canvas = null;
        AnimationState animState = null;

        private GameObject curInteractGameObject = null;
        private GameObject curSelectedGameObject = null;
        /// <summary>
        /// Two-phase flag for hiding the click icon: cleared when the icon starts, then set once
        /// its animator leaves BaseState.
        /// </summary>
        private bool delayCheck = false;

        private List<GameObject> curMouseOverGameObjects = new List<GameObject>();
        /// <summary>
        /// Added to the animated cursor's canvas-local position: one unit right and one unit down.
        /// </summary>
        private Vector2 UIOffset = new Vector2(1,-1);

        /// <summary>
        /// When false, Update skips the raycast and falls through to the UI default cursor.
        /// </summary>
        private bool enableCursorControl = true;

        public void MouseEnterEvent(GameObject gameObj)
        {
            // The Contains check keeps each object in the list at most once.
            if (!curMouseOverGameObjects.Contains(gameObj))
            {
                curMouseOverGameObjects.Add(gameObj);
            }
        }
        public void MouseExitEvent(GameObject gameObj)
        {
            if (curMouseOverGameObjects.Contains(gameObj))
            {
                curMouseOverGameObjects.Remove(gameObj);
            }
        }
        // Use this for initialization
        void Start()
        {
            uiCanvas = TUIManager.instance.canvas;
            // Registered here and removed in OnDestroy; the null check there allows for the event
            // manager being gone first.
            TEventManager.GetInstance().RegisterEventListener(TGameObjEventType.EventType_MouseLeftButtonClick, OnMouseClick);
        }

        void OnDestroy()
        {
            if(TEventManager.GetInstance())
            {
                TEventManager.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_MouseLeftButtonClick, OnMouseClick);
            }
        }
        void SetClickAnimCursor(string stateName)
        {
            // Returns early only when an input manager exists and reports a non-mouse controller;
            // with no input manager, the mouse path runs.
            if (TPrefabSingleton<TInputManager>.GetInstance() && !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
            {
                return;
            }
            if (!clickIconTarget)
            {
                return;
            }
            if (!clickIconTarget.activeSelf)
            {
                clickIconTarget.SetActive(true);
            }
            Animator anim = clickIconTarget.GetComponent<Animator>();
            if (anim != null)
            {
                // Avoids restarting an animation that is already in the requested state.
                if (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
                {
                    anim.Play(stateName);
                }
            }
            Vector3 mousePos = Input.mousePosition;
            Vector2 localPos;
            ScreenPointToLocalPointInRectangle(m_Canvas.GetComponent<RectTransform>(), mousePos, m_UICamera, out localPos);
            RectTransform clickIconRect = clickIconTarget.GetComponent<RectTransform>();
            Vector2 offset;
            // Shifts the icon left by half its width and up by half its height from the mouse
            // point; a 64x64 icon gets (-32, 32).
            offset.x = -clickIconRect.rect.width * 0.5f;
            offset.y = clickIconRect.rect.height * 0.5f;
            clickIconRect.localPosition = localPos + offset;
            // Restarts the cycle in Update that hides the icon once its animation returns to
            // BaseState.
            delayCheck = false;
        }
        

        void OnMouseClick(TGameObjEvent eventData)
        {
            if (TPrefabSingleton<TInputManager>.GetInstance() && !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
            {
                return;
            }
            // Handlers for this event type expect a MouseLeftButtonClickEvent; any other event
            // type makes the cast throw.
            MouseLeftButtonClickEvent eventHandle = (MouseLeftButtonClickEvent)eventData;
            if (eventHandle.hitGameObject != null)
            {
                // First Check the cursor set on the GameObject
                CursorConfigData data = eventHandle.hitGameObject.GetComponent<CursorConfigData>();
                CursorConfiguration cursorConfig = null;
                if (data != null)
                {
                    // Mask 5 holds bits 0 and 2, so entries listing state value 0 or 2 match; the
                    // tag defaults below use mask 4, bit 2 only.
                    cursorConfig = data.GetCursorConfigByStateType(5);
                }
                bool showAnim = false;
                if (cursorConfig == null)
                {
                    // Use default setting
                    string tagname = eventHandle.hitGameObject.tag;
                    if (CursorTags.ContainsKey(tagname))
                    {
                        // The map indexer throws KeyNotFoundException if cursorLib has no set for
                        // that CursorType, so each type in CursorTags, and UI, needs a set.
                        cursorConfig = m_CursorMap[CursorTags[tagname]].GetCursorConfigByStateType(4);
                    }
                    else
                    {
                        cursorConfig = m_CursorMap[CursorType.UI].GetCursorConfigByStateType(4);
                        // Only objects whose tag is not in CursorTags get the click-icon
                        // animation.
                        showAnim = true;
                    }
                }
                // If showAnim is set and the chosen entry has an animation name, the click icon
                // plays at the mouse; otherwise the cursor itself switches to the click entry.
                if (showAnim && cursorConfig.animStateName.Length > 0)
                {
                    SetClickAnimCursor(cursorConfig.animStateName);
                }
                else
                {
                    SetCursor(cursorConfig);
                    // call cursor controller control function
                    UpdateUICursor();
                }
               
                // check audio config
                AudioEffectData audioHandle = eventHandle.hitGameObject.GetComponent<AudioEffectData>();
                if (audioHandle != null)
                {
                    // Mask 16 is bit 4.
                    AudioConfigData audioData = audioHandle.GetAudioConfigData(16);
                    if (audioData != null && !string.IsNullOrEmpty(audioData.soundEventName) && audioData.soundObject != null)
                    {
                        AkSoundEngine.PostEvent(audioData.soundEventName, audioData.soundObject);
                    }
                }
            }
        }

        // Use this for initialization
        void Awake()
        {
            // Canvas and camera must be cached here because SetCursor(CursorType.UI) below, and
            // UpdateUICursor, depend on them.
            m_Canvas = TUIManager.instance.canvas;
   
            if (null == m_Canvas)
            {
                Debug.LogError("Canvas is null");
            }

            if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                // For overlay canvases this camera is unused, since the conversion helper passes
                // null in that mode.
                m_UICamera = Camera.main;
            }
            else
            {
                m_UICamera = m_Canvas.worldCamera;
            }

            target.gameObject.SetActive(false);
            if (clickIconTarget)
            {
                clickIconTarget.gameObject.SetActive(false);
            }
            InitData();
            // Needs a UI set in cursorLib, or the map lookup throws.
            SetCursor(CursorType.UI);
            // Set after SetCursor, so a texture default stays hidden until the next Update's
            // SetCursor sees the cursor hidden and shows it again.
            Cursor.visible = false;
        }

        public void SetCurInteractObject(GameObject curObject)
        {
            curInteractGameObject = curObject;
        }

        public void EnableCusorControl(bool enabled)
        {
            enableCursorControl = enabled;
        }
        /// <summary>
        /// A null config, or one with neither texture nor animation name, leaves the current cursor
        /// unchanged; a texture wins over an animation.
        /// </summary>
        void SetCursor(CursorConfiguration cursorConfig)
        {
            if (TPrefabSingleton<TInputManager>.GetInstance() && !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
            {
                return;
            }
            if(cursorConfig!=null)
            {
                if(cursorConfig.cursorTexture2D!=null)
                {
                    SetTextureCursor(cursorConfig.cursorTexture2D);
                }
                else if (cursorConfig.animStateName.Length > 0)
                {
                    SetAnimationCursor(cursorConfig.animStateName);
                }
            }
        }

        void SetCursor(CursorType type)
        {
            // Mask 1 selects entries listing state value 0.
            SetCursor(m_CursorMap[type].GetCursorConfigByStateType(1));
        }

        void SetAnimationCursor(string stateName)
        {
            if (!target.gameObject.activeSelf)
            {
                target.gameObject.SetActive(true);
            }
            Animator anim = target.GetComponent<Animator>();
            if (anim)
            {
                if (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
                {
                    anim.Play(stateName);
                }
            }
            
            // The animated image replaces the system cursor, so the system cursor is hidden.
            Cursor.visible = false;
        }

        void SetTextureCursor(Texture2D curTexture)
        {
            target.gameObject.SetActive(false);
            animState = null;
            Vector2 hotSpot;
            hotSpot.x = curTexture.width*0.5f;
            hotSpot.y = curTexture.height*0.5f;
            // Hot spot is the texture centre; a 32x32 texture gives (16,16). ForceSoftware has
            // Unity draw the cursor itself.
            Cursor.SetCursor(curTexture, hotSpot, CursorMode.ForceSoftware);
            if(!Cursor.visible)
            {
                Cursor.visible = true;
            }
        }
        void SetCursor(string tagname)
        {
            // Same tag fallback rule as Update and OnMouseClick: unlisted tags use the UI set.
            if (CursorTags.ContainsKey(tagname))
            {
                SetCursor(CursorTags[tagname]);
            }
            else
            {
                SetCursor(CursorType.UI);
            }
        }
        public void InitData()
        {
            // Rebuilt on each call; Dictionary.Add throws if two sets in cursorLib share a
            // CursorType.
            m_CursorMap = new Dictionary<CursorType, CursorConfigurations>();
            foreach (CursorConfigurations cursorConfigs in cursorLib)
            {
                cursorConfigs.Init();
                m_CursorMap.Add(cursorConfigs.cursorType, cursorConfigs);
            }
        }
        // Update is called once per frame
        void Update()
        {
            // With a non-mouse controller, all cursor visuals are hidden and the frame ends before
            // any raycast or cursor switch.
            if (TPrefabSingleton<TInputManager>.GetInstance() && !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
            {
                if(target&&target.gameObject.activeSelf)
                {
                    target.gameObject.SetActive(false);
                }
                if(clickIconTarget && clickIconTarget.gameObject.activeSelf)
                {
                    clickIconTarget.gameObject.SetActive(false);
                }
                if(Cursor.visible)
                {
                    Cursor.visible = false;
                }
                return;
            }
            // tackle click icon animation
            if(clickIconTarget && clickIconTarget.activeSelf)
            {
                Animator anim = clickIconTarget.gameObject.GetComponent<Animator>();
                if (anim)
                {
                    AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                    bool isBaseState = stateInfo.IsName("BaseState");
                    if (!delayCheck)
                    {
                        if (!isBaseState)
                        {
                            delayCheck = true;
                        }
                    }
                    else if (isBaseState)
                    {
                        clickIconTarget.SetActive(false);
                    }
                }
            }
            // tackle click animation
            if (target.gameObject.activeSelf)
            {
                Animator anim = target.gameObject.GetComponent<Animator>();
                if(anim)
                {
                    AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                    // While the cursor image plays a non-looping state other than BaseState, it
                    // keeps following the mouse but is not switched, so the one-shot animation can
                    // finish.
                    if (!stateInfo.IsName("BaseState") && !stateInfo.loop)
                    {
                        UpdateUICursor();
                        return;
                    }
                }
            }


            // we mustn't process mouse cursor over UI
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // Get a ray from the Camera through the mouse clicked position
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            CursorConfiguration cursorConfig = null;
            // Determine whether the ray hits an object, up to the maximum distance ray
            if (enableCursorControl && Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, TPrefabSingleton<TInputManager>.instance.raycastLayerMask) && hit.collider.gameObject != null)
            {
                // First Check the cursor set on the collider
                CursorConfigData data = hit.collider.gameObject.GetComponent<CursorConfigData>();
                CursorStateType typeState = CursorStateType.Normal;
                // The object set through SetCurInteractObject uses the Interact state; its value
                // becomes bit 1 << value in the lookup mask.
                if (hit.collider.gameObject == curInteractGameObject)
                {
                    typeState = CursorStateType.Interact;
                }
                if (data != null)
                {
                    cursorConfig = data.GetCursorConfigByStateType(1 << (int)typeState); ;
                }
                if (cursorConfig==null)
                {
                    // Use default setting
                    string tagname = hit.collider.gameObject.tag;
                    if (CursorTags.ContainsKey(tagname))
                    {
                        cursorConfig = m_CursorMap[CursorTags[tagname]].GetCursorConfigByStateType(1 << (int)typeState); ;
                    }
                    else
                    {
                        cursorConfig = m_CursorMap[CursorType.UI].GetCursorConfigByStateType(1 << (int)typeState); ;
                    }
                }
                // check audio config
                if (curSelectedGameObject != hit.collider.gameObject)
                {
                    bool hasSound = false;
                    AudioEffectData audioHandle = hit.collider.gameObject.GetComponent<AudioEffectData>();
                    if (audioHandle != null)
                    {
                        // The mask is 1 for state value 0 and 4 for any other state.
                        int typeFlag = (1 << ((int)typeState == 0 ? 0 : 2));
                        AudioConfigData audioData = audioHandle.GetAudioConfigData(typeFlag);
                        if (audioData != null && !string.IsNullOrEmpty(audioData.soundEventName) && audioData.soundObject != null)
                        {
                            AkSoundEngine.PostEvent(audioData.soundEventName, audioData.soundObject);
                            hasSound = true;
                        }
                    }
                    // no sound event play mute sound event
                    if (!hasSound && curSelectedGameObject!=null)
                    {
                        audioHandle = curSelectedGameObject.GetComponent<AudioEffectData>();
                        if (audioHandle != null)
                        {
                            int typeFlag = 0;
                            if (curSelectedGameObject == curInteractGameObject)
                            {
                                typeFlag = 8;
                            }
                            else
                            {
                                typeFlag = 2;
                            }
                            AudioConfigData audioData = audioHandle.GetAudioConfigData(typeFlag);
                            if (audioData != null && !string.IsNullOrEmpty(audioData.soundEventName) && audioData.soundObject != null)
                            {
                                AkSoundEngine.PostEvent(audioData.soundEventName, audioData.soundObject);
                            }
                        }
                    }
                    // Only updated on a hit, so moving onto empty space and back onto the same
                    // object plays no sound.
                    curSelectedGameObject = hit.collider.gameObject;
                }
            }
            // A miss, disabled cursor control, or no matching entry all fall back to the UI set's
            // state-0 entry.
            if(cursorConfig == null)
            {
                cursorConfig = m_CursorMap[CursorType.UI].GetCursorConfigByStateType(1);
            }
            SetCursor(cursorConfig);
            UpdateUICursor();
        }

        void UpdateUICursor()
        {
            // Only the animated image is moved; a texture cursor is drawn by the system at the
            // mouse position.
            if (target.activeSelf)
            {
                // Get the mouse position
                Vector3 mousePos = Input.mousePosition;

                // Convert the position of the mouse to the coordinates of UGUI
                Vector2 localPos;

                ScreenPointToLocalPointInRectangle(m_Canvas.GetComponent<RectTransform>(), mousePos, m_UICamera, out localPos);

                target.GetComponent<RectTransform>().localPosition = localPos + UIOffset;
            }
        }

        /// <summary>
        /// This parameter is equivalent to the shear plate rect screen space coordinates converted to local coordinates in a center coordinate system
        /// </summary>
        /// <param name="rect">RectTransform panel size</param>
        /// <param name="screenPoint">Screen space coordinates </param>
        /// <param name="cam">Camera</param>
        /// <param name="localPoint">Local coordinate</param>
        void ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Overlay canvases require a null camera, so cam is only passed for other render
            // modes.
            if(m_Canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out localPoint);
            }
        }
    }

}
