/*
 * Connects a UI button to a PlayMaker FSM. On start it finds the named FSM on playMakerObject,
 * registers itself with the UI buttons manager, hooks the button's click and leaves the button
 * enabled but hidden. Each click then moves that FSM into clickStateName.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Assets.Scripts.Sound;

namespace Assets.Scripts.Common
{
    public class UIButtonController : MonoBehaviour
    {
        public string buttonName;
        public GameObject buttonPrefab;

        public GameObject playMakerObject;
        public string playMakerFSMName;
        public string clickStateName;

        [HideInInspector]
        public Button uiButton;

        PlayMakerFSM playMaker;

        bool _enableButton;
        public bool enableButton
        {
            get { return _enableButton; }
            // The backing value is kept even when there is no button yet, and the setter changes
            // the button only when one is assigned.
            set
            {
                if (uiButton)
                    uiButton.enabled = value;
                _enableButton = value;
            }
        }

        bool _showButton;
        public bool showButton
        {
            get { return _showButton; }
            set
            {
                if (uiButton)
                    uiButton.gameObject.SetActive(value);
                _showButton = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            if (playMakerObject)
            {
                PlayMakerFSM[] fsms = playMakerObject.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < fsms.Length; i++)
                {
                    // The first FSM whose name matches is used. With no match, clicks do nothing.
                    if (playMakerFSMName == fsms[i].FsmName)
                    {
                        playMaker = fsms[i];
                        break;
                    }
                }
            }

            if (TMonoSingleton<TUIManager>.instance != null)
            {
                TUIButtonsManager uiButtonsManager = TMonoSingleton<TUIManager>.instance.uiButtonsManager;
                if (uiButtonsManager)
                {
                    uiButtonsManager.Register(this);
                }

                // The listener is added only if uiButton has been set by this point.
                if (uiButton != null)
                {
                    uiButton.onClick.AddListener(ClickCallback);
                }

                // These setters run after registration, so they reach the button if it has been
                // assigned by then.
                enableButton = true;
                showButton = false;
            }
        }

        void ClickCallback()
        {
            if (playMaker)
            {
                playMaker.SetState(clickStateName);
            }
        }
    }
}
