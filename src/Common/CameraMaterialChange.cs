/*
 * Around each render of the attached camera, this pushes that camera and the leftDir flag to the
 * assigned shadow caster before rendering and resets it afterward. It does nothing while
 * shadowCastObj is null.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
[ExecuteInEditMode]
public class CameraMaterialChange : MonoBehaviour
{
    private Camera attachCamera;
    public bool leftDir;

    public ShadowCasterObject shadowCastObj { get; set; }

	void Awake()
    {
        shadowCastObj = null;
        attachCamera = GetComponent<Camera>();
	}
	
    void OnPreRender()
    {
        if (shadowCastObj && attachCamera)
            shadowCastObj.SetShaderParameter(attachCamera, leftDir);
    }

    void OnPostRender()
    {
        if (shadowCastObj)
            shadowCastObj.ResetShaderParameter();
    }
}
}
