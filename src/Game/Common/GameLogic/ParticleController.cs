/*
 * Drives the first ParticleSystem found among its children and fades it by changing the _TintColor
 * alpha on the renderer materials of that system and its child systems. Awake treats a duration
 * near zero as looping, collects the materials, hides the particle object and calls Stop. FadeIn
 * activates and plays the system, then raises alpha by one step every fadeIntervalTime; FadeOut
 * lowers it the same way and then stops and hides the system. For a timed effect, Update counts
 * time while playing and sets the stopped flag at completeTime, leaving fadeOutTime before the
 * duration ends.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// this class is for controlling Particle, 
    /// support paricle looping and fade in/out, 
    /// </summary>
    public class ParticleController : MonoBehaviour
    {
        // parameters
        public float durationTime;          // Particle System duration time
        public float fadeInTime = 0.2f;     // fade in time (sec)
        public float fadeOutTime = 0.2f;    // fade out time (sec)
        public float blendTime;             // used to stop looping, give buffer time for fade out

        // Particle System
        private ParticleSystem baseParticleSystem;
        /// <summary>
        /// One material per particle system in the hierarchy, filled in Awake; SetPartAlpha walks
        /// all of them.
        /// </summary>
        private Material[] partMaterials = null;

        // status variable
        private bool bLooping = true;
        private bool bStopped = false;
        private bool bFading = false;
        /// <summary>
        /// Tracks only the activeParticle setter; Awake and FadeProcess switch the object directly
        /// without changing this flag.
        /// </summary>
        private bool bActive = false;

        // particle running status
        private float completeTime = 0.0f;
        /// <summary>
        /// Seconds of play counted by Update for non-looping effects; Stop resets it and Pause
        /// keeps it.
        /// </summary>
        private float particleTime = 0.0f;
        
        // fading status and parameter
        private float fadeIntervalTime = 0.1f;
        private Color partColor = Color.white;

        #region publicfuc

        /// <summary>
        /// is particle system looping
        /// </summary>
        public bool isLooping
        {
            get
            {
                return bLooping;
            }
        }

        /// <summary>
        /// is particle system stopped
        /// </summary>
        public bool isStopped
        {
            get
            {
                return bStopped;
            }
        }

        /// <summary>
        /// is particle system fading
        /// </summary>
        public bool isFading
        {
            get
            {
                return bFading;
            }
        }

        public bool activeParticle
        {
            get
            {
                return bActive;
            }
            set
            {
                // Acts only when the flag actually changes.
                if (bActive != value)
                {
                    if (baseParticleSystem)
                    {
                        baseParticleSystem.gameObject.SetActive(value);
                    }

                    bActive = value;
                }

            }
        }

        #endregion

        #region parting
        /// <summary>
        /// play particle 
        /// </summary>
        public void Play()
        {
            if (baseParticleSystem)
            {
                baseParticleSystem.Play(true);
            }

            bStopped = false;
        }

        /// <summary>
        /// stop paricle
        /// </summary>
        /// <param name="forceClear">clear all particles without finished</param>
        public void Stop(bool forceClear = true)
        {
            if (baseParticleSystem)
            {
                // forceClear true removes live particles at once; false only stops emission and
                // lets existing particles finish.
                baseParticleSystem.Stop(true, forceClear ? ParticleSystemStopBehavior.StopEmittingAndClear : ParticleSystemStopBehavior.StopEmitting);
            }

            bStopped = true;
            // Resetting the count makes the next Play time from zero, whereas Pause keeps it so a
            // later Play continues the count.
            particleTime = 0;
        }

        /// <summary>
        /// pause paricle
        /// </summary>
        public void Pause()
        {
            if (baseParticleSystem)
            {
                baseParticleSystem.Pause(true);
            }

            bStopped = true;
        }

        public void SetPartAlpha(float alpha)
        {
            for (int cnt = 0; cnt < partMaterials.Length; ++cnt)
            {
                // Materials without _TintColor are skipped; for the others only the alpha channel
                // changes and the tint colour is kept.
                if (partMaterials[cnt].HasProperty("_TintColor"))
                {
                    partColor = partMaterials[cnt].GetColor("_TintColor");
                    partColor.a = alpha;
                    partMaterials[cnt].SetColor("_TintColor", partColor);
                }
            }
        }

        #endregion

        #region private internal function
        void Awake()
        {
            // check control states
            bLooping = ((durationTime <= 0.0001f) ? true : false);

            // get particle system reference
            baseParticleSystem = GetComponentInChildren<ParticleSystem>(true);
            if (baseParticleSystem)
            {
                ParticleSystem[] partSystems = baseParticleSystem.GetComponentsInChildren<ParticleSystem>(true);
                if (partSystems != null)
                {
                    partMaterials = new Material[partSystems.Length];
                    for (int cnt = 0; cnt < partSystems.Length; ++cnt)
                    {
                        // Renderer.material returns a per-renderer instance, so alpha changes do
                        // not alter the shared material asset.
                        partMaterials[cnt] = partSystems[cnt].GetComponent<ParticleSystemRenderer>().material;
                    }
                }

                baseParticleSystem.gameObject.SetActive(false);
            }

            // update complete time
            if (!bLooping)
            {
                // Example: durationTime 2 and fadeOutTime 0.5 give completeTime 1.5. With
                // fadeOutTime 3 and fadeInTime 0.2, fadeOutTime is cut to 1.8, giving completeTime
                // 0.2.
                if (fadeOutTime >= durationTime)
                {
                    fadeOutTime = durationTime - fadeInTime;
                }

                // controlled by system variable durationTime
                completeTime = durationTime - fadeOutTime;
            }
            else
            {
                // controlled by extra variable blendTime
                blendTime = fadeOutTime;
            }

            // Leaves the controller stopped, with particleTime 0, until Play or FadeIn runs.
            Stop();
        }

        void Update()
        {
            if (!baseParticleSystem.gameObject.activeSelf)
            {
                return;
            }

            // Only a playing, non-looping effect is timed.
            if (bLooping || bStopped)
            {
                return;
            }

            particleTime += Time.deltaTime;

            if (particleTime >= completeTime)
            {
                bStopped = true;
            }
        }

        private IEnumerator FadeProcess(float delayTime, float fadeTime, bool fadeIn)
        {
            bFading = true;
            
            float delayCount = 0.0f;
            while (true)
            {
                // The delay is counted in frame deltas, so it ends on the first frame at or past
                // delayTime.
                if (delayCount >= delayTime)
                {
                    break;
                }

                delayCount += Time.deltaTime;
                yield return true;
            }

            // A fade time under 0.0001 s jumps straight to the end state without stepping.
            if (fadeTime < 0.0001f)
            {
                // fade time too short, just jump to the target
                if (fadeIn)
                {
                    baseParticleSystem.gameObject.SetActive(true);
                    Play();
                    SetPartAlpha(1.0f);
                }
                else
                {
                    SetPartAlpha(0.0f);

                    Stop();
                    baseParticleSystem.gameObject.SetActive(false);
                }
            }
            else
            {
                float totalTime = 0.0f;
                float stepTime = 0.0f;
                float curAlpha = 0.0f;
                float fadeStep = 0.0f;

                if (fadeIn)
                {
                    curAlpha = 0.0f;
                    // Example: fadeIntervalTime 0.1 and fadeTime 0.4 give steps of 0.25, so alpha
                    // goes 0, 0.25, 0.5, 0.75 and then a final 1.
                    fadeStep = fadeIntervalTime / fadeTime;
                    baseParticleSystem.gameObject.SetActive(true);
                    Play();
                }
                else
                {
                    curAlpha = 1.0f;
                    fadeStep = -fadeIntervalTime / fadeTime;
                }

                SetPartAlpha(curAlpha);

                while (true)
                {
                    if (totalTime >= fadeTime)
                    {
                        // The end value is set exactly, because the stepped alpha may not reach 0
                        // or 1 by the time the fade ends.
                        SetPartAlpha(fadeIn ? 1.0f : 0.0f);
                        break;
                    }

                    // At most one step is applied per frame; when a frame is longer than the
                    // interval, the remainder stays in stepTime.
                    if (stepTime >= fadeIntervalTime)
                    {
                        stepTime -= fadeIntervalTime;
                        curAlpha += fadeStep;

                        SetPartAlpha(curAlpha);
                    }

                    totalTime += Time.deltaTime;
                    stepTime += Time.deltaTime;
                    yield return null;
                }

                // Only a fade-out ends by stopping and hiding the system; a fade-in leaves it
                // playing.
                if (!fadeIn)
                {
                    Stop();
                    baseParticleSystem.gameObject.SetActive(false);
                }
            }

            bFading = false;
        }

        /// <summary>
        /// fade in process, will call Play() automatically
        /// </summary>
        /// <param name="delayTime">delay time</param>
        public void FadeIn(float delayTime)
        {
            StartCoroutine(FadeProcess(delayTime, fadeInTime, true));
        }

        /// <summary>
        /// fade out process, will call Stop() automatically
        /// </summary>
        /// <param name="delayTime">delay time.</param>
        public void FadeOut(float delayTime = 0.0f)
        {
            StartCoroutine(FadeProcess(delayTime, fadeOutTime, false));
        } 
        #endregion
    }
}
