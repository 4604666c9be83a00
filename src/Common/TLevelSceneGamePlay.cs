/*
 * Drives an in-game gameplay options page with three rows: a language selector, an on/off choice
 * for object hints, and a back row. m_DataRecord holds the current choice for each row.
 * InitDataRecord loads it from the shared gameOptionSet, and UpdateItemChild writes changes back
 * as the player makes them. RefreshInterface lays out the rows and redraws each row's "Child"
 * widgets from that record. Joystick axis events or UpdateItemChildWithIndex step a row's value,
 * and leaving through Back saves the option set. SetLevelActive adds listeners when the page is
 * shown and removes them when it is hidden.
 */
using System.Collections.Generic;
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common {
    public class TLevelSceneGamePlay : TLevel {
        
        /// <summary>
        /// Row labels in row order: index 0 is language, 1 is object hints, 2 is back. The same
        /// index selects the label array in m_InternationalizationText, the slot in m_DataRecord
        /// and the branch taken in UpdateItemChild and TriggerAction.
        /// </summary>
        public Text[] TextItemList;

        
        /// <summary>
        /// One localized string array per row, each indexed by language number, so
        /// m_InternationalizationText[row][m_SystemLanguage] is that row's label.
        /// </summary>
        private readonly List<string[]> m_InternationalizationText;

        private int m_SystemLanguage;

        /// <summary>
        /// Current value per row: [0] is the language index, [1] is hints as 0 for on and 1 for
        /// off, and [2] is inputType, which is loaded here but never changed by UpdateItemChild.
        /// </summary>
        private int[] m_DataRecord;

        public TLevelSceneGamePlay() {
            m_InternationalizationText = new List<string[]> {
                TInternationalization.Language,
                TInternationalization.ObjectHints,
                TInternationalization.Back
            };
        }

        /// <summary>
        /// Allocates the three-slot record; called from Awake and, when Awake has not run yet, from
        /// SetLevelActive.
        /// </summary>
        private void Init() {
            m_DataRecord = new int[3];
        }

        private void Awake() {
            Init();
        }

        private void Start() {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;

            // The record must be filled before RefreshInterface, which reads m_DataRecord[0] and
            // [1] to draw the selector widgets.
            InitDataRecord();

            base.Start();

            RefreshInterface();
        }

        /// <summary>
        /// Returns 180 for every language; the argument is not used.
        /// </summary>
        private float GetLineSpacing(int systemLanguage) {
            return 180f;
        }

        /// <summary>
        /// Rebuilds every row from the current language and record. Each row after the first is
        /// placed one spacing below the row before it. For example, with the first row at y 0, the
        /// second lands at -180 and the third at -360. The previous row's height is set to the
        /// spacing at the same step, so the last row keeps its own height.
        /// </summary>
        private void RefreshInterface() {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;

            for (var i = 0; i < TextItemList.Length; i++) {
                if (i != 0) {
                    var previousRect = TextItemList[i - 1].GetComponent<RectTransform>();
                    var rect = TextItemList[i].GetComponent<RectTransform>();
                    rect.anchoredPosition = new Vector2(0, previousRect.anchoredPosition.y - GetLineSpacing(m_SystemLanguage));
                    previousRect.sizeDelta = new Vector2(previousRect.sizeDelta.x, GetLineSpacing(m_SystemLanguage));
                }

                TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);

                // Hold is switched off on every row except the last one.
                var menuItem = TextItemList[i].GetComponent<TMenuItem>();
                if (menuItem != null && i != TextItemList.Length - 1) {
                    menuItem.holdEnabled = false;
                }

                // Rows without a child named "Child" get only their label. Rows 0 and 1 also
                // redraw their selectors from the record.
                var childTransform = TextItemList[i].GetComponent<RectTransform>().Find("Child");

                if (childTransform != null) {
                    if (i == 0) {
                        InitItem1Child(childTransform, m_DataRecord[0]);
                    }
                    else if (i == 1) {
                        InitItem2Child(childTransform, m_DataRecord[1]);
                    }
                }
            }
        }

        private void SetCommonTexts(Text[] texts) {
            for (var i = 0; i < texts.Length; i++) {
                texts[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                texts[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);
            }
        }

        /// <summary>
        /// Draws the language selector for language index idx. All images are cleared first. The
        /// first image is lit only when a lower index exists, and the second only when a higher one
        /// exists. With three languages, idx 0 lights only the second image and idx 2 only the
        /// first. The select sound plays on every call, including the calls made by
        /// RefreshInterface.
        /// </summary>
        private void InitItem1Child(Transform childTransform, int idx) {
            var images = childTransform.GetComponentsInChildren<Image>();
            foreach (var img in images) {
                img.color = Color.clear;
            }

            var texts = childTransform.GetComponentsInChildren<Text>();
            // The label is set only when the child holds exactly one Text, and the images are lit
            // only when it holds exactly two Images.
            if (texts.Length == 1) {
                var languageStr = TInternationalization.LanguageList[idx];
                texts[0].text = languageStr;
                texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;

                SetCommonTexts(texts);
            }

            if (images.Length == 2 && idx > 0) {
                images[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
            }

            if (images.Length == 2 && idx < TInternationalization.LanguageList.Count - 1) {
                images[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
            }

            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
        }

        /// <summary>
        /// Draws the object hints pair: record 0 highlights the On text and dims Off, and any other
        /// value does the reverse. Nothing happens, not even the sound, unless the child holds
        /// exactly two Text components.
        /// </summary>
        private void InitItem2Child(Transform childTransform, int idx) {
            var texts = childTransform.GetComponentsInChildren<Text>();
            if (texts.Length == 2) {
                SetCommonTexts(texts);
                texts[0].text = TInternationalization.On[m_SystemLanguage];
                texts[1].text = TInternationalization.Off[m_SystemLanguage];

                if (idx == 0) {
                    texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
                    texts[1].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
                }
                else {
                    texts[0].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
                    texts[1].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
                }

                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
            }
        }

        /// <summary>
        /// Returns to the settings level, then calls Save on gameOptionSet after the language and
        /// hints values this page wrote into it.
        /// </summary>
        private void Back() {
            Debug.Log("Back");
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
            TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
        }

        /// <summary>
        /// Steps the highlighted row's value by one: negative horizontal input decrements, positive
        /// increments, and zero changes nothing.
        /// </summary>
        private void UIDelayJoystickAxisAction(TGameObjEvent param) {
            base.UIDelayJoystickAxisAction(param);

            var action = param as UIDelayJoystickAxisEvent;
            if (action == null) {
                return;
            }


            var itemIdx = LevelHightlightIndex();
            Debug.Log("LevelHightlightIndex:" + itemIdx);
            // Row 2 passes this check too, but UpdateItemChild has no branch for it, so the back
            // row ignores horizontal input.
            if (itemIdx < m_DataRecord.Length) {
                if (action.horizontal < 0) {
                    Debug.Log("left");
                    int newRecord = m_DataRecord[itemIdx] - 1;
                    UpdateItemChild(itemIdx, newRecord);
                }
                else if (action.horizontal > 0) {
                    Debug.Log("right");
                    int newRecord = m_DataRecord[itemIdx] + 1;
                    UpdateItemChild(itemIdx, newRecord);
                }
                else {
                    Debug.Log("== 0");
                }
            }
        }

        /// <summary>
        /// childIdx 0 steps the highlighted row's value down, and any other value steps it up. For
        /// example, with language 1 selected, childIdx 0 asks for language 0.
        /// </summary>
        public override void UpdateItemChildWithIndex(int childIdx) {
            var itemIdx = LevelHightlightIndex();
            int newRecord = childIdx == 0 ? m_DataRecord[itemIdx] - 1 : m_DataRecord[itemIdx] + 1;
            UpdateItemChild(itemIdx, newRecord);
        }

        /// <summary>
        /// Applies a stepped value only if it is in range. Out-of-range values are dropped, so
        /// stepping past either end stops there rather than wrapping around.
        /// </summary>
        private void UpdateItemChild(int itemIdx, int record) {
            if (itemIdx > 2) {
                return;
            }

            var childTransform = TextItemList[itemIdx].GetComponent<RectTransform>().Find("Child");

            if (itemIdx == 0) {
                if (record >= 0 && record < TInternationalization.LanguageList.Count) {
                    m_DataRecord[itemIdx] = record;
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.gameLanguage = record;

                    // When ApplyLanguage reports true, the cached language is read again and the
                    // whole page is redrawn. The selector is then drawn for the new index in
                    // either case.
                    if (TMonoSingleton<TUIManager>.instance.gameOptionSet.ApplyLanguage(false)) {
                        m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
                        RefreshInterface();
                    }
                    InitItem1Child(childTransform, record);
                }
            }
            else if (itemIdx == 1 && record >= 0 && record < 2) {
                m_DataRecord[itemIdx] = record;
                // Record 0 turns hints on and 1 turns them off, matching the inversion in
                // InitDataRecord.
                TMonoSingleton<TUIManager>.instance.gameOptionSet.enableObjectHints = record == 0;

                InitItem2Child(childTransform, record);
            }
        }

        /// <summary>
        /// Finds a row by its GameObject name; int.MaxValue stands for no match and selects no row.
        /// </summary>
        private int TriggleIndex(string itemName) {
            for (var i = 0; i < TextItemList.Length; i++) {
                if (itemName.Equals(TextItemList[i].gameObject.name)) {
                    return i;
                }
            }

            return int.MaxValue;
        }

        /// <summary>
        /// Only the back row, index 2, acts on confirm; the other two rows change through
        /// horizontal input.
        /// </summary>
        protected override void TriggerAction(string parentName, string aname) {
            var triggerIndex = TriggleIndex(aname);
            if (triggerIndex == 2) {
                Back();
            }
        }

        private void InitDataRecord() {
            m_DataRecord[0] = TMonoSingleton<TUIManager>.instance.gameOptionSet.gameLanguage;
            // Hints are stored inverted: true becomes 0, so index 0 lines up with the On text that
            // InitItem2Child draws first.
            m_DataRecord[1] = TMonoSingleton<TUIManager>.instance.gameOptionSet.enableObjectHints ? 0 : 1;
            m_DataRecord[2] = TMonoSingleton<TUIManager>.instance.gameOptionSet.inputType;
        }


        private void UIInteractAction(TGameObjEvent param) {
            base.UIInteractAction(param);
        }

        private void UIReturnAction(TGameObjEvent param) {
            var action = param as UIReturnButtonEvent;

            if (action == null) {
                return;
            }

            // Acts only on the press of the return button, not its release.
            if (action.isButtonDown) {
                PlayBackSound();
                Back();
            }
        }

        private void UIEscapeAction(TGameObjEvent param) {
            var action = param as UIEscapeButtonEvent;

            if (action == null) {
                return;
            }

            // Acts only on the press of the escape button, not its release.
            if (action.isButtonDown) {
                PlayBackSound();
                Back();
            }
        }

        public override void SetLevelActive(bool isActive, bool highlightFirstItem) {
            // Awake does not run on an inactive GameObject, and this method runs before SetActive,
            // so the record can still be null here.
            if (m_DataRecord == null) {
                Init();
            }

            if (isActive) {
                RegisterLevelListener();
                // Each activation reloads the record from gameOptionSet and redraws, so values
                // changed elsewhere show up.
                InitDataRecord();
                RefreshInterface();
                
                if (highlightFirstItem) {
                    HightFirstItem();
                }
            }
            else {

                UnRegisterLevelListener();
            }
            
            gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Joystick input listens for axis, interact and return events, and any other input listens
        /// only for escape. UnRegisterLevelListener picks its set by the same test, so inputType
        /// must not change while the page is active, or a different set would be removed.
        /// </summary>
        private void RegisterLevelListener() {
            if (TPrefabSingleton<TInputManager>.instance.inputType ==
                    TInputManager.InputType.Joystick) {
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis,
                    UIDelayJoystickAxisAction);
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            }
            else {
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
            }
        }

        private void UnRegisterLevelListener() {
            if (TPrefabSingleton<TInputManager>.instance.inputType ==
                    TInputManager.InputType.Joystick) {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis,
                    UIDelayJoystickAxisAction);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            }
            else {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
            }
        }
    }
}
