// Stand-in for the game's Steam client wrapper (a sign-in service not rebuilt): the game language comes from a host
// setting and unlocked achievements are printed.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.TSteam
{
    public class TSteamManager : MonoBehaviour
    {
        // Steam's language code as the client would report it.
        public static string HostLanguage = "english";

        // Steam language codes in the order of the game's language list.
        private static readonly string[] s_Languages =
        {
            "english", "schinese", "tchinese", "japanese", "koreana", "thai", "vietnamese", "french",
            "russian", "german", "italian", "turkish", "spanish", "portuguese", "polish"
        };

        private TSteamStatsAndAchievementsManager m_Stats;

        public TSteamStatsAndAchievementsManager steamStatsAndAchievementsManager
        {
            get
            {
                if (m_Stats == null)
                {
                    m_Stats = GetComponent<TSteamStatsAndAchievementsManager>();
                    if (m_Stats == null)
                    {
                        m_Stats = gameObject.AddComponent<TSteamStatsAndAchievementsManager>();
                    }
                }
                return m_Stats;
            }
        }

        public int GetCurrentGameLanguageIndex()
        {
            int index = System.Array.IndexOf(s_Languages, HostLanguage);
            return index < 0 ? 0 : index;
        }
    }

    public class TSteamStatsAndAchievementsManager : MonoBehaviour
    {
        private readonly HashSet<int> m_Unlocked = new HashSet<int>();

        public void UnlockAchievement(int achievementIndex)
        {
            if (m_Unlocked.Add(achievementIndex))
            {
                System.Console.Out.WriteLine("[Steam] achievement " + achievementIndex);
            }
        }
    }
}
