/*
 * Serializable entry pairing a button hint kind with its sprite and animation state name.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Common
{
    [Serializable]
    public class ButtonHintIconData
    {
        public ButtonHintType iconType;
        public Sprite iconSprite;
        public string iconAnimName;
    }
}
