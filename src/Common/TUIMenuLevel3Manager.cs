/*
 * Level-three menu manager whose active method returns null.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class TUIMenuLevel3Manager : MonoBehaviour
	{
		public TMenuItem[] active()
		{
			return null;
		}
	}
}
