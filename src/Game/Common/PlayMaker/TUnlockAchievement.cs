/*
 * PlayMaker action that asks the Steam manager's stats-and-achievements manager to unlock
 * achievementIndex, then finishes immediately. If that manager is absent it just finishes.
 * OnUpdate is empty because the action never stays active past OnEnter.
 */
using HutongGames.PlayMaker;
using Assets.Scripts.TSteam;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    public class TUnlockAchievement : FsmStateAction
    {
        [RequiredField]
        [Tooltip("成就编号")]
        public FsmInt achievementIndex;

        public override void Reset()
        {
            achievementIndex = 0;
        }

        public override void OnEnter()
        {
            if (TGameObjectSingleton<TSteamManager>.instance.steamStatsAndAchievementsManager)
            {
                TGameObjectSingleton<TSteamManager>.instance.steamStatsAndAchievementsManager.UnlockAchievement(achievementIndex.Value);
            }

            Finish();
        }

        public override void OnUpdate()
        {

        }
    }
}
