/*
 * Writes left and right border floats into the renderer's shared material, so every renderer using
 * that material sees the new borders.
 */
using UnityEngine;

namespace Assets.Scripts.Common {
[ExecuteInEditMode]
public class CommandBufferPartShadow : MonoBehaviour
{
	private Renderer rendComponent;
	
	void Awake()
	{
		rendComponent = GetComponent<Renderer>();
	}

	public void SetMaterialProperty(float leftBorder, float rightBorder)
	{
		rendComponent.sharedMaterial.SetFloat("_LeftBorder", leftBorder);
		rendComponent.sharedMaterial.SetFloat("_RightBorder", rightBorder);
	}
}
}
