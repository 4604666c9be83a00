// Stand-in for HighlightingSystem: a component that keeps whether its object is constantly highlighted (no rendering).
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    public bool constantlyHighlighted { get; private set; }

    public void ConstantOn()
    {
        constantlyHighlighted = true;
    }

    public void ConstantOff()
    {
        constantlyHighlighted = false;
    }
}
