/*
 * Finds the CameraProjModeSwitcher on the main camera and starts a blend to orthographic or
 * perspective over blendTime seconds. Finishing is left to OnUpdate, which ends the action once
 * the switcher stops blending, or on the first update if no switcher exists.
 */
using HutongGames.PlayMaker;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    public class TSwitchCameraProjMode : FsmStateAction
    {
        private CameraProjModeSwitcher projModeSwitcher;
        public FsmBool orthoMode = true;
        public FsmFloat blendTime = 1.0f;

        public override void Reset()
        {
            orthoMode = true;
            blendTime = 1.0f;
        }

        public override void OnEnter()
        {
            projModeSwitcher = UnityEngine.Camera.main.gameObject.GetComponent<CameraProjModeSwitcher>();

            if (projModeSwitcher)
            {
                projModeSwitcher.ProjModeBlender(orthoMode.Value, blendTime.Value);
            }
        }

        public override void OnUpdate()
        {
            // The missing-switcher check comes first, so an absent component finishes the action
            // instead of being dereferenced.
            if (!projModeSwitcher || !projModeSwitcher.isBlending)
            {
                Finish();
            }
        }
    }

}
