/*
 * A PlayMaker action that recolors one numbered group of lights under a parent object. Group N is
 * the parent's child at index N-1. Every light in that group gets either the on color or the off
 * color written to its material's _red property. Group 0 selects nothing. The action finishes on
 * entry in every case.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Assets.Scripts.Game.Attric.PlayMaker
{
    [ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Turn lights on off")]
    public class TToggleLightgroup : FsmStateAction
    {
        public FsmGameObject parentNode;
        public FsmInt group;
        public FsmBool on;
      
        public override void Reset()
        {
            parentNode = null;
            group = 0;
            on = true;
        }

        public override void OnEnter()
        {
            if (parentNode.Value)
            {
                GameObject target = parentNode.Value;
                if (target && group.Value!= 0)
                {
                    // Group 1 maps to child 0, group 2 to child 1, and so on.
                    Transform group_node = target.transform.GetChild(group.Value - 1);
                    Color on_off = (on.Value) ? new Color(0.7647059f, 0.5019608f, 0.02745098f) : new Color(0.21176471f, 0.20784314f, 0.20392157f);
                    for (int i = 0; i < group_node.childCount; ++i)
                    {
                        // Each light's renderer sits on the light's first child. Materials without
                        // a _red property are left alone.
                        Material mat = group_node.GetChild(i).GetChild(0).GetComponent<MeshRenderer>().material;
                        if (mat.HasProperty("_red"))
                            mat.SetColor("_red", on_off);
                    }
                }
            }
            Finish();
        }
    }
}
