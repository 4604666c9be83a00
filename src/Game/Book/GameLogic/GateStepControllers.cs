/*
 * Returns the index of the first gate, in array order, whose player flag is set, or -1 when no
 * gate has it set.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class GateStepControllers : MonoBehaviour
	{
		public GateStepController[] gates = new GateStepController[0];

		public int GetPlayerEnteredGateIndex()
		{
			for(int i=0;i<gates.Length;++i)
			{
				if(gates[i].isPlayerEntered)
					return i;
			}
			return -1;
		}
	}
}
