/*
 * Audio settings page with a volume row stepped from 0 to 10 and a Back row. The saved volume is
 * copied from gameOptionSet into m_DataRecord[0] on Start and on each opening. It is drawn as a
 * bar of images and sent to the sound engine as an RTPC value of ten times the step. Joystick left
 * and right, and UpdateItemChildWithIndex, change the step through UpdateItemChild, which writes
 * it back to gameOptionSet. Back reopens the settings page and saves the options.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Assets.Scripts.Common
{
    public class TLevelAudio : TLevel
    {
        /// <summary>
        /// Filled in Start from every Text under this object, in hierarchy order. Index 0 is the
        /// volume row and index 1 the Back row, matching m_InternationalizationText.
        /// </summary>
        private Text[] TextItemList;
        /// <summary>
        /// A single slot holding the volume step (0 to 10) of row 0.
        /// </summary>
        private int[] m_DataRecord;

        /// <summary>
        /// The language index cached on Start and on each opening, and used for every label and
        /// layout lookup.
        /// </summary>
        private int m_SystemLanguage;

        private readonly List<string[]> m_InternationalizationText = new List<string[]>
        {            
            TInternationalization.Volumn,
            TInternationalization.Back,
        };

        #region Mono method
        private void Init()
        {
            m_DataRecord = new int[1];
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Reads the stored volume before base.Start, then gathers the Text rows and lays them out.
        /// </summary>
        private void Start ()
        {
            m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;

            InitDataRecord();
            base.Start();
            TextItemList = gameObject.transform.GetComponentsInChildren<Text>();
            RefreshInterface();
        }
        #endregion

        #region Function
        /// <summary>
        /// Places each row one line spacing below the previous row and sets the previous row's
        /// height to that spacing. Example with spacing 40 and row 0 at y = 0: row 1 is placed at y
        /// = -40. Every row except the last has holding disabled, and row 0's "Child" object gets
        /// the volume bar.
        /// </summary>
        void RefreshInterface()
        {
            if (TextItemList == null)
                return;

            for (int i = 0; i < TextItemList.Length; ++i)
            {
                if(i != 0)
                {
                    var preItem = TextItemList[i - 1].GetComponent<RectTransform>();
                    TextItemList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, preItem.anchoredPosition.y - TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
                    preItem.sizeDelta = new Vector2(preItem.sizeDelta.x, TMonoSingleton<TUIManager>.instance.menuManager.GetLineSpacing(m_SystemLanguage));
                }
                 
                TextItemList[i].text = m_InternationalizationText[i][m_SystemLanguage];
                TextItemList[i].fontSize = TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(m_SystemLanguage);
                TextItemList[i].font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(m_SystemLanguage);

                var item1 = TextItemList[i].GetComponent<TMenuItem>();
                if (item1 != null && i != TextItemList.Length - 1)
                {
                    item1.holdEnabled = false;
                }

                var childObj = TextItemList[i].GetComponent<RectTransform>().Find("Child");
                if (childObj != null && i == 0)
                {
                    InitItem1Child(childObj, m_DataRecord[0]);
                }
            }
        }
        
        /// <summary>
        /// Colours the first idx of eleven bar images with the highlight colour and the rest with
        /// the common colour, so step 4 lights images 0 to 3. The Child must therefore contain at
        /// least eleven images.
        /// </summary>
        void InitItem1Child(Transform childTransform, int idx)
        {
            var childList = childTransform.GetComponentsInChildren<Image>();
            for (int i = 0; i < 11; ++i)
            {
                if (i < idx)
                {
                    childList[i].color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
                }
                else
                {
                    childList[i].color = TMonoSingleton<TUIManager>.instance.menuManager.commonColor;
                }
            }

            // With exactly twelve images, the second-to-last turns black at step 0 and the last
            // turns black at step 10; otherwise both use the highlight colour.
            if(childList.Length == 12)
            {
                childList[childList.Length - 2].color = (idx == 0) ? Color.black : TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
                childList[childList.Length - 1].color = (idx == 10) ? Color.black : TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;
            }            

            // The RTPC takes ten times the step, so step 4 sends 40 and step 10 sends 100.
            AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, idx * 10);
        }
        #endregion

        #region Action
        // back to level entrance 
        void Back()
        {
            // Persists the options, including any volume written by UpdateItemChild, after
            // returning to the settings page.
            TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSettingsActive(true, false);
            TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
        }

        /// <summary>
        /// Maps an item's GameObject name to its row index, returning int.MaxValue when no name
        /// matches.
        /// </summary>
        int TriggleIndex(string itemName)
        {
            for (int i = 0; i < TextItemList.Length; ++i)
            {
                if (itemName.Equals(TextItemList[i].gameObject.name))
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Only the Back row (index 1) responds to a trigger; the volume row changes through axis
        /// input instead.
        /// </summary>
        protected override void TriggerAction(string parentName, string aname)
        {
            int idx = TriggleIndex(aname);

            if (idx == 1)
            {
                Back();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Reacts to joystick input only. After the base vertical move, horizontal input steps the
        /// highlighted row's value by one. Only row 0 passes the bounds check, because m_DataRecord
        /// has one slot. Example: at step 10, pushing right gives 11, which fails the below-11
        /// check, so nothing changes.
        /// </summary>
        void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            base.UIDelayJoystickAxisAction(param);

            var data = param as UIDelayJoystickAxisEvent;
            if (data == null)
                return;

            int idx = LevelHightlightIndex();

            Debug.Log("LevelHightlightIndex:" + idx);

            if (m_DataRecord != null && idx < m_DataRecord.Length)
            {
                if (data.horizontal < 0)
                {
                    Debug.Log("left");
                    int idx2 = m_DataRecord[idx] - 1;
                    if (idx2 >= 0 && idx2 < 11)
                    {
                        UpdateItemChild(idx, idx2);
                    }
                }
                else if (data.horizontal > 0)
                {
                    Debug.Log("right");
                    int idx2 = m_DataRecord[idx] + 1;
                    if (idx2 >= 0 && idx2 < 11)
                    {
                        UpdateItemChild(idx, idx2);
                    }
                }
                else
                {
                    Debug.Log("== 0");
                }
            }
        }

        /// <summary>
        /// On the volume row the incoming child index is shifted up by one. Child 0 therefore sets
        /// step 1, child 9 sets step 10, and children 10 and 11 become 11 and 12, which
        /// UpdateItemChild treats as step down and step up. Other rows pass the index through
        /// unchanged.
        /// </summary>
        public override void UpdateItemChildWithIndex(int childIdx)
        {
            var idx = LevelHightlightIndex();
            childIdx = (idx == 0) ? childIdx + 1 : childIdx;

            UpdateItemChild(idx, childIdx);
        }

        /// <summary>
        /// Only row 0 changes anything; higher rows return early or fall through. Record 0 to 10
        /// sets the step directly, while 11 lowers and 12 raises the current step by one, applied
        /// only when the result stays within 0 to 10. A select sound plays on every row-0 call,
        /// even when the value is unchanged.
        /// </summary>
        void UpdateItemChild(int itemIdx, int record)
        {
            if(itemIdx > 1)
            {
                return;
            }
            
            var childObj = TextItemList[itemIdx].GetComponent<RectTransform>().Find("Child");
            if (itemIdx == 0)    // 音量
            {
                TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuSelectKey);
                if(record >= 0 && record <= 10)
                {
                    m_DataRecord[itemIdx] = record;
                    // Writing to gameOptionSet here is what Back later saves.
                    TMonoSingleton<TUIManager>.instance.gameOptionSet.audioVolume = record;
                    InitItem1Child(childObj, record);

                    AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, record * 10);
                }
                else if(record == 11)
                {
                    if (m_DataRecord[itemIdx] > 0 && m_DataRecord[itemIdx] <= 10)
                    {
                        record = m_DataRecord[itemIdx] - 1;
                        m_DataRecord[itemIdx] = record;
                        TMonoSingleton<TUIManager>.instance.gameOptionSet.audioVolume = record;
                        InitItem1Child(childObj, record);

                        AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, record * 10);
                    }
                }
                else if(record == 12)
                {
                    if (m_DataRecord[itemIdx] >= 0 && m_DataRecord[itemIdx] < 10)
                    {
                        record = m_DataRecord[itemIdx] + 1;
                        m_DataRecord[itemIdx] = record;
                        TMonoSingleton<TUIManager>.instance.gameOptionSet.audioVolume = record;
                        InitItem1Child(childObj, record);

                        AkSoundEngine.SetRTPCValue(TConstants.WwiseStopAudioOutputKey, record * 10);
                    }
                }                
            }
        }
        #endregion
        
        /// <summary>
        /// Requires m_DataRecord from Init; copies the saved volume step into the single record
        /// slot.
        /// </summary>
        void InitDataRecord()
        {
            m_DataRecord[0] = TMonoSingleton<TUIManager>.instance.gameOptionSet.audioVolume;
        }

        /// <summary>
        /// Forwards joystick interact presses to TLevel only while this page's GameObject is
        /// active.
        /// </summary>
        void UIInteractAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            if (!gameObject.activeSelf)
                return;

            base.UIInteractAction(param);
        }

        /// <summary>
        /// Return is joystick-only and escape is for every other input type; both play the back
        /// sound before going back.
        /// </summary>
        void UIReturnAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;

            var data = param as UIReturnButtonEvent;
            if (data == null)
                return;
            if (data.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        void UIEscapeAction(TGameObjEvent param)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
                return;

            var data = param as UIEscapeButtonEvent;
            if (data == null)
                return;
            if (data.isButtonDown)
            {
                PlayBackSound();
                Back();
            }
        }

        /// <summary>
        /// Calls Init here when Awake has not run, because the object was never active. Opening
        /// re-reads the saved volume and the language, redraws the rows and, if asked, highlights
        /// the first row. Closing only removes the listeners.
        /// </summary>
        public override void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            if(m_DataRecord == null)
            {
                Init();
            }

            if (isActive)
            {
                RegisterLevelListener();

                InitDataRecord();
                m_SystemLanguage = TMonoSingleton<TUIManager>.instance.SystemLanguage;
                RefreshInterface();

                if (highlightFirstItem)
                {
                    HightFirstItem();
                }
            }
            else
            {
                UnRegisterLevelListener();
            }
            gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Handlers are added on opening and removed on closing, so the page receives input only
        /// while it is open.
        /// </summary>
        void RegisterLevelListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }

        void UnRegisterLevelListener()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, UIInteractAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, UIReturnAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UI_EscapeButton, UIEscapeAction);
        }
    }
}
