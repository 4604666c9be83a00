/*
 * Turns the object about one local axis relative to its rotation at Start, either by a set angle
 * at a fixed speed or by a decaying back-and-forth shake. Both run as coroutines that rewrite
 * transform.rotation each frame from orgRotate and the shared curAngle, so a shake swings around
 * the angle left by the last rotation. CheckRotateState and CheckShakeState report whether each is
 * still running.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class RotateController:MonoBehaviour
    {
        public RotateType rotateType = RotateType.YAxis;

        /// <summary>
        /// Only the magnitude is used; the sign of rotAngle sets the direction.
        /// </summary>
        public float rotSpeedPersec = 90.0f;

        private Quaternion orgRotate;
        private Vector3 rotateAxis;
        /// <summary>
        /// Degrees of rotation accumulated away from orgRotate, about rotateAxis.
        /// </summary>
        private float curAngle;

        private bool rotateState;
        private bool shakeState;
        // Use this for initialization
        void Start ()
        {
            switch (rotateType)
            {
                case RotateType.XAxis: rotateAxis = Vector3.right; break;
                case RotateType.YAxis: rotateAxis = Vector3.up; break;
                case RotateType.ZAxis: rotateAxis = Vector3.forward; break;
                // Any rotateType other than the three listed axes turns about Z.
                default: rotateAxis = Vector3.forward; break;
            }

            orgRotate = this.transform.rotation;
            rotateState = false;
            shakeState = false;
        }

        public void StartRotateBase(float rotAngle)
        {
            StartCoroutine(RotateBaseProcess(rotAngle));
        }

        public bool CheckRotateState()
        {
            return rotateState;
        }

        IEnumerator RotateBaseProcess(float rotAngle)
        {
            rotateState = true;

            // The target is relative to the current angle: with curAngle 350 and rotAngle 30 the
            // target is 380.
            float destAngle = curAngle + rotAngle;
            float rotSpeed = Mathf.Abs(rotSpeedPersec);

            // A rotAngle of 0 takes the second branch, hits the target on the first step and
            // finishes without yielding.
            if(rotAngle > 0)
            {
                while(true)
                {
                    curAngle += rotSpeed * Time.deltaTime;
                    // The last step is clamped to the target: at 90 degrees per second and a 0.02
                    // s frame each step is 1.8 degrees, and any overshoot is snapped back.
                    if(curAngle >= destAngle)
                    {
                        curAngle = destAngle;
                        transform.rotation = orgRotate * Quaternion.AngleAxis(curAngle, rotateAxis);
                        break;
                    }
                    else
                    {
                        transform.rotation = orgRotate * Quaternion.AngleAxis(curAngle, rotateAxis);
                        yield return null;
                    }
                }
            }
            else
            {
                while (true)
                {
                    curAngle -= rotSpeed * Time.deltaTime;
                    if (curAngle <= destAngle)
                    {
                        curAngle = destAngle;
                        transform.rotation = orgRotate * Quaternion.AngleAxis(curAngle, rotateAxis);
                        break;
                    }
                    else
                    {
                        transform.rotation = orgRotate * Quaternion.AngleAxis(curAngle, rotateAxis);
                        yield return null;
                    }
                }
            }

            // Brings the angle back into range once: 380 becomes 20 and -30 becomes 330.
            if(curAngle < 0)
            {
                curAngle += 360.0f;
            }
            else if(curAngle > 360.0f)
            {
                curAngle = curAngle % 360.0f;
            }

            rotateState = false;
        }

        public void StartShakeEffect(float range, float cycle, float dampTime, float deadRatio)
        {
            StartCoroutine(ShakeEffectProcess(range, cycle, dampTime, deadRatio));
        }

        public bool CheckShakeState()
        {
            return shakeState;
        }

        IEnumerator ShakeEffectProcess(float range, float cycle, float dampTime, float deadRatio)
        {
            shakeState = true;

            // Lower bounds keep the divisions by cycle and dampTime finite and Log(deadRatio)
            // defined.
            cycle = Mathf.Clamp(cycle, 0.01f, Mathf.Infinity);
            dampTime = Mathf.Clamp(dampTime, 0.01f , Mathf.Infinity);
            deadRatio = Mathf.Clamp(deadRatio, 0.001f, 1.0f);

            float t = 0.0f;
            float orgAngle = curAngle;
            // Angular frequency in radians per second, so one full swing takes cycle seconds.
            float shakeCycleCoeff = 2 * Mathf.PI / cycle;
            float shakeDeadRange = deadRatio * range;
            // Chosen so the amplitude falls to deadRatio times range exactly at dampTime: with
            // deadRatio 0.01 and dampTime 2 the coefficient is ln(100)/2, about 2.3.
            float shakeDampCoeff = -Mathf.Log(deadRatio) / dampTime;

            bool endShaking = false;

            while(true)
            {
                float shakeRange = range * Mathf.Exp(-shakeDampCoeff * t);
                float deltaAngle;
                // Once the envelope reaches the dead range the last frame restores orgAngle and
                // the loop ends; a range of 0 or less, or a deadRatio of 1, ends on the first
                // frame.
                if(shakeRange <= shakeDeadRange)
                {
                    deltaAngle = 0.0f;
                    endShaking = true;
                }
                else
                {
                    // Cos(x - PI/2) equals Sin(x), so the offset starts at zero and swings
                    // positive first.
                    deltaAngle = shakeRange * Mathf.Cos(shakeCycleCoeff * t - Mathf.PI / 2);
                }
                curAngle = orgAngle + deltaAngle;
                transform.rotation = orgRotate * Quaternion.AngleAxis(curAngle, rotateAxis);
                if(endShaking)
                {
                    break;
                }

                t += Time.deltaTime;

                yield return null;
            }
            shakeState = false;
        }
    }
}
