/*
 * Copies the scene's ambient sky color from RenderSettings into four floats in r, g, b, a order,
 * and writes it back on Restore.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
	public class TSceneDataEnvironmentUnit
	{
		public float[] ambSkyColor = new float[4] ;

		public void Extract()
        {
            ambSkyColor[0] = RenderSettings.ambientSkyColor.r;
            ambSkyColor[1] = RenderSettings.ambientSkyColor.g;
            ambSkyColor[2] = RenderSettings.ambientSkyColor.b;
            ambSkyColor[3] = RenderSettings.ambientSkyColor.a;
        }

        public void Restore()
        {
            // All four channels are assigned from the array before the Color is used.
            Color ambColor;
            ambColor.r = ambSkyColor[0];
            ambColor.g = ambSkyColor[1];
            ambColor.b = ambSkyColor[2];
            ambColor.a = ambSkyColor[3];
		    RenderSettings.ambientSkyColor = ambColor;
        }
	}
}
