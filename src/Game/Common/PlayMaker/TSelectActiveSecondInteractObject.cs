/*
 * PlayMaker action that, only under joystick input, selects one active second-layer interact
 * object in the owner's TSecondInteractObjectManager. If a specific object is given and it is
 * active, that object is selected. If no object is given, the first active entry in the manager's
 * list is chosen. With isSelectBag set, the selection is made with the second argument false and
 * the manager is flagged with isBagInteractState. The action finishes in the same frame on every
 * path.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
	using Assets.Scripts.Common;
	using Assets.Scripts.Game.Common.GameLogic;

	[HutongGames.PlayMaker.ActionCategory("TUI")]
	[HutongGames.PlayMaker.Tooltip("选中激活二层交互对象")]
	public class TSelectActiveSecondInteractObject : HutongGames.PlayMaker.FsmStateAction
	{
		[HutongGames.PlayMaker.Tooltip("TSecondInteractObjectManager对象")]
		[HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmOwnerDefault ownerGameObject;
		[HutongGames.PlayMaker.Tooltip("需要选中的二层交互对象，这个二层交互对象需要已经激活")]
		public HutongGames.PlayMaker.FsmGameObject secondInteractGameObject;
		public HutongGames.PlayMaker.FsmBool isSelectBag;

		public override void Reset()
		{
			ownerGameObject = null;
			secondInteractGameObject = null;
			isSelectBag = false;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			// Any input type other than Joystick ends the action here without touching the
			// selection.
			if (TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Joystick)
			{
				Finish();
				return;
			}
			if (ownerGameObject != null)
			{
				GameObject go = this.Fsm.GetOwnerDefaultTarget(ownerGameObject);
				if (go != null)
				{
					TSecondInteractObjectManager _manager = go.GetComponent<TSecondInteractObjectManager>();

					// A given object that is inactive or lacks TSecondInteractObject leads to no
					// selection at all; it does not fall back to the search below.
					if (secondInteractGameObject != null && secondInteractGameObject.Value != null)
					{
						TSecondInteractObject _object = secondInteractGameObject.Value.GetComponent<TSecondInteractObject>();

						if (_object != null && _manager != null && _object.isActive)
						{
                            if(!isSelectBag.Value)
                            {
                                _manager.SetCurrentSelectIndex(secondInteractGameObject.Value, true);
                            }
                            else
                            {
                                _manager.SetCurrentSelectIndex(secondInteractGameObject.Value, false);
                                _manager.isBagInteractState = true;
                            }
						}
					}
					else
					{
						for (int _index = 0; _index < _manager.secondInteractObjects.Count; _index++)
						{
							if (_manager.secondInteractObjects[_index].isActive)
							{
                                if(!isSelectBag.Value)
                                {
                                    _manager.SetCurrentSelectIndex(_manager.secondInteractObjects[_index].gameObject, true);
                                }
                                else
                                {
                                    _manager.SetCurrentSelectIndex(_manager.secondInteractObjects[_index].gameObject, false);
                                    _manager.isBagInteractState = true;
                                }
								// The loop stops at the first active entry, so only one object is
								// selected. If no entry is active, nothing changes.
								break;
							}
						}
					}
				}
			}

			Finish();
		}
	}
}
