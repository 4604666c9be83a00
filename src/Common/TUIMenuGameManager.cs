using UnityEngine;

namespace Assets.Scripts.Common
{
	/// <summary>
	/// Has no state and does nothing in Start or Update.
	/// </summary>
	public class TUIMenuGameManager : MonoBehaviour
	{
		
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}
	}
}
