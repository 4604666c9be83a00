/*
 * Drives one draggable item of the energy-fill puzzle. PuzzleEnergyFill reads its steps value as
 * how far energy spreads from the slot the item lands in. An optional effect object is shown only
 * while the item rests away from the spot where its first drag began.
 */
using Assets.Scripts.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Theater.GameLogic
{
    [RequireComponent(typeof(Collider))]
    public class ObjController : DragDropItemController
    {
        //for Obj Self
        public int steps = 0;

        private Collider dragButton;
        public GameObject fx;
        /// <summary>
        /// Set at the first drag only, guarded by runOnce, so every later drag compares against the
        /// same starting spot.
        /// </summary>
        private Vector3 initFxPos;
        private bool runOnce;

        public Vector2 validHalfSize
        {
            get;
            set;
        }

        public Transform centerTrans
        {
            get;
            set;
        }

        protected override void Awake()
        {
            base.Awake();
            dragButton = GetComponent<Collider>();
        }

        private void UpdateFXStatus()
        {
            if (fx != null)
            {
                // A squared distance of 0.0001 means the effect shows once the item is more than
                // 0.01 units from its start.
                fx.SetActive(Vector3.SqrMagnitude(transform.position - initFxPos) > 0.0001f);
            }
        }

        IEnumerator DelayUpdateFXStatus() 
        {
            yield return new WaitForSeconds(0.2f);
            UpdateFXStatus();
        }

        public override void OnEnterDragMode()
        {
            // Raycasts miss this collider until OnExitDragMode turns it back on.
            dragButton.enabled = false;
            if (!runOnce)
            {
                runOnce = true;
                initFxPos = transform.position;
            }
            StartCoroutine(DelayUpdateFXStatus());
            base.OnEnterDragMode();
        }

        public override void OnExitDragMode()
        {
            dragButton.enabled = true;
            UpdateFXStatus();
            base.OnExitDragMode();
        }

        public override void OnEnterDropZone(DropSlotController dropZone)
        {
            base.OnEnterDropZone(dropZone);
        }
        public override void OnExitDropZone()
        {
            base.OnExitDropZone();
        }
    }
}
