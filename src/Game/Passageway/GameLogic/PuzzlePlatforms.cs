/*
 * Resets a jump-platform puzzle: every enabled JumpTransPlatform returns to its Awake pose, then
 * an assigned jump platform clears its nav-mesh links and rebuilds navigation and links.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
    /// <summary>
    /// 跳跃平台谜题舞台：开始时恢复平台位置，重建导航网格与跳跃连接
    /// </summary>
    public class PuzzlePlatforms : MonoBehaviour
    {
        public PassageWayPuzzleJumpPlatform jumpPlatform;

        public void InitStage()
        {
            List<JumpTransPlatform> platforms = JumpTransPlatform.GetJumpTransPlatformList();
            for (int i = 0; i < platforms.Count; ++i)
            {
                platforms[i].ResetPlatform();
            }
            // Platforms are reset before the rebuild, so navigation is built from the restored
            // positions.
            if (jumpPlatform)
            {
                jumpPlatform.ClearNavMeshLink();
                jumpPlatform.BuildNavigation();
                jumpPlatform.BuildNavMeshLink();
            }
        }
    }
}
