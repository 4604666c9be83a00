/*
 * Adds an effect cone angle to the base waypoints and converts it at Start to the cosine of its
 * half angle.
 */
using System;
using UnityEngine;
using RootMotion.FinalIK;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class NarrowPathWayPoints : BasePathWayPoints
    {
        public float effectAngle = 120.0f;

        private float _cosHalfEffAngle = 0.0f;
        public float cosHalfEffAngle
        {
            get
            {
                return _cosHalfEffAngle;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Example: 120 degrees gives cos(60°) = 0.5; the value is 0 until Start runs.
            _cosHalfEffAngle = (float)Math.Cos(effectAngle * 0.5f * Mathf.Deg2Rad);
        }
    }
}
