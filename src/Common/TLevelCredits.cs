/*
 * Shows the credits video and returns to the settings panel either when the video finishes or on
 * Back. Activating the level prepares the video and starts a coroutine that waits for preparation,
 * rewinds and plays. The return and escape listeners exist only while the level is active, and
 * each is limited to its input type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Common
{
    public class TLevelCredits : TLevel
    {
        public VideoPlayer VideoPlayer;
        public Image Mask;

        private bool m_isStarted;

        private readonly List<string[]> m_InternationalizationText;

        public TLevelCredits()
        {
            List<string[]> temp = new List<string[]>();
            temp.Add(TInternationalization.Volumn);
            temp.Add(TInternationalization.Back);
            this.m_InternationalizationText = temp;
        }

        void Start()
        {
            // The video renders to the UI camera, and its end-of-playback event, subscribed once
            // here, opens the settings panel the same way Back does.
            VideoPlayer.targetCamera=TMonoSingleton<TUIManager>.instance.uiCamera;
            VideoPlayer.loopPointReached += source => { TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false); };
		}
		
	    private void Back()
        {
            Debug.Log("Back");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
        }
		
	    protected override void TriggerAction(string parentName,string aname)
	    {
		
	    }

        #region input actions
        
        private void UIReturnAction(TGameObjEvent param)
        {
            // Return is handled only for joysticks and Escape only for other input types; both go
            // back on the press.
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
            {
                return;
            }
            UIReturnButtonEvent returnButtonEvent = param as UIReturnButtonEvent;
            if (returnButtonEvent == null)
            {
                return;
            }
            if (returnButtonEvent.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        private void UIEscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }

            UIEscapeButtonEvent escapeButtonEvent = param as UIEscapeButtonEvent;
            if (escapeButtonEvent == null)
            {
                return;
            }

            if (escapeButtonEvent.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        #endregion

        #region level listener manager

        public override void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            if (isActive)
            {
                // The object is activated before StartCoroutine because Unity cannot start a
                // coroutine on an inactive GameObject.
                gameObject.SetActive(true);
			    
			    // Prepare starts loading; PlayVideo checks isPrepared once per frame until it is
			    // done.
			    VideoPlayer.Prepare();
			    StartCoroutine(PlayVideo());
                RegisterLevelListener();
            }
            else
            {
                UnRegisterLevelListener();
		        // Deactivating the GameObject also stops a PlayVideo coroutine that is still
		        // waiting for preparation.
		        gameObject.SetActive(false);
            }
        }

        private IEnumerator PlayVideo()
        {
            while (!VideoPlayer.isPrepared)
            {
                yield return null;
            }

            // Rewinding to 0 makes every activation start the credits from the beginning.
            VideoPlayer.time = 0;
            VideoPlayer.Play();
            m_isStarted = true;
        }
		
	    private void RegisterLevelListener()
	    {
		    TMonoSingleton<TEventManager> .GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
		    TMonoSingleton<TEventManager> .GetInstance ().RegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
	    }
	
	    private void UnRegisterLevelListener()
	    {
		    TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
		    TMonoSingleton<TEventManager> .GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
	    }
        #endregion
    }
}
