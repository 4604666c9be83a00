/*
 * Five shader property kinds: colour, vector, float, range and texture.
 */
namespace Assets.Scripts.Common
{
    public enum TSceneShaderPropertyType
    {
        Color,
        Vector,
        Float,
        Range,
        TexEnv,
    }
}
