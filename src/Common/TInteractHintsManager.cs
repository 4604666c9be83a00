/*
 * Positions and configures pooled interaction hint objects on the UI canvas. Awake builds a lookup
 * from hint type to its index in iconData before the base pool's Awake runs, and Start caches the
 * UI manager's canvas and loads four button sprites. Each frame, Update projects each in-use
 * hint's world anchor to screen space and then into canvas-local coordinates. ShowObject sets a
 * hint's icon, animation and button prompt and places it the same way, while FreezeObject pauses
 * or resumes its animator; both act only on hints in the base pool's used map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class TInteractHintsManager : TUIHintsPool
	{
		private Sprite xButtonImage;
		private Sprite yButtonImage;
		private Sprite aButtonImage;
		private Sprite bButtonImage;
		public InteractHintIconData[] iconData;
		private Canvas canvas;
		private RectTransform canvasRect;
		/// <summary>
		/// Keyed by iconType, so each type may appear only once in iconData; Dictionary.Add throws
		/// on a duplicate.
		/// </summary>
		private Dictionary<InteractHintType, int> mapIconIndex = new Dictionary<InteractHintType, int>();
		 protected override void Awake()
		{
			for (int i = 0; i < this.iconData.Length; i++)
			{
				this.mapIconIndex.Add(this.iconData[i].iconType, i);
			}
			base.Awake();
		}
		 protected void Start()
		{
			this.canvas = TMonoSingleton<TUIManager>.GetInstance().canvas;
			this.canvasRect = ((Component)this.canvas).GetComponent<RectTransform>();
			this.xButtonImage = Resources.Load<Sprite>("UI/Button_X");
			this.yButtonImage = Resources.Load<Sprite>("UI/Button_Y");
			this.aButtonImage = Resources.Load<Sprite>("UI/Button_A");
			this.bButtonImage = Resources.Load<Sprite>("UI/Button_B");
		}
		private void Update()
		{
			Dictionary<int, TUIHintsPool.HintTransData>.Enumerator enumerator = this.usedHintTransDataMap.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TUIHintsPool.HintTransData value = enumerator.Current.Value;
				if (value.hintRectTrans != null)
				{
					 Vector2 screenPos = Camera.main.WorldToScreenPoint(value.hintTrans.position);
					 Vector2 localPos;
					// Overlay canvases convert with a null camera; other render modes need the
					// canvas's world camera.
					if (this.canvas.renderMode != RenderMode.ScreenSpaceOverlay)
					{
						RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRect, screenPos, this.canvas.worldCamera, out localPos);
					}
					else
					{
						RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRect, screenPos, null, out localPos);
					}
					// The Vector2 becomes a Vector3 with z set to 0.
					value.hintRectTrans.localPosition = localPos;
				}
			}
		}
		 public void FreezeObject(GameObject interactHint, InteractHintType type, bool isFreeze)
		{
			if (!interactHint)
			{
				return;
			}
			 TUIHintsPool.HintTransData value;
			if (this.usedHintTransDataMap.TryGetValue(interactHint.GetInstanceID(), out value))
			{
				 int num;
				// Inactive hints and types missing from iconData are left untouched; speed 0 halts
				// the animation and 1 resumes it.
				if (interactHint.activeSelf && this.mapIconIndex.TryGetValue(type, out num))
				{
					 TInteractHintData component = interactHint.GetComponent<TInteractHintData>();
					if (component)
					{
						component.interactAnimator.speed = (float)(isFreeze ? 0 : 1);
					}
				}
				return;
			}
			// Reached only when the hint is not in the used map.
			Debug.LogError(interactHint.name + "active is false");
		}
		 public void ShowObject(GameObject interactHint, InteractHintType type, int joystickType = 0)
		{
			if (!interactHint)
			{
				return;
			}
			 TUIHintsPool.HintTransData value;
			if (this.usedHintTransDataMap.TryGetValue(interactHint.GetInstanceID(), out value))
			{
				interactHint.SetActive(true);
				 int num;
				if (this.mapIconIndex.TryGetValue(type, out num))
				{
					 TInteractHintData component = interactHint.GetComponent<TInteractHintData>();
					if (component)
					{
						component.SetInteractImage(this.iconData[num].iconSprite);
						component.SetInteractAnimatorState(this.iconData[num].iconAnimationName);
						// With joystickType 0, Bag shows the Y sprite with triggerType 2 and other
						// types show A with 0; any other joystickType, for example 1, shows X with
						// 1.
						if (joystickType == 0)
						{
							if (type == InteractHintType.Bag)
							{
								component.SetJoystickImage(this.yButtonImage);
								component.triggerType = 2;
							}
							else
							{
								component.SetJoystickImage(this.aButtonImage);
								component.triggerType = 0;
							}
						}
						else
						{
							component.SetJoystickImage(this.xButtonImage);
							component.triggerType = 1;
						}
					}
					// The canvas is null until Start runs, so placement is skipped before then and
					// left to Update.
					if (this.canvas && value.hintRectTrans != null)
					{
						 Vector2 screenPos = Camera.main.WorldToScreenPoint(value.hintTrans.position);
						 Vector2 localPos;
						if (this.canvas.renderMode != RenderMode.ScreenSpaceOverlay)
						{
							RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRect, screenPos, this.canvas.worldCamera, out localPos);
						}
						else
						{
							RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRect, screenPos, null, out localPos);
						}
						value.hintRectTrans.localPosition = localPos;
					}
				}
			}
		}
	}
}
