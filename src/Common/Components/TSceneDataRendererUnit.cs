/*
 * Captures and restores a renderer's enabled flag, shadow settings, per-slot material data, and,
 * for non-particle renderers, its material property block. Restore replaces any slot whose shader
 * name differs, creating a new Material from the stored shader name before applying the stored
 * data. Compare checks the base unit first, then the flags, then each material slot.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataRendererUnit : TSceneDataBaseCompUnit
    {
        public bool enableRender;
        public bool receiveShadows;
        public int shadowCastingMode;

        //数据量偏大
        public TSceneDataMatPropBlockUnit matPropBlkUnit;
        public TSceneDataMaterialUnit[] materialUnits;

        public override void Extract(UnityEngine.Component target)
        {
            Renderer renderer = target as Renderer;
            enableRender = renderer.enabled;
            receiveShadows = renderer.receiveShadows;
            shadowCastingMode = (int)renderer.shadowCastingMode;

            // Per-slot data is captured from this array, and it is also passed to the property
            // block unit alongside the block.
            Material[] materials = renderer.materials;
            MaterialPropertyBlock matPropBlk = new MaterialPropertyBlock();
            ParticleSystemRenderer particleSysMat = target as ParticleSystemRenderer;
            // Particle system renderers skip the property block entirely, so matPropBlkUnit is
            // only ever set for other renderers.
            if (particleSysMat == null)
            {
                renderer.GetPropertyBlock(matPropBlk);
                // An empty block is not stored, which leaves matPropBlkUnit unassigned.
                if (!matPropBlk.isEmpty)
                {
                    matPropBlkUnit = new TSceneDataMatPropBlockUnit();
                    matPropBlkUnit.Extract(materials, matPropBlk);
                }
            }

            materialUnits = new TSceneDataMaterialUnit[materials.Length];
            for(int i = 0; i < materialUnits.Length; ++i)
            {
                // Empty material slots keep a null unit. Restore skips those slots, and Compare
                // requires them to still be empty.
                if (materials[i])
                {
                    materialUnits[i] = new TSceneDataMaterialUnit();
                    materialUnits[i].Extract(materials[i]);
                }
            }
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            Renderer renderer = target as Renderer;
            renderer.enabled = enableRender;
            renderer.receiveShadows = receiveShadows;
            renderer.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)shadowCastingMode;
            
            Material[] materials = renderer.materials;
            for (int i = 0; i < materials.Length; ++i)
            {
                if (materialUnits[i] == null)
                {
                    continue;
                }

                // When the shader differs, the stored properties are applied to a fresh Material
                // built on the stored shader, found by name, instead of to the current material.
                if (materialUnits[i].shaderName != materials[i].shader.name)
                {
                    materials[i] = new Material(Shader.Find(materialUnits[i].shaderName));
                }
                materialUnits[i].Restore(materials[i]);
            }

            // Replaced entries only reach the renderer once the whole array is assigned back.
            renderer.materials = materials;

            if (matPropBlkUnit != null)
            {
                MaterialPropertyBlock matPropBlk = new MaterialPropertyBlock();
                matPropBlkUnit.Restore(matPropBlk);
                // The block is applied only when restoring it produced at least one property.
                if (!matPropBlk.isEmpty)
                {
                    renderer.SetPropertyBlock(matPropBlk);
                }
            }
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            if (!base.Compare(target))
                return false;

            Renderer renderer = target as Renderer;
            if(renderer.enabled != enableRender)
            {
                return false;
            }
            if (renderer.receiveShadows != receiveShadows)
            {
                return false;
            }
            if((int)renderer.shadowCastingMode != shadowCastingMode)
            {
                return false;
            }
            Material[] materials = renderer.materials;
            // Slot by slot: a null unit must face an empty slot, and a stored unit must face a
            // material that it reports as equal.
            for(int i = 0; i < materials.Length; ++i)
            {
                if(materialUnits[i] == null)
                {
                    if(materials[i] != null)
                    {
                        return false;
                    }
                }
                else
                {
                    if(materials[i] == null || !materialUnits[i].Compare(materials[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
