/*
 * Runs a five-row settings menu whose rows open the video, audio and gameplay pages, ask to reset
 * to defaults, or go back. The rows are the Text components found under this object at Start. They
 * are matched by position to the localized label list and to the cases of TriggerAction, so the
 * hierarchy order must match both. SetLevelActive registers all four input listeners on activation
 * and removes them on deactivation. Each handler filters by the current input type, and labels are
 * redrawn only when the UI language has changed since the last draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common {
    public class TLevelSceneSettings : TLevel {
        /// <summary>
        /// Filled in Start from the child Text components in hierarchy order. It is null until
        /// then, which RefreshInterface treats as nothing to draw.
        /// </summary>
        private Text[] m_TextItemList;

        /// <summary>
        /// The language the labels were last drawn in; SetLevelActive compares against it to skip
        /// redundant redraws.
        /// </summary>
        private int m_SystemLanguage;

        private readonly List<string[]> m_InternationalizationText;

        public TLevelSceneSettings() {
            m_InternationalizationText = new List<string[]> {
                TInternationalization.Video, TInternationalization.Audio, TInternationalization.GamePlay,
                TInternationalization.ResetToDefaults,
                TInternationalization.Back
            };
        }

        private void Start() {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;

            base.Start();

            m_TextItemList = gameObject.transform.GetComponentsInChildren<Text>();
            RefreshInterface();
        }

        /// <summary>
        /// Lays out the rows top down: each row sits one line spacing below the one before it. Its
        /// width is the per-character cell width times its label length, so a cell width of 30 and
        /// a five-character label give 150. Indexing m_InternationalizationText by i needs at least
        /// as many labels as there are child Text components.
        /// </summary>
        public void RefreshInterface() {
            if (m_TextItemList == null) {
                return;
            }

            for (var i = 0; i < m_TextItemList.Length; i++) {
                var rect = m_TextItemList[i].GetComponent<RectTransform>();
                if (i != 0) {
                    var previousRect = m_TextItemList[i - 1].GetComponent<RectTransform>();
                    rect.anchoredPosition = new Vector2(0,
                        previousRect.anchoredPosition.y - TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
                }

                rect.sizeDelta = new Vector2(rect.sizeDelta.x, TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
                
                m_TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                m_TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                m_TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
                m_TextItemList[i].GetComponent<RectTransform>().sizeDelta = new Vector2(
                    TMonoSingleton<TUIManager>.instance.menuManager.GetCellWidth(m_SystemLanguage) * m_TextItemList[i].text.Length, TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
            }
        }
        
        
        /// <summary>
        /// Axis, interact and return events are ignored unless the input type is joystick, and
        /// escape is ignored when it is, so each input type has a single way back.
        /// </summary>
        private void UIDelayJoystickAxisAction(TGameObjEvent param) {
            if (TPrefabSingleton<TInputManager>.instance.inputType !=
                                TInputManager.InputType.Joystick) {
                            return ;
                        }
            base.UIDelayJoystickAxisAction(param);
        }

        private void UIInteractAction(TGameObjEvent param) {
            if (TPrefabSingleton<TInputManager>.instance.inputType !=
                                TInputManager.InputType.Joystick) {
                            return ;
                        }
            base.UIInteractAction(param);
        }

        private void UIReturnAction(TGameObjEvent param) {
            if (TPrefabSingleton<TInputManager>.instance.inputType !=
                                TInputManager.InputType.Joystick) {
                            return ;
                        }
            
            // Only a button press goes back; releases and other event types are ignored.
            var action = param as UIReturnButtonEvent;

            if (action == null) {
                return;
            }

            if (action.isButtonDown) {
                PlayBackSound();
                Back();
            }
        }

        private void UIEscapeAction(TGameObjEvent param) {
            if (TPrefabSingleton<TInputManager>.instance.inputType ==
                    TInputManager.InputType.Joystick) {
                return;
            }

            var action = param as UIEscapeButtonEvent;

            if (action == null) {
                return;
            }

            if (action.isButtonDown) {
                PlayBackSound();
                Back();
            }
        }
        
        /// <summary>
        /// Returns the position of the row whose GameObject is named itemName, or int.MaxValue when
        /// none matches; that value falls through every case of TriggerAction.
        /// </summary>
        private int TriggleIndex(string itemName) {
            for (var i = 0; i < m_TextItemList.Length; i++) {
                if (itemName.Equals(m_TextItemList[i].gameObject.name)) {
                    return i;
                }
            }

            return int.MaxValue;
        }

        private void Video() {
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelVideoActive(true, true);
        }

        private void Audio() {
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAudioActive(true, true);
        }

        /// <summary>
        /// The entrance menu opens one gameplay page, and any other context opens the in-scene
        /// gameplay page.
        /// </summary>
        private void GamePlay() {
            if (TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu) {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelGamePlayActive(true, true);
            }
            else {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSceneGamePlayActive(true, true);
            }
        }

        /// <summary>
        /// Opens a confirmation alert instead of resetting directly, passing Settings as the
        /// alert's back type.
        /// </summary>
        private void ResetToDefaults() {
            Debug.Log("ResetToDefaults");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelAlertActive(true, TLevelAlert.BackType.Settings,
                TLevelAlert.ActionType.ResetToDefault, false);
        }

        /// <summary>
        /// Goes back to the entrance level from the entrance menu, and to the chapter level
        /// otherwise.
        /// </summary>
        private void Back() {
            if (TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu) {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelEntranceActive(true, false);
            }
            else {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelChapterActive(true, false);
            }
        }

        private static void TermsService() {
            Debug.Log("TermService");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelTermsService(true, false);
        }

        private static void Credits() {
            Debug.Log("Credits");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelCredits(true, false);
        }

        /// <summary>
        /// Case numbers are row positions, so reordering the child Text objects changes which
        /// action a row runs.
        /// </summary>
        protected override void TriggerAction(string parentName, string aname) {
            Debug.Log("trigger:" + parentName + "," + aname);
            var triggerIndex = TriggleIndex(aname);
            switch (triggerIndex) {
                case 0:
                    Video();
                    break;
                case 1:
                    Audio();
                    break;
                case 2:
                    GamePlay();
                    break;
                case 3:
                    ResetToDefaults();
                    break;
                case 4:
                    Back();
                    break;
            }
        }

        /// <summary>
        /// On activation, listeners are added before the redraw and highlight. On deactivation,
        /// they are removed before the object is hidden.
        /// </summary>
        public override void SetLevelActive(bool isActive, bool highlightFirstItem) {
            if (isActive) {
                RegisterLevelListener();

                // Skips the redraw when the language is unchanged, so a language change made
                // elsewhere shows up on the next activation. Before Start has run,
                // RefreshInterface returns at once because the row list is still null.
                if (m_SystemLanguage != TMonoSingleton<TUIManager>.instance.SystemLanguage) {
                    m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
                    RefreshInterface();
                }
                
                if (highlightFirstItem) {
                    HightFirstItem();
                }
            }
            else {
                UnRegisterLevelListener();
            }
            
            gameObject.SetActive(isActive);
        }

        private void RegisterLevelListener() {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis,
                UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton,
                UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton,
                UIEscapeAction);
        }

        private void UnRegisterLevelListener() {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis,
                UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }
    }
}
