/*
 * Runs the entry scene's startup. It subscribes to joystick-connection events, plays the menu
 * sound for a fixed key, shows the menu and opens one level panel. It then keeps player input off
 * for three seconds with a coroutine. Which panel opens depends first on whether the terms were
 * accepted, then on the UI manager's hasRun flag. If the scene is destroyed before the coroutine
 * finishes, OnDestroy turns input back on; m_InputControllerEnabled tells OnDestroy whether the
 * coroutine already did this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TMainEntrance : MonoBehaviour
    {
        /// <summary>
        /// The coroutine sets this after it has re-enabled input. OnDestroy reads it to decide
        /// whether input still needs restoring.
        /// </summary>
        bool m_InputControllerEnabled = false;

        void Start()
        {
            // 监听JOYSTICK控制
            if (TMonoSingleton<TEventManager>.instance != null)
            {
                // The event manager is null-checked here and in OnDestroy, so a missing manager
                // only skips the joystick listener.
                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_JoystickConnected, OnJoystickConnected);
            }

			TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey (TConstants.WwisePlayMusMenutKey);

            // 默认界面
            TMonoSingleton<TUIManager>.instance.menuManager.isEntranceMenu = true;
            TMonoSingleton<TUIManager>.instance.menuManager.ShowMenu();
			// If the terms are not accepted, the terms panel opens. Otherwise hasRun chooses
			// between the level entrance panel and the save panel.
			if (TMonoSingleton<TUIManager>.instance.gameOptionSet.acceptTermsService)
            {
                // 只有同意协议了才能进入
				if (TMonoSingleton<TUIManager>.instance.hasRun)
                {
                    TMonoSingleton<TUIManager>.instance.menuManager.SetLevelEntranceActive(true, false);
                }
                else
                {
                    TMonoSingleton<TUIManager>.instance.menuManager.SetLevelSave(true, false);
                }
            }
            else
            {
                TMonoSingleton<TUIManager>.instance.menuManager.SetLevelTermsService(true, true);
            }

            // 初始状态不可控
            TPrefabSingleton<TInputManager>.instance.enableInputController = false;
            // Input is forced off just above so nothing is read during the delay.
            // EnableInputController turns it back on after 3 seconds.
            StartCoroutine(EnableInputController());
        }

        void OnDestroy()
        {
            if (TMonoSingleton<TEventManager>.instance != null)
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_JoystickConnected, OnJoystickConnected);
            }
            // 3秒未到即离开场景，归还输入控制
            if (!m_InputControllerEnabled && TPrefabSingleton<TInputManager>.instance != null)
            {
                TPrefabSingleton<TInputManager>.instance.enableInputController = true;
            }
        }

        /// <summary>
        /// 手柄连接状态变化的通知
        /// </summary>
        /// <param name="eventData"></param>
        void OnJoystickConnected(TGameObjEvent eventData)
        {
            JoystickConnectedEvent tmpEvent = eventData as JoystickConnectedEvent;
            // Events that are not a JoystickConnectedEvent are ignored.
            if (tmpEvent == null)
                return;

            // 如果处于JOYSTICK控制状态，强制改为键鼠控制
            if (TMonoSingleton<TUIManager>.instance.gameOptionSet.inputType == (int)TInputManager.InputType.Joystick
                && !tmpEvent.joystickConnected)
            {
				TMonoSingleton<TUIManager>.instance.gameOptionSet.inputType = (int)TInputManager.InputType.Mouse;
				// The new input type is applied and then saved, so the switch to mouse persists.
				// Connecting a joystick, or losing one while mouse input is set, changes nothing.
				TMonoSingleton<TUIManager>.instance.gameOptionSet.ApplyInputType(false);
				TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
            }
        }

        // 初始游戏，延后使用输入控制
        IEnumerator EnableInputController()
        {
            yield return new WaitForSeconds(3f);
            TPrefabSingleton<TInputManager>.instance.enableInputController = true;
            m_InputControllerEnabled = true;
        }
    }
}
