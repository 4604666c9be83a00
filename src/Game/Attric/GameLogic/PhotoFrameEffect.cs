/*
 * Plays one stage of a walking Spine character, drawn by its own camera into a render texture that
 * is shown on a photo surface. Start builds that texture, scales the waypoints to the camera's
 * view and hooks the animation's completion event. EnterStage and LeaveStage run coroutines that
 * walk the character from waypoint to waypoint. At the end of a walk the frame either hands
 * control to another PhotoFrameEffect or replays itself. A parent controller polls idleState and
 * endState to decide what happens next, while the fade coroutines separately blend the _fade value
 * of one frame material.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Common;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class PhotoFrameEffect : MonoBehaviour
    {
        public Camera sketchCamera;
        public GameObject sketchPlayer;
        public GameObject moonEffect;
        public MeshRenderer fadeEffectRenderer;
        public MeshRenderer photoEffectRenderer;
        public GameObject lightShelter;
        public Transform rootWayPoints;

        public PhotoMoveRoute enterRoutes;
        public PhotoLeaveRoute[] leaveRoutes;
        public PhotoSwitchAnimation switchAnim;

        /// <summary>
        /// Pixel size of the render texture; its aspect ratio also scales waypoint x positions in
        /// Start.
        /// </summary>
        public int width = 160;
        public int height = 120;
        public float cameraOrthoSize = 10.0f;
        public string defaultMoveAnim = "girl_walk";
        public string defaultIdleAnim = "girl_idle";

        public string activeMoonAnim = "lesf_fly";
        public string inactiveMoonAnim = "lesf_fly_idle";

        public string fadeShaderName = "cartoon/ramp_frame";
        private SkeletonAnimation skelAnim = null;
        private RenderTexture renderTexture = null;
        /// <summary>
        /// Scene units per second before speedScale is applied; each walk step moves speedPerSec *
        /// Time.deltaTime * speedScale.
        /// </summary>
        private float speedPerSec = 3.0f;
        /// <summary>
        /// A half turn about the up axis, used to face the character left.
        /// </summary>
        private Quaternion leftRotate = Quaternion.AngleAxis(180.0f, Vector3.up);
        /// <summary>
        /// True while the character faces left, so the rotation changes only when the walk
        /// direction flips.
        /// </summary>
        private bool rotatePlayer = false;
        /// <summary>
        /// Set while a one-shot switch animation plays; OnAnimComplete acts only while it is set.
        /// </summary>
        private bool switchedAnim = false;
        private bool idleState = false;
        private bool endState = false;
        private bool fadeInProcess = false;
        private bool fadeOutProcess = false;
        private int fadeMatIndex = 0;
        private PhotoFrameEffect nextPhotoFrame = null;
        private PhotoFrameEffects parentFrameEffects = null;
        /// <summary>
        /// LeaveStage never walks into a frame whose shelter is on, and a shelter on an idle frame
        /// other than the start makes the parent send the character back to the start.
        /// </summary>
        private bool shelterState = true;
        public bool IsPlaying { get; set; }
        public float speedScale { get; set; }

        public bool CheckIdleState()
        {
            return idleState;
        }

        public bool CheckEndState()
        {
            return endState;
        }

        public bool CheckShelterState()
        {
            return shelterState;
        }

        /// <summary>
        /// Uses the same test as LeaveStage, so true means a LeaveStage call now would start
        /// walking. Each leave route needs a nextPhotoFrame.
        /// </summary>
        public bool CheckNextActivePhotoFrame()
        {
            for (int i = 0; i < leaveRoutes.Length; ++i)
            {
                if (!leaveRoutes[i].nextPhotoFrame.CheckShelterState())
                {
                    return true;
                }
            }

            return false;
        }

        public void EnableLightShelterState(bool enableShelter)
        {
            shelterState = enableShelter;

            if (lightShelter)
            {
                lightShelter.SetActive(enableShelter);
            }
        }

        public PhotoFrameEffect GetNextPhotoFrame()
        {
            return nextPhotoFrame;
        }

        public void EnablePhotoFrameEffect(bool enableEffect)
        {
            photoEffectRenderer.enabled = enableEffect;
            sketchPlayer.SetActive(enableEffect);
        }

        /// <summary>
        /// Clearing idleState keeps the parent from acting on this frame again while the animation
        /// plays; OnAnimComplete then ends the stage and enters nextStage.
        /// </summary>
        public void TransferNextPhotoFrame(string switchAnimName, PhotoFrameEffect nextStage)
        {
            skelAnim.state.SetAnimation(0, switchAnimName, false);

            switchedAnim = true;
            nextPhotoFrame = nextStage;

            idleState = false;
        }

        /// <summary>
        /// Spine also reports completion for each loop of a looping track, so the switchedAnim flag
        /// keeps the looping walk and idle animations from ending the stage. After a switch, the
        /// next frame is entered, or this frame again when there is none.
        /// </summary>
        void OnAnimComplete(TrackEntry trackEntry)
        {
            if (switchedAnim)
            {
                EnablePhotoFrameEffect(false);

                endState = true;

                if (nextPhotoFrame)
                {
                    nextPhotoFrame.EnterStage();
                }
                else
                {
                    EnterStage();
                }

                switchedAnim = false;
            }
        }

        /// <summary>
        /// Shows the frame, places the character on the first waypoint and walks it through the
        /// rest; the route needs at least one waypoint.
        /// </summary>
        public IEnumerator EnterStageProcess(PhotoMoveRoute route)
        {
            EnablePhotoFrameEffect(true);

            skelAnim.state.SetAnimation(0, defaultMoveAnim, true);

            sketchPlayer.transform.localPosition = route.wayPoints[0].localPosition;

            for (int i = 1; i < route.wayPoints.Length; ++i)
            {
                Vector3 deltaPos = route.wayPoints[i].transform.localPosition - sketchPlayer.transform.localPosition;

                // Horizontal moves within 0.01 leave the facing unchanged, so vertical steps do
                // not flip the character.
                if (deltaPos.x < -0.01f && !rotatePlayer)
                {
                    rotatePlayer = true;
                    sketchPlayer.transform.localRotation = leftRotate;
                }
                else if (deltaPos.x > 0.01f && rotatePlayer)
                {
                    rotatePlayer = false;
                    sketchPlayer.transform.localRotation = Quaternion.identity;
                }

                float curMove = speedPerSec * Time.deltaTime;

                // Within one step of the waypoint, the character snaps onto it without waiting a
                // frame, so several close waypoints can be passed in one frame. With speedScale 1
                // and a 0.02-second frame, a step is 0.06, so a waypoint 0.05 away is snapped to.
                if (deltaPos.magnitude < curMove * speedScale)
                {
                    // Reaching the switch waypoint starts the one-shot animation; the walk still
                    // continues through the remaining waypoints while it plays.
                    if (switchAnim != null && route.wayPoints[i] == switchAnim.wayPoint)
                    {
                        skelAnim.state.SetAnimation(0, switchAnim.switchAnimName, false);
                        
                        nextPhotoFrame = switchAnim.nextPhotoFrame;
                        switchedAnim = true;

                        if(parentFrameEffects != null)
                        {
                            parentFrameEffects.SendDropdawnEvent();
                        }
                    }

                    sketchPlayer.transform.localPosition = route.wayPoints[i].transform.localPosition;
                }
                else
                {
                    sketchPlayer.transform.localPosition += deltaPos.normalized * (curMove * speedScale);
                    yield return null;
                    // Undoes the loop's increment, so after the frame yields the next pass keeps
                    // heading for the same waypoint.
                    --i;
                }
            }

            // After a switch, the one-shot animation is left running instead of the idle loop.
            if (!switchedAnim)
            {
                skelAnim.state.SetAnimation(0, defaultIdleAnim, true);
            }

            idleState = true;

            // Frames without a switch point re-enable interaction, which EnterStage disabled by
            // broadcasting isActive false.
            if (!switchAnim)
            {
                PlaymakerDispatchEvent eventData = new PlaymakerDispatchEvent();
                eventData.isActive = true;

                TMonoSingleton<TEventManager>.GetInstance().SendEvent(eventData);
            }
            yield return null;
        }

        /// <summary>
        /// Walks the same way as EnterStageProcess, but sends no drop-down event and does not show
        /// the frame first.
        /// </summary>
        public IEnumerator LeaveStageProcess(PhotoLeaveRoute route)
        {
            skelAnim.state.SetAnimation(0, defaultMoveAnim, true);

            sketchPlayer.transform.localPosition = route.wayPoints[0].localPosition;

            for (int i = 1; i < route.wayPoints.Length; ++i)
            {
                Vector3 deltaPos = route.wayPoints[i].transform.localPosition - sketchPlayer.transform.localPosition;

                if (deltaPos.x < -0.01f && !rotatePlayer)
                {
                    rotatePlayer = true;
                    sketchPlayer.transform.localRotation = leftRotate;
                }
                else if (deltaPos.x > 0.01f && rotatePlayer)
                {
                    rotatePlayer = false;
                    sketchPlayer.transform.localRotation = Quaternion.identity;
                }

                float curMove = speedPerSec * Time.deltaTime;

                if (deltaPos.magnitude < curMove * speedScale)
                {
                    if (switchAnim != null && route.wayPoints[i] == switchAnim.wayPoint)
                    {
                        skelAnim.state.SetAnimation(0, switchAnim.switchAnimName, false);

                        nextPhotoFrame = switchAnim.nextPhotoFrame;
                        switchedAnim = true;
                    }

                    sketchPlayer.transform.localPosition = route.wayPoints[i].transform.localPosition;
                }
                else
                {
                    sketchPlayer.transform.localPosition += deltaPos.normalized * (curMove * speedScale);
                    yield return null;
                    --i;
                }
            }

            // Hides this frame and flags the end so the parent can move on. nextPhotoFrame is set
            // to the route's target so that GetNextPhotoFrame reports where the character went.
            EnablePhotoFrameEffect(false);

            endState = true;

            if (route.nextPhotoFrame)
            {
                nextPhotoFrame = route.nextPhotoFrame;
                nextPhotoFrame.EnterStage();
            }
            else
            {
                //next frame is null, means this is the finished ...
                EnterStage();
            }
            yield return null;
        }

        /// <summary>
        /// Resets both flags and broadcasts isActive false, so the parent's listener deactivates
        /// the dispatch targets and freezes the button manager until the walk ends.
        /// </summary>
        public void EnterStage()
        {
            endState = false;
            idleState = false;

            PlaymakerDispatchEvent eventData1 = new PlaymakerDispatchEvent();
            eventData1.isActive = false;

            TMonoSingleton<TEventManager>.GetInstance().SendEvent(eventData1);

            StartCoroutine(EnterStageProcess(enterRoutes));
        }

        /// <summary>
        /// Picks the first leave route whose destination has its shelter off; returns false and
        /// stays idle when every destination is sheltered.
        /// </summary>
        public bool LeaveStage()
        {
            bool found = false;

            for (int i = 0; i < leaveRoutes.Length; ++i)
            {
                if (!leaveRoutes[i].nextPhotoFrame.CheckShelterState())
                {
                    idleState = false;

                    PlaymakerDispatchEvent eventData1 = new PlaymakerDispatchEvent();
                    eventData1.isActive = false;

                    TMonoSingleton<TEventManager>.GetInstance().SendEvent(eventData1);

                    found = true;

                    StartCoroutine(LeaveStageProcess(leaveRoutes[i]));
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Lowers _fade from 1 by fadeSpeed every 0.1 seconds and ends on exactly 0. With fadeSpeed
        /// 0.25 it writes 1, 0.75, 0.5, 0.25 and 0 over about 0.4 seconds. fadeSpeed must be above
        /// zero for the value to reach 0.
        /// </summary>
        IEnumerator FadeOutProcess(float fadeSpeed)
        {
            if (fadeEffectRenderer != null)
            {
                float fadeval = 1.0f;

                fadeOutProcess = true;
                while (true)
                {
                    if (fadeval <= 0.0f)
                    {
                        fadeEffectRenderer.materials[fadeMatIndex].SetFloat("_fade", 0.0f);
                        break;
                    }

                    fadeEffectRenderer.materials[fadeMatIndex].SetFloat("_fade", fadeval);
                    fadeval -= fadeSpeed;
                    yield return new WaitForSeconds(0.1f);
                }
                fadeOutProcess = false;
            }
        }

        public bool CheckFadeOutProcess()
        {
            return fadeOutProcess;
        }

        public void FadeOutOrgPicture(float fadeSpeed)
        {
            StartCoroutine(FadeOutProcess(fadeSpeed));
        }

        /// <summary>
        /// Mirror of the fade-out: raises _fade from 0 to exactly 1 in fadeSpeed steps every 0.1
        /// seconds; without a renderer, CheckFadeInProcess stays false.
        /// </summary>
        IEnumerator FadeInProcess(float fadeSpeed)
        {
            if (fadeEffectRenderer != null)
            {
                float fadeval = 0.0f;

                fadeInProcess = true;
                while (true)
                {
                    if (fadeval >= 1.0f)
                    {
                        fadeEffectRenderer.materials[fadeMatIndex].SetFloat("_fade", 1.0f);
                        break;
                    }

                    fadeEffectRenderer.materials[fadeMatIndex].SetFloat("_fade", fadeval);
                    fadeval += fadeSpeed;
                    yield return new WaitForSeconds(0.1f);
                }
                fadeInProcess = false;
            }
        }

        public bool CheckFadeInProcess()
        {
            return fadeInProcess;
        }

        public void FadeInNewPicture(float fadeSpeed)
        {
            if (fadeEffectRenderer != null)
            {
                fadeEffectRenderer.materials[fadeMatIndex].SetFloat("_diffswitch", 1.0f);
            }
            StartCoroutine(FadeInProcess(fadeSpeed));
        }

        // Use this for initialization
        void Start()
        {
            // Everything below, including skelAnim, is set up only when sketchCamera is assigned,
            // and EnterStage and LeaveStage depend on skelAnim.
            if (sketchCamera != null)
            {
                skelAnim = sketchPlayer.GetComponent<SkeletonAnimation>();

                skelAnim.state.SetAnimation(0, defaultMoveAnim, true);
                skelAnim.state.Complete += OnAnimComplete;

                renderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
                renderTexture.Create();

                // The camera draws into the texture, and the photo material samples it as
                // _MainTex.
                sketchCamera.SetTargetBuffers(renderTexture.colorBuffer, renderTexture.depthBuffer);

                photoEffectRenderer.material.SetTexture("_MainTex", renderTexture);
                sketchCamera.orthographicSize = cameraOrthoSize;

                // Waypoints are authored in units of half the view: orthographic size is half the
                // view height, and the half width is that times the aspect ratio. With 160x120 and
                // size 10, x is scaled by about 13.33 and y by 10, so (0.5, -1) becomes about
                // (6.67, -10). Positions are rewritten in place.
                if (rootWayPoints.childCount > 0)
                {
                    float ratio = width / (float)(height);
                    float ratioWidth = sketchCamera.orthographicSize * ratio;
                    float ratioHeight = sketchCamera.orthographicSize;

                    for (int i = 0; i < rootWayPoints.childCount; ++i)
                    {
                        Transform wayPoint = rootWayPoints.GetChild(i);
                        Vector3 curPos = wayPoint.localPosition;
                        
                        curPos.x = curPos.x * ratioWidth;
                        curPos.y = curPos.y * ratioHeight;

                        wayPoint.localPosition = curPos;
                    }
                }

                speedScale = 1.0f;
                shelterState = true;

                if (lightShelter)
                {
                    lightShelter.SetActive(true);
                }

                fadeMatIndex = 0;
                // Uses the first material whose shader is named fadeShaderName, or index 0 when
                // none matches.
                for (int i = 0; fadeEffectRenderer != null && i < fadeEffectRenderer.materials.Length; ++i)
                {
                    if (fadeEffectRenderer.materials[i].shader.name == fadeShaderName)
                    {
                        fadeMatIndex = i;
                        break;
                    }
                }

                // Used to send the drop-down event when a switch waypoint is reached; may be null.
                parentFrameEffects = GetComponentInParent<PhotoFrameEffects>();
            }
        }
        
        // Update is called once per frame
        void Update()
        {
        }
    }
}
