/*
 * Shows a modal dialog whose title and single alert item are localized from the UI manager's
 * current language, and keeps the game paused while it is visible. SetLevelActive pauses the game
 * and refreshes the text before showing the object. Update then waits for the Interact button
 * release, but only in joystick mode. On release it either returns focus to the menu's current
 * level or closes the menu and resumes the game.
 */
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.UI;
using TInternationalization = Assets.Scripts.Common.TInternationalization;

namespace Assets.Scripts.Common
{
    public class TLevelDialog : TLevel
    {
        public Text TitleItem;
        public Text AlertItem;

        private readonly System.Collections.Generic.List<string[]>
            m_InternationalizationText =
                new System.Collections.Generic.List<string[]>
                {
                    TInternationalization.No,
                    TInternationalization.Yes,
                };

        private void Init()
        {
        }

        private void Awake()
        {
            Init();
        }

        // Use this for initialization
        private void Start()
        {
            base.Start();
            RefreshInterface();
        }

        private void RefreshInterface()
        {
            TitleItem.font =
                TMonoSingleton<TUIManager>.instance.menuManager.GetFont(
                    TMonoSingleton<TUIManager>.instance.SystemLanguage);
            // The title is drawn 50 points larger than normal menu text, so a menu font size of 40
            // gives a title of 90.
            TitleItem.fontSize =
                TMonoSingleton<TUIManager>.instance.menuManager.GetFontSize(
                    TMonoSingleton<TUIManager>.instance.SystemLanguage) + 50;
            TitleItem.color = TMonoSingleton<TUIManager>.instance.menuManager.highlightColor;

            //display the big letter 
            TitleItem.text =
                TInternationalization.JoystickConnectionError[TMonoSingleton<TUIManager>.instance.SystemLanguage];
            // Every localized table is indexed by the UI manager's language number, so that number
            // must be a valid index in each table used here.
            AlertItem.text = TInternationalization.Yes[TMonoSingleton<TUIManager>.instance.SystemLanguage];
        }

        private void Update()
        {
            //only respond in joystick mode
            if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
                return;
            if (!gameObject.activeSelf)
                return;

            // GetButtonUp is true only on the frame the button is released, so holding the button
            // does not repeat the action.
            if (Input.GetButtonUp("Interact"))
            {
                //hide dialog and show the current menu, or close the menu when there is none
                if (TMonoSingleton<TUIManager>.instance.menuManager.LevelCurrent != null)
                {
                    // With a menu level open, focus goes back to it without highlighting its first
                    // item, and the dialog hides itself. Otherwise there is no level to return to,
                    // so the menu is hidden and the pause applied in SetLevelActive is lifted.
                    TMonoSingleton<TUIManager>.instance.menuManager.LevelCurrent.
                        GetComponent<TLevel>().SetLevelActive(true, false);
                    SetLevelActive(false, false);
                }
                else
                {
                    TMonoSingleton<TUIManager>.instance.menuManager.HideMenu();
                    AppPauseUtil.PauseGame(false, false, true);
                }
            }
        }

        protected override void TriggerAction(string parentName, string aname)
        {
        }

        public void ActiveAlertButton(bool isActive)
        {
            AlertItem.gameObject.SetActive(isActive);
            // The alert item is highlighted even when isActive is false, so it needs a TMenuItem
            // component whatever the flag.
            AlertItem.GetComponent<TMenuItem>().Hightlight();
        }

        public override void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            if (isActive)
            {
                // Hiding through this method does not unpause; the Update path does that.
                AppPauseUtil.PauseGame(true, false, true);
                RefreshInterface();
            }

            gameObject.SetActive(isActive);
        }
    }
}
