// Stand-in for UnityEngine and PlayMaker together: the bare [Tooltip] in files that import both UnityEngine and HutongGames.PlayMaker.
// A global-namespace type is found before the types of using directives, so [Tooltip] lands here instead of being ambiguous (CS0104)
// between UnityEngine.TooltipAttribute and HutongGames.PlayMaker.TooltipAttribute. The qualified names keep their own classes.
using System;

[AttributeUsage(AttributeTargets.All)]
public sealed class TooltipAttribute : Attribute
{
    public readonly string tooltip;

    public TooltipAttribute(string tooltip)
    {
        this.tooltip = tooltip;
    }
}
