/*
 * Holds shared read-only settings: a debug flag, canvas and item layout sizes, an FSM event name,
 * and the names of sound events.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public static class TConstants
    {
        /// <summary>
        /// static readonly rather than const, so other assemblies read these values at run time
        /// instead of compiling in a copy.
        /// </summary>
        public static readonly bool DEBUG = true;
        public static readonly float kCanvasHeight = 2160.0f;

        /// <summary>
        /// Event and sound names are matched as strings at run time, so a misspelling is not caught
        /// by the compiler.
        /// </summary>
        public static readonly string kFSMEventItemToTarget = "TOS ITEM TO TARGET";
        public static readonly float kItemSpacingY = 0;
        /// <summary>
        /// Width and height of an item, in the same units as kItemSpacingY.
        /// </summary>
        public static readonly Vector2 kItemSize = new Vector2(200, 200);
        public static readonly float kEffectDuraction = 0.1f;

        public static readonly string UIMenuMouseOverKey = "Play_Menu_Mouse_Over";
        public static readonly string UIMenuConfirmKey = "Play_Menu_confirm";
        public static readonly string UIMenuSelectKey = "Play_Menu_Select";
        public static readonly string WwisePlayMusMenutKey = "Play_Mus_Menu";
        public static readonly string WwiseStopMusMenutKey = "Stop_Mus_Menu";
        public static readonly string WwiseStopTimelineKey = "Stop_Timeline";
        public static readonly string WwiseStopInGameKey = "Stop_Ingame";
        public static readonly string WwiseStopAudioOutputKey = "Audio_Output";
        public static readonly string WwisePlayBagConfirmKey = "Play_UI_Bag_Confirm";
        public static readonly string WwisePlayGearMoveKey = "Play_UI_Gear_Move";
        public static readonly string WwisePlayPickInbagKey = "Play_UI_Pick_In_bag";
        public static readonly string WwisePlayUIMove2TargetKey = "Play_UI_Move2Target";
        public static readonly string WwisePlayUITakeOutKey = "Play_UI_Take_Out";
    }

}
