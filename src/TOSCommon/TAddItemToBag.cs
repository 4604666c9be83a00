/*
 * A PlayMaker action that opens the bag and adds an item button with a given texture at the owner
 * object's position. It then either finishes at once or, when isSync is set, waits for a duration
 * taken from the bag manager.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Assets.Scripts.Common;

namespace Assets.Scripts.TOSCommon
{
    [ActionCategory("TOS/UI")]
    [HutongGames.PlayMaker.Tooltip("添加item 到 背包")]
    public class TAddItemToBag : FsmStateAction
    {
        private float m_EndTime;
        private string m_ErrorMessage;
        private string m_LastTextureName = string.Empty;
        private float m_StartTime;

        [RequiredField]
        [HutongGames.PlayMaker.Tooltip("GameObject that sends the message.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [HutongGames.PlayMaker.Tooltip("Set Item Name whick compare to the target name.")]
        public FsmString itemName;
        
        [RequiredField]
        public FsmString textureName;

        [RequiredField]
        [HutongGames.PlayMaker.Tooltip("是否添加item后，继续执行")]
        public FsmBool isSync;

        public override void Reset()
        {
            // Only the owner and item name are cleared; textureName and isSync keep their values.
            gameObject = null;
            itemName = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                Debug.Log("GameObject is null");
                return;
            }


            // When the bag is closed, the wait also covers its opening time. For example,
            // bagOpenTime 0.5 and addItemDuraction 1 give 1.5 seconds, against 1 second when the
            // bag is already open.
            m_EndTime = TUIManager.instance.uibagManager.BagState == TBagOpenState.Close ? TUIManager.instance.uibagManager.bagOpenTime + TUIManager.instance.uibagManager.addItemDuraction : TUIManager.instance.uibagManager.addItemDuraction;

            DoAction();
            m_StartTime = 0;
            if (!isSync.Value)
            {
                Finish();
                return;
            }
        }

        public override void OnUpdate()
        {
            if (!isSync.Value) { return; }

            // m_StartTime is an elapsed-time counter reset in OnEnter, not a timestamp. Finish
            // fires on the first frame it passes m_EndTime.
            m_StartTime += Time.deltaTime;
            if (m_StartTime > m_EndTime){
                Finish();
            }
        }

        private void DoAction()
        {
            TUIManager.instance.uibagManager.OpenBagAndAddItemButton(itemName.Value, textureName.Value, Fsm.GetOwnerDefaultTarget(gameObject).transform.position);
        }

        /// <summary>
        /// Caches the result so the sprite check reruns only when textureName differs from the last
        /// checked value.
        /// </summary>
        public override string ErrorCheck()
        {
            if (m_LastTextureName.Equals(textureName.Value))
                return m_ErrorMessage;
            m_LastTextureName = textureName.Value;
            m_ErrorMessage = TUIBagManager.CheckSpriteName(textureName.Value);
            return m_ErrorMessage;
        }
    }
}
