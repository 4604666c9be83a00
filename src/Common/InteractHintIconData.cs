/*
 * Serializable record, editable in the Inspector, that pairs an interact-hint type with its icon
 * sprite and animation name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Common
{
	[Serializable]
	public class InteractHintIconData
	{
		public InteractHintType iconType;
		public Sprite iconSprite;
		public string iconAnimationName;
	}
}
