/*
 * Captures a material's shader property values into typed arrays, writes them back, and checks a
 * material against them. Extract gets the list of property names and types for the shader from the
 * TSceneDataManager scene data by shader name, then counts the properties per kind, allocates the
 * arrays and fills them in a second pass. Colours and vectors share a four-float holder, floats
 * and ranges a single float, and textures are stored by texture name. Restore looks textures up
 * again through the same scene data by name. When the scene data has no entry for the shader, the
 * arrays are never assigned, and Restore and Compare skip null arrays.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System;

namespace Assets.Scripts.Common.Components
{
    /// <summary>
    /// MaterialProperty's basic class
    /// </summary>
    public class MaterialPropertyUnit
    {
        /// <summary>
        /// property's name
        /// </summary>
        public string propName;
        /// <summary>
        /// property's type
        /// </summary>
        public TSceneShaderPropertyType propType;
    }
    /// <summary>
    /// MaterialProperty with float value
    /// </summary>
    public class MaterialPropertyFloat : MaterialPropertyUnit
    {
        /// <summary>
        /// Holds the value of both Float and Range properties.
        /// </summary>
        public float propValue;
    }
    /// <summary>
    /// MaterialProperty with Color / Vector
    /// </summary>
    public class MaterialPropertyFloat4 : MaterialPropertyUnit
    {
        /// <summary>
        /// Four floats read as r, g, b, a when propType is Color and as x, y, z, w when it is
        /// Vector.
        /// </summary>
        public float[] propValue = new float[4];

        /// <summary>
        /// Set Color propValue
        /// </summary>
        /// <param name="color">target color</param>
        public void SetColor(Color color)
        {
            propValue[0] = color.r;
            propValue[1] = color.g;
            propValue[2] = color.b;
            propValue[3] = color.a;
        }
        /// <summary>
        /// Get color value from propValue
        /// </summary>
        /// <param name="color">target color</param>
        public void GetColor(ref Color color)
        {
            // Fills a caller-supplied struct by reference, so Restore and Compare reuse one
            // temporary across all properties.
            color.r = propValue[0];
            color.g = propValue[1];
            color.b = propValue[2];
            color.a = propValue[3];
        }
        /// <summary>
        /// Set Vector propValue
        /// </summary>
        /// <param name="vector">target vector</param>
        public void SetVector(Vector4 vector)
        {
            // Vectors share the same four slots as colours; only propType tells which layout
            // applies.
            propValue[0] = vector.x;
            propValue[1] = vector.y;
            propValue[2] = vector.z;
            propValue[3] = vector.w;
        }
        /// <summary>
        /// Get Vector value from propValue
        /// </summary>
        /// <param name="vector">target vector</param>
        public void GetVector(ref Vector4 vector)
        {
            vector.x = propValue[0];
            vector.y = propValue[1];
            vector.z = propValue[2];
            vector.w = propValue[3];
        }
    }
    /// <summary>
    /// MaterialProperty with string value
    /// </summary>
    public class MaterialPropertyString : MaterialPropertyUnit
    {
        /// <summary>
        /// The texture's name, or an empty string when the slot had no texture.
        /// </summary>
        public string propValue;
    }

    /// <summary>
    /// Material's information
    /// </summary>
    public class TSceneDataMaterialUnit
    {
        /// <summary>
        /// shader name
        /// </summary>
        public string shaderName;
        /// <summary>
        /// all float properties
        /// </summary>
        public MaterialPropertyFloat[] matFloatProps;
        /// <summary>
        /// all color / vector properties
        /// </summary>
        public MaterialPropertyFloat4[] matFloat4Props;
        /// <summary>
        /// all texture properties
        /// </summary>
        public MaterialPropertyString[] matStringProps;

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataMaterialUnit()
        {
        }
        /// <summary>
        /// extract material information
        /// </summary>
        /// <param name="mat">target material</param>
        public void Extract(Material mat)
        {
            // The shader name is always recorded, even when no property data exists, so Compare
            // can still check it.
            shaderName = mat.shader.name;
            ShaderPropDataGroup propData = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetShaderProperties(shaderName);
            if (propData != null)
            {
                // The first pass only counts, to size the arrays exactly: Color, Float, TexEnv and
                // Range give floatCount 2, float4Count 1 and stringCount 1.
                int floatCount = 0, float4Count = 0, stringCount = 0;
                for (int i = 0; i < propData.shaderPropData.Length; ++i)
                {
                    var data = propData.shaderPropData[i];
                    switch (data.propType)
                    {
                        case TSceneShaderPropertyType.Color:
                        case TSceneShaderPropertyType.Vector:
                            ++float4Count;
                            break;
                        case TSceneShaderPropertyType.Float:
                        case TSceneShaderPropertyType.Range:
                            ++floatCount;
                            break;
                        case TSceneShaderPropertyType.TexEnv:
                        // Unknown property types are counted with textures, and the second pass
                        // also puts them in the string array, so both passes agree on the sizes.
                        default:
                            ++stringCount;
                            break;
                    }
                }
                matFloatProps = new MaterialPropertyFloat[floatCount];
                matFloat4Props = new MaterialPropertyFloat4[float4Count];
                matStringProps = new MaterialPropertyString[stringCount];

                // The counters are reset and reused as write positions for the second pass.
                floatCount = 0;
                float4Count = 0;
                stringCount = 0;
                for (int i = 0; i < propData.shaderPropData.Length; ++i)
                {
                    var data = propData.shaderPropData[i];
                    switch (data.propType)
                    {
                        case TSceneShaderPropertyType.Color:
                            matFloat4Props[float4Count] = new MaterialPropertyFloat4();
                            matFloat4Props[float4Count].propName = data.propName;
                            matFloat4Props[float4Count].propType = data.propType;
                            matFloat4Props[float4Count].SetColor(mat.GetColor(data.propName));
                            ++float4Count;
                            break;
                        case TSceneShaderPropertyType.Vector:
                            matFloat4Props[float4Count] = new MaterialPropertyFloat4();
                            matFloat4Props[float4Count].propName = data.propName;
                            matFloat4Props[float4Count].propType = data.propType;
                            matFloat4Props[float4Count].SetVector(mat.GetVector(data.propName));
                            ++float4Count;
                            break;
                        case TSceneShaderPropertyType.Float:
                        case TSceneShaderPropertyType.Range:
                            matFloatProps[floatCount] = new MaterialPropertyFloat();
                            matFloatProps[floatCount].propName = data.propName;
                            matFloatProps[floatCount].propType = data.propType;
                            matFloatProps[floatCount].propValue = mat.GetFloat(data.propName);
                            ++floatCount;
                            break;
                        case TSceneShaderPropertyType.TexEnv:
                            matStringProps[stringCount] = new MaterialPropertyString();
                            matStringProps[stringCount].propName = data.propName;
                            matStringProps[stringCount].propType = data.propType;
                            var tex = mat.GetTexture(data.propName);
                            // A missing texture is stored as an empty string, which Restore and
                            // Compare treat as no texture.
                            matStringProps[stringCount].propValue = (tex != null ? tex.name : string.Empty);
                            ++stringCount;
                            break;
                        default:
                            matStringProps[stringCount] = new MaterialPropertyString();
                            matStringProps[stringCount].propName = data.propName;
                            matStringProps[stringCount].propType = data.propType;
                            // Unknown types are read with GetTexture exactly like TexEnv.
                            var tex2 = mat.GetTexture(data.propName);
                            matStringProps[stringCount].propValue = (tex2 != null ? tex2.name : string.Empty);
                            ++stringCount;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// restore material information
        /// </summary>
        /// <param name="mat">target material</param>
        public void Restore(Material mat)
        {
            // Temporaries are created once and refilled by GetColor and GetVector on each loop
            // pass.
            Color tempColor = Color.black;
            Vector4 tempVector = Vector4.zero;

            if (matFloat4Props != null)
            {
                for (int i = 0; i < matFloat4Props.Length; ++i)
                {
                    // Only Color and Vector entries ever land in this array during Extract; any
                    // other type would be skipped.
                    if (matFloat4Props[i].propType == TSceneShaderPropertyType.Color)
                    {
                        matFloat4Props[i].GetColor(ref tempColor);
                        mat.SetColor(matFloat4Props[i].propName, tempColor);
                    }
                    else if (matFloat4Props[i].propType == TSceneShaderPropertyType.Vector)
                    {
                        matFloat4Props[i].GetVector(ref tempVector);
                        mat.SetVector(matFloat4Props[i].propName, tempVector);
                    }
                }
            }
            if (matFloatProps != null)
            {
                for (int i = 0; i < matFloatProps.Length; ++i)
                {
                    // Range properties are restored with SetFloat just like Float ones.
                    mat.SetFloat(matFloatProps[i].propName, matFloatProps[i].propValue);
                }
            }
            if(matStringProps != null)
            {
                for (int i = 0; i < matStringProps.Length; ++i)
                {
                    // A texture is touched only when its name differs from the stored one; an
                    // empty stored name clears the slot, otherwise the texture is fetched by name
                    // from the scene data, and a failed lookup leaves the current texture in
                    // place.
                    var tex = mat.GetTexture(matStringProps[i].propName);
                    if (tex)
                    {
                        if (tex.name != matStringProps[i].propValue)
                        {
                            if (string.IsNullOrEmpty(matStringProps[i].propValue))
                            {
                                mat.SetTexture(matStringProps[i].propName, null);
                            }
                            else
                            {
                                tex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetTextureByName(matStringProps[i].propValue);
                                if (tex != null)
                                {
                                    mat.SetTexture(matStringProps[i].propName, tex);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no current texture, a texture is assigned only if a name was stored
                        // and the scene data finds it.
                        if (string.IsNullOrEmpty(matStringProps[i].propValue) == false)
                        {
                            tex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetTextureByName(matStringProps[i].propValue);
                            if (tex != null)
                            {
                                mat.SetTexture(matStringProps[i].propName, tex);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// compare extract info and target material's info 
        /// </summary>
        /// <param name="mat">target material</param>
        /// <returns>extract info same as target material's info or not</returns>
        public bool Compare(Material mat)
        {
            // The shader name is checked first; Restore does not check it, but here a different
            // shader fails before any property is read.
            if (shaderName != mat.shader.name)
            {
                return false;
            }

            Color tempColor = Color.black;
            Vector4 tempVector = Vector4.zero;
            if (matFloat4Props != null)
            {
                for (int i = 0; i < matFloat4Props.Length; ++i)
                {
                    if (matFloat4Props[i].propType == TSceneShaderPropertyType.Color)
                    {
                        matFloat4Props[i].GetColor(ref tempColor);
                        if (TSceneDataCompareUnit.CompareColor(tempColor, mat.GetColor(matFloat4Props[i].propName)) == false)
                        {
                            return false;
                        }
                    }
                    else if (matFloat4Props[i].propType == TSceneShaderPropertyType.Vector)
                    {
                        matFloat4Props[i].GetVector(ref tempVector);
                        if (TSceneDataCompareUnit.CompareVector(tempVector, mat.GetVector(matFloat4Props[i].propName)) == false)
                        {
                            return false;
                        }
                    }
                }
            }
            if (matFloatProps != null)
            {
                for (int i = 0; i < matFloatProps.Length; ++i)
                {
                    // Range properties are compared through the same float helper as Float ones.
                    if (TSceneDataCompareUnit.CompareFloat(matFloatProps[i].propValue, mat.GetFloat(matFloatProps[i].propName)) == false)
                    {
                        return false;
                    }
                }
            }
            if (matStringProps != null)
            {
                for (int i = 0; i < matStringProps.Length; ++i)
                {
                    // Textures compare by name only, and an empty stored name matches a slot with
                    // no texture.
                    var tex = mat.GetTexture(matStringProps[i].propName);
                    if (tex)
                    {
                        if (matStringProps[i].propValue != tex.name)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(matStringProps[i].propValue)==false)
                        {
                            return false;
                        }
                    }
                }
            }
            // Reached when the shader and every stored property match, or when no property arrays
            // were ever filled.
            return true;
        }
    }
}
