/*
 * Animates a Light's cookie by stepping through textures at speed frames per second. With speed 10
 * and 4 textures, each texture shows for 0.1 seconds before the cycle restarts.
 */
using UnityEngine;

namespace Assets.Scripts.Game.HallOfDoors.GameLogic
{
	public class AnimCookie : MonoBehaviour
	{ 
        public Texture[] textures;
        public float speed;
        float t;

        Light sl;

	    void Start ()
	    {
		    sl = GetComponent<Light>();
	    }
	
	    void Update ()
	    {
            t += Time.deltaTime * speed;

            // Resetting to 0 drops any fractional overshoot, which keeps the index inside the
            // array.
            if (t >= textures.Length)
            {
                t = 0;
            }

            sl.cookie = textures[Mathf.FloorToInt(t)];
        }
    }
}
