/*
 * Saves a TShadowProjector's enabled flag and its bound shadow caster. The caster is stored as the
 * scene-data index of its game object, with -1 meaning none. Restore resolves the index back to a
 * game object and takes its ShadowCasterObject component.
 */
using Assets.Scripts.Common.Components;
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataShadowProjectorUnit : TSceneDataComponentUnit
    {
        public bool enableShadowProjector;
        /// <summary>
        /// -1 when no caster is bound. Otherwise this is the index sceneData gives the caster's
        /// game object.
        /// </summary>
        public int bindShadowCastObjIndex;
        public override void Extract(UnityEngine.Component target)
        {
            TShadowProjector shadowProj = target as TShadowProjector;
            enableShadowProjector = shadowProj.enableShadowProjector;
            if(shadowProj.bindShadowCasterObj != null)
            {
                bindShadowCastObjIndex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(shadowProj.bindShadowCasterObj.gameObject);
            }
            else
            {
                bindShadowCastObjIndex = -1;
            }
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            TShadowProjector shadowProj = target as TShadowProjector;
            shadowProj.enableShadowProjector = enableShadowProjector;
            // The lookup runs even for -1. A null result clears the binding, and a found object
            // supplies its ShadowCasterObject component.
            GameObject go = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(bindShadowCastObjIndex);
            if (go != null)
            {
                shadowProj.bindShadowCasterObj = go.GetComponent<ShadowCasterObject>();
            }
            else
            {
                shadowProj.bindShadowCasterObj = null;
            }
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            TShadowProjector shadowProj = target as TShadowProjector;
            if(shadowProj.enableShadowProjector != enableShadowProjector)
            {
                return false;
            }

            // An unbound caster matches only a stored -1. A bound one matches when its game
            // object's current index equals the stored index.
            if(shadowProj.bindShadowCasterObj == null)
            {
                if(bindShadowCastObjIndex != -1)
                {
                    return false;
                }
            }
            else
            {
                if(TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(shadowProj.bindShadowCasterObj.gameObject) != bindShadowCastObjIndex)
                {
                    return false;
                }
            }
            return base.Compare(target);
        }
    }
}
