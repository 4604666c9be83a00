/*
 * Captures the material property block overrides on a set of materials into three arrays and can
 * write them back into a block later. Extract asks the scene data on the TSceneDataManager
 * singleton for each material's shader property list. It reads each listed property from the block
 * and keeps only non-default values: non-zero vectors and colors, non-zero floats, and textures
 * stored by name. Restore writes the vectors and floats back and looks textures up by name through
 * the same scene data. The arrays must be filled, by Extract or otherwise, before Restore runs.
 */
namespace Assets.Scripts.Common.Components
{
    using System.Collections.Generic;
    using UnityEngine;

    public class TSceneDataMatPropBlockUnit
    { 
        /// <summary>
        /// Float, Range, Color/Vector and TexEnv properties go into the array that matches their
        /// type; every other property type is dropped.
        /// </summary>
        public MaterialPropertyFloat[] matFloatProps;
        public MaterialPropertyFloat4[] matFloat4Props;
        /// <summary>
        /// Holds texture names only, and Restore turns each name back into a texture.
        /// </summary>
        public MaterialPropertyString[] matStringProps;

        public TSceneDataMatPropBlockUnit()
        {
        }

        /// <summary>
        /// One block is read for all materials, and nothing is de-duplicated, so two materials with
        /// the same shader record the same properties twice.
        /// </summary>
        public void Extract(Material[] materials, MaterialPropertyBlock properties)
        {
            List<MaterialPropertyFloat> propsFloat = new List<MaterialPropertyFloat>();
            List<MaterialPropertyFloat4> propsFloat4 = new List<MaterialPropertyFloat4>();
            List<MaterialPropertyString> propsString = new List<MaterialPropertyString>();

            for (int i = 0; i < materials.Length; i++)
            {
                // A shader that the scene data does not describe returns null, and its material
                // adds nothing.
                ShaderPropDataGroup props = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetShaderProperties(materials[i].shader.name);
                if (props != null)
                {
                    for (int j = 0; j < props.shaderPropData.Length; j++)
                    {
                        ShaderPropData propData = props.shaderPropData[j];
                        switch (propData.propType)
                        {
                            case TSceneShaderPropertyType.Color:
                            case TSceneShaderPropertyType.Vector:
                                Vector4 vec = properties.GetVector(propData.propName);
                                // A zero value is treated as unset, so an override of (0,0,0,0) is
                                // not recorded and Restore leaves that property alone.
                                if (vec != Vector4.zero)
                                {
                                    MaterialPropertyFloat4 propFloat4 = new MaterialPropertyFloat4();
                                    propFloat4.propName = propData.propName;
                                    propFloat4.propType = propData.propType;
                                    propFloat4.SetVector(vec);
                                    propsFloat4.Add(propFloat4);
                                }
                                break;
                            case TSceneShaderPropertyType.Float:
                            case TSceneShaderPropertyType.Range:
                                float floatProp = properties.GetFloat(propData.propName);
                                // As with vectors, an override of exactly 0 is dropped.
                                if (floatProp != 0f)
                                {
                                    MaterialPropertyFloat propFloat = new MaterialPropertyFloat();
                                    propFloat.propName = propData.propName;
                                    propFloat.propType = propData.propType;
                                    propFloat.propValue = floatProp;
                                    propsFloat.Add(propFloat);
                                }
                                break;
                            case TSceneShaderPropertyType.TexEnv:
                                Texture tex = properties.GetTexture(propData.propName);
                                if (tex != null)
                                {
                                    MaterialPropertyString propStr = new MaterialPropertyString();
                                    propStr.propName = propData.propName;
                                    propStr.propType = propData.propType;
                                    // Only the name is kept, so Restore can only rebuild textures
                                    // that the scene data can find by that name.
                                    propStr.propValue = tex.name;
                                    propsString.Add(propStr);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // The three arrays are replaced on every call and are never merged with earlier
            // results.
            matFloatProps = propsFloat.ToArray();
            matFloat4Props = propsFloat4.ToArray();
            matStringProps = propsString.ToArray();
        }

        /// <summary>
        /// Adds to the block and does not clear it; properties that were not recorded keep whatever
        /// the block already holds.
        /// </summary>
        public void Restore(MaterialPropertyBlock properties)
        {
            Color resCol = Color.black;
            Vector4 resVec = Vector4.zero;
            Texture resTex = null;

            for (int i = 0; i < matFloat4Props.Length; i++)
            {
                // resVec is filled through ref and reused on each pass.
                matFloat4Props[i].GetVector(ref resVec);
                properties.SetVector(matFloat4Props[i].propName, resVec);
            }

            for (int j = 0; j < matFloatProps.Length; j++)
            {
                properties.SetFloat(matFloatProps[j].propName, matFloatProps[j].propValue);
            }

            for (int k = 0; k < matStringProps.Length; k++)
            {
                resTex = properties.GetTexture(matStringProps[k].propName);
                if (resTex != null)
                {
                    // A name that already matches skips the lookup, so a texture with the same
                    // name is kept rather than swapped.
                    if (resTex.name != matStringProps[k].propValue)
                    {
                        // If the lookup fails, the texture already in the block stays.
                        resTex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetTextureByName(matStringProps[k].propValue);
                        // 改变值
                        if (resTex != null)
                        {
                            properties.SetTexture(matStringProps[k].propName, resTex);
                        }
                    }
                }
                else if(!string.IsNullOrEmpty(matStringProps[k].propValue))
                {
                    // When the block has no texture, a non-empty stored name is looked up and set;
                    // empty names are skipped.
                    resTex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetTextureByName(matStringProps[k].propValue); 
                    if (resTex != null)
                    {
                        properties.SetTexture(matStringProps[k].propName, resTex);
                    }
                }
            }
        }

        public bool Compare(string shaderName, MaterialPropertyBlock properties)
        {
            return true;
        }
    }
}
