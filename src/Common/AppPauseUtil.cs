using UnityEngine;

namespace Assets.Scripts.Common
{
    // Pauses the game (time, in-game sounds, videos through GamePausedEvent) while a menu or a load fade is up.
    public static class AppPauseUtil
    {
        private static bool m_Paused = false;
        private static float m_TimeScale = 1f;
        private static GamePausedEvent m_GamePausedEvent = new GamePausedEvent();

        public static bool CheckPauseState()
        {
            return m_Paused;
        }

        // stopAudio: the scene is being left, stop the in-game sounds instead of resuming them.
        // pauseAudio: pause / resume the in-game sounds together with the game.
        public static void PauseGame(bool pause, bool stopAudio = false, bool pauseAudio = true)
        {
            bool changed = pause != m_Paused;
            if (changed)
            {
                if (pause)
                {
                    m_TimeScale = Time.timeScale;
                    Time.timeScale = 0f;
                }
                else
                {
                    Time.timeScale = m_TimeScale;
                }
                m_Paused = pause;
            }

            TEventManager eventManager = TMonoSingleton<TEventManager>.instance;
            if (eventManager == null)
            {
                return;
            }
            if (pauseAudio && (changed || stopAudio))
            {
                string key = pause ? "Pause_All" : (stopAudio ? TConstants.WwiseStopInGameKey : "Resume_All");
                AkSoundEngine.PostEvent(key, eventManager.gameObject);
            }
            if (changed)
            {
                m_GamePausedEvent.gamePaused = pause;
                eventManager.SendEvent(m_GamePausedEvent);
            }
        }
    }
}
