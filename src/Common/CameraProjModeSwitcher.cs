/*
 * Animates a camera between perspective and orthographic projection from a coroutine, lerping each
 * of the sixteen projection matrix entries over blendTime seconds, with isBlending true while it
 * runs. ProjModeBlender starts the coroutine only when the requested mode differs from the
 * camera's current one.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Common
{
	[RequireComponent(typeof (Camera))]
	public class CameraProjModeSwitcher : MonoBehaviour
	{
		private bool _isBlending = false;
		
		public bool isBlending { get { return _isBlending;}}

		private Camera mainCamera;

		void Awake()
		{
			mainCamera = GetComponent<Camera>();
		}

		public void ProjModeBlender(bool orthoMode, float blendTime)
		{
			if(mainCamera.orthographic != orthoMode)
				StartCoroutine(ProjModeBlendProcess(orthoMode, blendTime));
		}

		/// <summary>
		/// Element-wise lerp of all sixteen entries; t is clamped to 0..1, so a late frame cannot
		/// extrapolate past the target matrix.
		/// </summary>
		void MatrixLerp(ref Matrix4x4 result, Matrix4x4 from, Matrix4x4 to, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);

			for (int i = 0; i < 16; i++)
				result[i] = Mathf.Lerp(from[i], to[i], t);
		}

		private IEnumerator ProjModeBlendProcess(bool orthoMode, float blendTime)
		{
			_isBlending = true;

            Matrix4x4 resultMat = Matrix4x4.identity;
            Matrix4x4 srcMat = mainCamera.projectionMatrix;

            Matrix4x4 dstMat;

			// The current matrix was captured above as the start; switching the mode and resetting
			// makes the camera produce the target matrix for the new mode.
			if(orthoMode)
			{
				mainCamera.orthographic = true;
				mainCamera.ResetProjectionMatrix();
				dstMat = mainCamera.projectionMatrix;
			}
			else
			{
				mainCamera.orthographic = false;
				mainCamera.ResetProjectionMatrix();
				dstMat = mainCamera.projectionMatrix;
			}

			// A blend time of zero or less skips the animation and goes straight to the new mode.
			// Example: blendTime 0.5 gives oneOverBlendTime 2, so 0.25 s in, the lerp factor is
			// 0.5.
			if(blendTime > 0.0f)
			{
				float startTime = Time.time;
				float oneOverBlendTime = 1.0f / blendTime;

				while(Time.time - startTime < blendTime)
				{
					MatrixLerp(ref resultMat, srcMat, dstMat, (Time.time - startTime) * oneOverBlendTime);
					mainCamera.projectionMatrix = resultMat;
					yield return null;
				}
			}

			// Resetting returns the projection to the camera's own parameters in the new mode, so
			// the last blended frame is replaced by the exact matrix.
			mainCamera.ResetProjectionMatrix();

			_isBlending = false;
		}
	}
}
