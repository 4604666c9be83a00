/*
 * Base component with an empty, overridable click hook that receives the clicked GameObject.
 */
using UnityEngine;

public class TSecondInteractObjDispatcher : MonoBehaviour
{
    public virtual void OnClicked(GameObject gameObject)
    {
    }
}
