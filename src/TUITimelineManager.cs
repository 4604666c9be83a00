/*
 * Runs the on-screen overlay for Timeline cutscenes: letterbox bars, a hold-to-skip prompt and a
 * full-screen Mask image used for black fades. OnStartPlay waits until AppPauseUtil reports that
 * the app is not paused, then stores the director, slides the bars in and turns off the game's
 * input controller. While a director is stored, Update shows the prompt on any input and counts
 * how long the skip key is held. Once the hold reaches HoldSkipTime, FadeInProgress fades to
 * black, jumps the director to its end and fades back. The shared checkSkipProcess flag halts the
 * other fades and delays turning input back on until that skip fade has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common;
using Assets.Scripts.Game;
using UnityEngine.Playables;
using DG.Tweening;

public class TUITimelineManager : MonoBehaviour
{
    public bool isPlaying
    {
        get;
        private set;
    }

    public float aheadBlackTime
    {
        get;set;
    }

    /// <summary>
    /// Seconds the skip key has been held, where 0 means it is not held; a value above 0 makes
    /// Update keep adding to it.
    /// </summary>
    private float m_HoadTime;
    /// <summary>
    /// Seconds the skip prompt has been visible with no hold; any input sets it back to 0.
    /// </summary>
    private float m_UnhoadTime;
    public GameObject Child;
    public Image Mask;

    public float FadeInDuraction = 0.5f;

    public float MoveBarDuraction = 0.6f;

    public float FadeOutDuraction = 0.5f;

    /// <summary>
    /// Seconds the idle prompt stays visible before Update hides it.
    /// </summary>
    public float HideSkipTime = 2;
    /// <summary>
    /// Seconds the skip key must be held; it is also the divisor for the progress fill.
    /// </summary>
    public float HoldSkipTime = 1;
    [HideInInspector]
    public float FadeDuraction;
    public RectTransform UpRectTransform;
    public RectTransform DownRectTransform;

    private PlayableDirector m_PlayableDirector;
    private Text m_Text1;
    private Image m_Image2;
    private GameObject m_Hold;
    

    /// <summary>
    /// Tracks whether the bars are in, so Update slides them out only once near the end.
    /// </summary>
    private bool m_IsBarIn;

    private void Start()
    {
        // Start expects Child to have Hold, Hold/Text1 and Hold/Image2, because GetComponent on a
        // failed Find throws a NullReferenceException.
        m_Text1 = Child.transform.Find("Hold/Text1").GetComponent<Text>();
        m_Image2 = Child.transform.Find("Hold/Image2").GetComponent<Image>();
        m_Hold = Child.transform.Find("Hold").gameObject;

        Child.SetActive(false);
        Mask.gameObject.SetActive(false);
        m_PlayableDirector = null;
        isPlaying = false;
        TInputManager.instance.enableInputController = true;
        aheadBlackTime = 0;
    }

    public void StartBlackScreenProcess(float waitDuration)
    {
        // With fade-in off, the mask goes black at once, stays black for waitDuration, then fades
        // out.
        StartCoroutine(BlackScreenProcess(waitDuration, false));
    }

    private IEnumerator StartPlayProcess(PlayableDirector playableDirector, bool blackScreenAtBegin)
    {
        // Setup waits one frame at a time while the app is paused; the black mask set by
        // OnStartPlay stays up meanwhile.
        while (true)
        {
            if (!AppPauseUtil.CheckPauseState())
            {
                break;
            }
            yield return null;
        }

        if(blackScreenAtBegin)
        {
            // Holds black for 0.1 s, then fades out over FadeOutDuraction to uncover the start of
            // the cutscene.
            StartBlackScreenProcess(0.1f);
        }

        m_PlayableDirector = playableDirector;
        Child.SetActive(true);
        isPlaying = true;
        m_Text1.text = TInputManager.instance.inputType == TInputManager.InputType.Joystick ? "B" : "Esc";
        MoveBar(true);
        m_UnhoadTime = 0;
        m_HoadTime = 0;
        m_Hold.SetActive(false);
        // Game input stays off during the cutscene; StopTimeline or FadeInProgress turns it back
        // on.
        TInputManager.instance.enableInputController = false;
        Debug.Log("[TUITimelineManager.OnStartPlay]enableInputController: false");
    }

    public void OnStartPlay(PlayableDirector playableDirector, bool blackScreenAtBegin)
    {
        // The mask goes black right away, before the coroutine runs, so the first frame is already
        // covered.
        if (blackScreenAtBegin)
        {
            Color black = Color.black;
            Mask.color = black;
            Mask.gameObject.SetActive(true);
        }
        StartCoroutine(StartPlayProcess(playableDirector, blackScreenAtBegin));
    }


    public void StopTimeline()
    {
        Child.SetActive(false);
        isPlaying = false;
        m_UnhoadTime = 0;
        m_PlayableDirector = null;
        // While a skip fade is running, input is turned back on by FadeInProgress after it fades
        // back, not here.
        if (!checkSkipProcess)
        {
            Debug.Log("[StopTimeline]enableInputController: true");
            TInputManager.instance.enableInputController = true;
        }
    }

    private static bool CanSkip()
    {
        return true;
    }

    private void MoveBar(bool isIn)
    {
        m_IsBarIn = isIn;
        if (m_IsBarIn)
        {
            UpRectTransform.DOAnchorPosY(-100, MoveBarDuraction);
            DownRectTransform.DOAnchorPosY(250, MoveBarDuraction);
        }
        else
        {
            // Sliding out returns both bars to an anchored Y of 0 over the same duration used for
            // sliding in.
            UpRectTransform.DOAnchorPosY(0, MoveBarDuraction);
            DownRectTransform.DOAnchorPosY(0, MoveBarDuraction);
        }
    }


    private IEnumerator DelayEnableInputFocus(int delayFrmCnt)
    {
        // Waits the given number of frames while focus is kept; if focus is lost again,
        // inputFocusState stays false.
        while (hasFocus && delayFrmCnt > 0)
        {
            --delayFrmCnt;
            yield return null;
        }

        if (hasFocus) 
        {
            inputFocusState = true;
        }
    }

    private void OnApplicationFocus(bool bFocus)
    {
        if(!bFocus)
        {
            // Losing focus blocks skip handling in Update at once; regaining it unblocks it 5
            // frames later.
            hasFocus = false;
            inputFocusState = false;
        }
        else
        {
            hasFocus = true;
            StartCoroutine(DelayEnableInputFocus(5));
        }
    }

    private bool inputFocusState = true;
    private bool hasFocus = true;

    private void Update()
    {
        // With no stored director Update does nothing; CanSkip always returns true.
        if (m_PlayableDirector == null || !CanSkip())
        {
            return;
        }

        //关闭键盘输入，在切回游戏的瞬间还接收了上次的按键输入处理，没有处在
        //InputSystem.Update导致一帧中s多次按键盘处理
        if (!inputFocusState)
        {
            return;
        }

        // Any key, or any axis past a 0.1 dead zone (triggers need a full press of 1), shows the
        // prompt and restarts its idle timer.
        if (Input.anyKeyDown
           || System.Math.Abs(Input.GetAxis("Horizontal")) > 0.1f
            || System.Math.Abs(Input.GetAxis("Vertical")) > 0.1f
            || System.Math.Abs(Input.GetAxis("JHorizontal")) > 0.1f
            || System.Math.Abs(Input.GetAxis("JVertical")) > 0.1f
            || System.Math.Abs(Input.GetAxis("RightHorizontal")) > 0.1f
            || System.Math.Abs(Input.GetAxis("RightVertical")) > 0.1f
            || System.Math.Abs(Input.GetAxis("LeftTab")) > 0.1f
            || System.Math.Abs(Input.GetAxis("RightTab")) > 0.1f
            || Input.GetAxis("XBOX_LT") >= 1
            || Input.GetAxis("XBOX_RT") >= 1)
        {
            m_Hold.SetActive(true);
            m_UnhoadTime = 0;
        }


        if (TInputManager.instance.inputType == TInputManager.InputType.Joystick)
        {
            if (Input.GetButtonDown("Return"))
            {
                SkipKeyDown();
            }
            else if (Input.GetButtonUp("Return"))
            {
                SkipKeyUp();
            }
        }
        else if (TInputManager.instance.inputType == TInputManager.InputType.Keyboard)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SkipKeyDown();
            }
            else if (Input.GetKeyUp(KeyCode.Escape))
            {
                SkipKeyUp();
            }
        }

        // For example, with HoldSkipTime 1 at 60 fps the fill reaches 1 after about 60 frames of
        // holding and EndTimeline runs. EndTimeline sets the hold time back to 0, so it runs only
        // once per hold.
        if (m_HoadTime > 0)
        {
            m_HoadTime += Time.deltaTime;
            float fillAmount = m_HoadTime / HoldSkipTime;
            m_Image2.fillAmount = fillAmount;
            if (m_HoadTime >= HoldSkipTime)
            {
                EndTimeline();
            }
        }

        // When less than MoveBarDuraction of the cutscene remains, the bars start sliding out so
        // they finish near its end.
        if (m_IsBarIn && m_PlayableDirector != null && m_PlayableDirector.duration - m_PlayableDirector.time < MoveBarDuraction)
        {
            MoveBar(false);
        }

        if(aheadBlackTime > 0 && !checkSkipProcess)
        {
            // For example, with aheadBlackTime 1, FadeInDuraction 0.5 and a 0.016 s frame, the
            // fade starts once 1.516 s or less remain. It then stays black for 1.516 s after the
            // fade-in. Clearing aheadBlackTime makes this fire only once.
            float aheadDur = aheadBlackTime + Time.deltaTime + FadeInDuraction;
            if(m_PlayableDirector.duration - m_PlayableDirector.time <= aheadDur)
            {
                StartCoroutine(BlackScreenProcess(aheadDur));
                aheadBlackTime = 0f;
            }
        }
        // A paused director is treated as finished; StopTimeline clears it, so Update does nothing
        // from the next frame on.
        if(m_PlayableDirector != null && m_PlayableDirector.state == PlayState.Paused)
        {
            StopTimeline();
        }

        // The prompt hides itself after HideSkipTime only while the skip key is not being held.
        if (m_Hold.activeSelf && m_HoadTime < 0.1f)
        {
            m_UnhoadTime += Time.deltaTime;
            if (m_UnhoadTime > HideSkipTime)
            {
                m_Hold.SetActive(false);
            }
        }
    }


    /// <summary>
    /// waitDuration is counted after the fade-in finishes, or at once when enableFadeIn is false.
    /// </summary>
    private IEnumerator BlackScreenProcess(float waitDuration, bool enableFadeIn = true)
    {
        Color mask;
        if (enableFadeIn)
        {
            //黑屏淡入
            float fadeInSpeed = 1 / FadeInDuraction;
            mask = Color.clear;
            Mask.color = mask;
            Mask.gameObject.SetActive(true);
            // If a skip fade starts, this loop stops and leaves the mask to FadeInProgress.
            while (!checkSkipProcess)
            {
                // Alpha rises by deltaTime / FadeInDuraction each frame; for 0.5 s at 60 fps that
                // is about 30 frames.
                mask.a += fadeInSpeed * Time.deltaTime;
                if (mask.a >= 1)
                {
                    Mask.color = Color.black;
                    break;
                }
                else
                {
                    Mask.color = mask;
                    yield return null;
                }
            }
        }
        else
        {
            mask = Color.black;
            Mask.color = mask;
            Mask.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(waitDuration);

        //黑屏淡出
        float fadeOutSpeed = 1 / FadeOutDuraction;
        // If a skip fade is running, the fade-out is skipped and the mask is left as it is.
        while (!checkSkipProcess)
        {
            mask.a -= fadeOutSpeed * Time.deltaTime;
            if (mask.a <= 0)
            {
                Mask.color = Color.clear;
                Mask.gameObject.SetActive(false);
                break;
            }
            else
            {
                Mask.color = mask;
                yield return null;
            }
        }
    }



    private void SkipKeyDown()
    {
        // Starting at one frame's deltaTime rather than 0 makes Update begin counting in this same
        // frame.
        m_HoadTime = Time.deltaTime;
        m_UnhoadTime = 0;
    }


    private void SkipKeyUp()
    {
        m_HoadTime = 0;
        // Releasing the key empties the progress fill, so the next hold starts from zero.
        m_Image2.fillAmount = 0;
        m_UnhoadTime = 0;
    }

    private void EndTimeline()
    {
        m_HoadTime = 0;
        m_Image2.fillAmount = 0;
        m_Hold.SetActive(false);

        // The director is set here, because Update returns early without one.
        Debug.Log("[TUITimelineManager.EndTimeline]name: " + m_PlayableDirector.name);

        StartCoroutine(FadeInProgress(FadeInDuraction, FadeOutDuraction));
    }

    private bool checkSkipProcess = false;
    private IEnumerator FadeInProgress(float fadeInDuraction, float fadeOutDuraction)
    {
        // This flag is set first so that running black-screen fades and StopTimeline give way to
        // this routine.
        checkSkipProcess = true;
        float fadeInSpeed = 1 / fadeInDuraction;
        float fadeOutSpeed = 1 / fadeOutDuraction;
        var mask = Color.clear;
        Mask.gameObject.SetActive(true);

        //停止timeline音效
        if(TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance != null)
            TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.WwiseStopTimelineKey);
        while (true)
        {
            mask.a += fadeInSpeed * Time.deltaTime;
            if (mask.a >= 1)
            {
                Mask.color = Color.black;
                break;
            }
            else
            {
                Mask.color = mask;
                yield return null;
            }
        }
        
        // Stays fully black briefly before jumping the cutscene to its end.
        yield return new WaitForSeconds(0.1f);

        if (m_PlayableDirector != null)
        {
            // Moves the cutscene to its last moment while the screen is covered.
            m_PlayableDirector.time = m_PlayableDirector.duration;
        }

        if (FadeDuraction > 0)
        {
            yield return new WaitForSeconds(FadeDuraction);
        }

        while (true)
        {
            mask.a -= fadeOutSpeed * Time.deltaTime;
            if (mask.a <= 0)
            {
                Mask.color = Color.clear;
                break;
            }
            else
            {
                Mask.color = mask;
                yield return null;
            }
        }
        Mask.gameObject.SetActive(false);
        // A null director means StopTimeline ran during the fade and did not turn input back on,
        // so this routine does it.
        if (m_PlayableDirector == null)
        {
            Debug.Log("[TUITimelineManager.FadeInProcess]enableInputController: true");
            TInputManager.instance.enableInputController = true;
        }
        // Cleared last, so other fades and StopTimeline work normally again only after this
        // routine has finished.
        checkSkipProcess = false;
    }
}
