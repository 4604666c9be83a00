/*
 * Positions and dresses pooled UI button hints so they follow world objects on the UI manager's
 * canvas. Awake builds a lookup from hint type to an index into the inspector-filled iconData
 * array, then lets the base pool initialize. Start caches the canvas and loads the four
 * face-button sprites. ShowObject only acts on a hint already tracked in the inherited
 * usedHintTransDataMap: it activates the hint, sets its icon, animator state and face-button
 * sprite, and places it at once. Update then re-projects every tracked hint each frame so it stays
 * over its world transform.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Common
{
    public class TButtonHintsManager : TUIHintsPool
    {
        Sprite xButtonImage = null;
        Sprite yButtonImage = null;
        Sprite aButtonImage = null;
        Sprite bButtonImage = null;
        public ButtonHintIconData[] iconData;
        /// <summary>
        /// Filled in Awake; Dictionary.Add throws if two iconData entries share an iconType, so
        /// each type may appear only once.
        /// </summary>
        Dictionary<ButtonHintType, int> mapIconIndex = new Dictionary<ButtonHintType, int>();
        private Canvas canvas;
        private RectTransform canvasRect;
        protected override void Awake()
        {
            // Runs before base.Awake so the index map already exists during any setup the base
            // pool does.
            for(int i = 0; i < iconData.Length; i++)
            {
                mapIconIndex.Add(iconData[i].iconType, i);
            }
            base.Awake();
        }

        // Use this for initialization
        protected void Start()
        {
            // Looked up in Start rather than Awake, so the UI manager singleton has had its own
            // Awake to set its canvas.
            canvas = TMonoSingleton<TUIManager>.GetInstance().canvas;
            canvasRect = canvas.GetComponent<RectTransform>();

            xButtonImage = Resources.Load<Sprite>("UI/Button_X");
            yButtonImage = Resources.Load<Sprite>("UI/Button_Y");
            aButtonImage = Resources.Load<Sprite>("UI/Button_A");
            bButtonImage = Resources.Load<Sprite>("UI/Button_B");
        }
        void Update()
        {
            var iter = usedHintTransDataMap.GetEnumerator();
            while (iter.MoveNext())
            {
                HintTransData data = iter.Current.Value;
                if (data.hintRectTrans != null)
                {
                    Vector2 localPos;
                    // Projects the world transform through the main camera to screen pixels before
                    // converting to canvas-local space.
                    Vector2 screenPosition = Camera.main.WorldToScreenPoint(data.hintTrans.position);
                    // Overlay canvases need a null camera for the screen-to-local conversion;
                    // other render modes need the canvas camera, or the hint lands in the wrong
                    // place.
                    if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, canvas.worldCamera, out localPos);
                    }
                    else
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, null, out localPos);
                    }
                    data.hintRectTrans.localPosition = localPos;
                }
            }
        }
        public void ShowObject(GameObject buttonHint, Component hintCtrl, ButtonHintType type, JoystickKeyType keyType)
        {
            if (!buttonHint)
            {
                return;
            }
            HintTransData data;
            // The lookup key is the GameObject's instance ID, so only hints the pool has already
            // registered are shown; other objects are left untouched.
            if (usedHintTransDataMap.TryGetValue(buttonHint.GetInstanceID(), out data))
            {
                buttonHint.SetActive(true);
                int index;
                // A type with no iconData entry leaves the hint active but skips both dressing and
                // positioning.
                if (mapIconIndex.TryGetValue(type, out index))
                {
                    TButtonHintData typeData = buttonHint.GetComponent<TButtonHintData>();
                    if (typeData)
                    {
                        typeData.SetButtonImage(iconData[index].iconSprite);
                        typeData.SetButtonAnimatorState(iconData[index].iconAnimName);
                        switch (keyType)
                        {
                            case JoystickKeyType.KeyA:
                                typeData.SetJoystickImage(aButtonImage);
                                break;
                            case JoystickKeyType.KeyX:
                                typeData.SetJoystickImage(xButtonImage);
                                break;
                            case JoystickKeyType.KeyY:
                                typeData.SetJoystickImage(yButtonImage);
                                break;
                            // Any key type other than A, X or Y, including B itself, gets the B
                            // sprite.
                            default:
                                typeData.SetJoystickImage(bButtonImage);
                                break;
                        }
                        typeData.buttonHintController = hintCtrl;
                        typeData.Reset();

                    }
                    // Placing the hint here puts it in position on the frame it is shown instead
                    // of on the next Update; canvas is still null if this runs before Start.
                    if (canvas && data.hintRectTrans != null)
                    {
                        Vector2 localPos;
                        Vector2 screenPosition = Camera.main.WorldToScreenPoint(data.hintTrans.position);
                        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                        {
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, canvas.worldCamera, out localPos);
                        }
                        else
                        {
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, null, out localPos);
                        }
                        data.hintRectTrans.localPosition = localPos;
                    }
                }
            }
        }
    }

}
