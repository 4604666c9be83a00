/*
 * Captures the UI bag's items as name and texture pairs and rebuilds the bag from them later. This
 * is done either directly or through a coroutine that first destroys the existing item objects and
 * sets bit 4 of the scene data manager's load flags while it runs. Compare always reports a
 * difference.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataBagItemUnit
    {
        public string itemName;
        public string itemTexture;
    }

    public class TSceneDataBagManagerUnit : TSceneDataComponentUnit
    {
        public List<TSceneDataBagItemUnit> bagItemList = new List<TSceneDataBagItemUnit>();

        public override void Extract(Component target)
        {
            TUIBagManager bagMgr = target as TUIBagManager;
            bagItemList.Clear();
            string itemName, itemTexture;
            TSceneDataBagItemUnit itemUnit;
            // Items are read from the UI manager singleton's bag, not from target; indices whose
            // name and texture lookup fails are skipped.
            for (int i = 0; i < TMonoSingleton<TUIManager>.instance.uibagManager.ItemCount(); ++i)
            {
                if (TMonoSingleton<TUIManager>.instance.uibagManager.TryGetItemNameAndTextureName(i, out itemName, out itemTexture))
                {
                    itemUnit = new TSceneDataBagItemUnit() {itemName = itemName, itemTexture = itemTexture};
                    bagItemList.Add(itemUnit);
                }
            }
            base.Extract(target);
        }

        public IEnumerator RestorCoroutine(Component target)
        {
            // Bit 4 stays set across both yielded frames and is cleared only when the coroutine
            // runs to its end.
            TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess |= 4u;
            TUIBagManager bagManager = target as TUIBagManager;

            // Destroy is deferred to the end of the frame, so childCount does not shrink inside
            // this loop. The yield below lets the destruction finish before Restore adds buttons.
            for (int i = 0; i < bagManager.bagContent.transform.childCount; )
            {
                Object.Destroy(bagManager.bagContent.transform.GetChild(i).gameObject);
                ++i;
            }
            yield return null;
            Restore(target);
            yield return null;
            TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess &= ~4u;
        }
        public override void Restore(Component target)
        {
            TUIBagManager bagManager = target as TUIBagManager;
            bagManager.ClearItemButtons();
            foreach (TSceneDataBagItemUnit item in bagItemList)
            {
                if(item != null)
                    bagManager.AddItemButton(item.itemName, item.itemTexture);
            }
            base.Restore(target);
        }

        public override bool Compare(Component target)
        {
            // Always false, so a bag snapshot never counts as matching.
            return false;
        }
    }
}
