/*
 * A PlayMaker action that reads the GateStepControllers on the given object and stores the index
 * of the gate holding the player in an FSM int variable. The variable is left unchanged when the
 * object, component or variable is missing. The action finishes on entry.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Assets.Scripts.Game.Book.GameLogic;

namespace Assets.Scripts.Game.Book.PlayMaker
{
	[ActionCategory("TOS")]
	[HutongGames.PlayMaker.Tooltip("Get Player Entered Gate Index")]
	public class TGetPlayerEnteredGateIndex : FsmStateAction
	{
		[CheckForComponent(typeof(GateStepControllers))]
		public FsmGameObject gatesObject;
		[UIHint(UIHint.Variable)]
		public FsmInt storeGateIndex;

		public override void Reset()
		{
			gatesObject = null;
			storeGateIndex = null;
		}

		public override void OnEnter()
		{
			if(gatesObject.Value)
			{
				GateStepControllers gates = gatesObject.Value.GetComponent<GateStepControllers>();
				if(null != gates && storeGateIndex != null)
				{
					storeGateIndex.Value = gates.GetPlayerEnteredGateIndex();
				}
			}
			Finish();
		}
	}
}
