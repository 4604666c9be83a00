/*
 * Moves the trail material's main texture offset across a three-by-three grid of offsets,
 * advancing one step each time updateDuration seconds have passed.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
	[RequireComponent(typeof(TrailRenderer))]
	public class TrailRendererUvAnim : MonoBehaviour {

		[SerializeField]
		public float updateDuration = 0.033f;
		private Material mat;
		private Vector2 uv;
		private float lastTime;
		// Use this for initialization
		void Start () {
			// Reading .material gives this trail its own material instance, so the offset changes
			// do not affect other renderers sharing the asset.
			mat = GetComponent<TrailRenderer>().material;
			uv = mat.GetTextureOffset("_MainTex");
			lastTime = Time.time;
		}
		
		// Update is called once per frame
		void Update () {
			if (Time.time - lastTime > updateDuration)
			{
				// Worked example: x goes 0.333, 0.666, then 0.999, which is over 0.7, so x wraps
				// to 0 and y drops by 0.333. Once y falls below -0.1, it wraps back to 0.666.
				uv.x += 0.333f;
				if (uv.x > 0.7f) 
				{
					uv.x = 0f;
					uv.y -= 0.333f;
					if(uv.y<-0.1f)
					{
						uv.y = 0.666f;
					}
				}
				mat.SetTextureOffset("_MainTex", uv);
				lastTime = Time.time;
			}
		}
	}
}
