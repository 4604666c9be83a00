/*
 * Shows a back button bound to one PlayMaker FSM. A click, when allowed, hides the button, forces
 * that FSM into its start state, and then undoes the interaction setup. HideBack drops the FSM
 * reference, so later clicks do nothing until ShowBack runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Common
{
    // 返回按钮：交互时显示，点击后让交互的FSM回到起始状态
    public class TUIBackManager : MonoBehaviour
    {
        /// <summary>
        /// Target of SetState; every FSM passed to ShowBack needs a state with exactly this name.
        /// </summary>
        private const string kBackStateName = "TOS START";

        private GameObject m_Back;
        private PlayMakerFSM m_BackPlayMakerFSM;

        // 是否允许返回（谜题过程中可临时禁止）
        public bool activeBackButton { get; set; }

        // 返回按钮是否处于显示状态
        public bool isActive { get; private set; }

        void Awake()
        {
            Transform back = transform.Find("Back");
            // Uses a direct child named "Back" when present, else this object itself, which is
            // then what ShowBack and HideBack toggle.
            m_Back = back != null ? back.gameObject : gameObject;

            Button button = m_Back.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(BackCallback);
            }
            activeBackButton = true;
        }

        public void ShowBack(PlayMakerFSM backPlayMakerFSM)
        {
            m_BackPlayMakerFSM = backPlayMakerFSM;
            isActive = true;
            m_Back.SetActive(true);
        }

        public void HideBack()
        {
            m_BackPlayMakerFSM = null;
            isActive = false;
            m_Back.SetActive(false);
        }

        public void BackCallback()
        {
            // Ignored while back is disallowed or before ShowBack; in the disallowed case the
            // button stays visible.
            if (!activeBackButton || m_BackPlayMakerFSM == null)
            {
                return;
            }

            // Local copy because HideBack clears m_BackPlayMakerFSM before the state change.
            PlayMakerFSM fsm = m_BackPlayMakerFSM;
            HideBack();
            fsm.SetState(kBackStateName);

            // 退出交互：撤销TStartInteract的设置（二层交互、IK、隐藏玩家、交互状态）
            if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager != null)
            {
                TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager.deactivate();
            }
            // Looked up on the FSM's own GameObject; when it is absent there is no IK to stop.
            IKTriggerController ikCtrl = fsm.GetComponent<IKTriggerController>();
            if (ikCtrl != null)
            {
                ikCtrl.StopIKProcess();
            }
            TMonoSingleton<TEventManager>.instance.SendEvent(new GamePlayerVisibleStateEvent { visibleState = true });
            TMonoSingleton<TEventManager>.instance.SendEvent(new InteractStateEvent { enableInteractState = false });
        }
    }
}
