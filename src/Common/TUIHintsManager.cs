/*
 * Adds icon setup and screen tracking to the pooled hint objects. Awake maps each UIHintType to
 * its index in iconData before the base pool allocates, and Start caches the UI manager's canvas.
 * Each LateUpdate moves every in-use hint to the canvas-local point of its tracked world
 * Transform, as seen by the main camera. ShowObject activates a hint handed out by RequestObject,
 * sets up its icon animation and places it at once with the same conversion.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// One inspector entry linking a hint type to the animator state its icon plays.
    /// </summary>
    [System.Serializable]
    public class UIHintIconData
    {
        public UIHintType iconType;

        public string iconAnimState;
    }

    // 已经知道对象可以提示，只在某些条件下才显示
    // 用于负责提示的对象池
    public class TUIHintsManager : TUIHintsPool
    {
        public UIHintIconData[] iconData;

        /// <summary>
        /// Built with Add, which throws on a repeated key, so each iconType may appear only once in
        /// iconData.
        /// </summary>
        private Dictionary<UIHintType, int> mapIconIndex = new Dictionary<UIHintType, int>();

        private Canvas canvas;

        private RectTransform canvasRect;

        protected override void Awake()
        {
            // Runs before base.Awake, so the map is complete before the pool creates its objects;
            // iconData must be assigned.
            for (int i = 0; i < iconData.Length; i++)
            {
                mapIconIndex.Add(iconData[i].iconType, i);
            }

            base.Awake();
        }

        protected void Start()
        {
            // canvas stays null until Start, and ShowObject returns early until then.
            canvas = TMonoSingleton<TUIManager>.GetInstance().canvas;
            canvasRect = canvas.GetComponent<RectTransform>();
        }

        void UpdateHintPos()
        {
            foreach (var item in usedHintTransDataMap)
            {
                var hintTransData = item.Value;
                if (hintTransData.hintRectTrans != null)
                {
                    // The world position becomes pixel coordinates and then a point local to the
                    // canvas rect. Overlay canvases pass a null camera, and other modes pass the
                    // canvas's worldCamera.
                    var target = Camera.main.WorldToScreenPoint(hintTransData.hintTrans.position);
                    Vector2 pos;
                    if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, target, null, out pos);
                    }
                    else
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, target, canvas.worldCamera, out pos);
                    }
                    hintTransData.hintRectTrans.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Runs after every Update, so hints follow positions that changed this frame.
        /// </summary>
        void LateUpdate()
        {
            UpdateHintPos();
        }

        /// <summary>
        /// offset is the anchored position of the "Icon" child, and RectWidth is used for both
        /// width and height of the hint.
        /// </summary>
        public void ShowObject(GameObject uiHint, UIHintType type, Vector2 offset, float RectWidth)
        {
            if (!uiHint || !canvas)
            {
                return;
            }

            HintTransData data;
            // Looked up by instance ID, so objects not handed out by RequestObject, or already
            // freed, are ignored.
            if (usedHintTransDataMap.TryGetValue(uiHint.GetInstanceID(), out data))
            {
                uiHint.SetActive(true);

                int index;
                // Types missing from iconData, or with an empty animation state, skip the icon
                // setup, but the hint is still activated and placed.
                if (mapIconIndex.TryGetValue(type, out index))
                {
                    if (!string.IsNullOrEmpty(iconData[index].iconAnimState))
                    {
                        // Expects a child named "Icon" with an Animator on it or below it.
                        RectTransform icon = uiHint.transform.Find("Icon").GetComponent<RectTransform>();
                        icon.anchoredPosition = offset;
                        // Example: RectWidth 64 sets sizeDelta to (64, 64).
                        uiHint.GetComponent<RectTransform>().sizeDelta = new Vector2(RectWidth, RectWidth);
                        Animator anim = icon.GetComponentInChildren<Animator>();
                        anim.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        if(iconData[index].iconAnimState != null)
                        {
                            // Play is called only when layer 0 is not already in that state, so
                            // showing the hint again does not restart its animation.
                            if (!anim.GetCurrentAnimatorStateInfo(0).IsName(iconData[index].iconAnimState))
                            {
                                anim.Play(iconData[index].iconAnimState);
                            }
                            else
                            {
                                Debug.LogError(iconData[index].iconAnimState + "不存在");
                            }
                        }
                    }
                }

                // Placed here at once so the hint appears in the right spot before the next
                // LateUpdate.
                if (canvas && data.hintRectTrans != null)
                {
                    Vector2 pos;
                    var target = Camera.main.WorldToScreenPoint(data.hintTrans.position);
                    if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, target, null, out pos);
                    }
                    else
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, target, canvas.worldCamera, out pos);
                    }
                    data.hintRectTrans.localPosition = pos;
                }
            }
        }
    }
}
