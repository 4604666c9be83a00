/*
 * Controls four particle effect objects, one per EffectType, used for fade-in and fade-out
 * transitions. Start stops all of them. StartParticles moves the chosen object to the given
 * position and rotation and plays every ParticleSystem under it; StopParticles stops and clears
 * them. Both public methods map EffectMax and any unknown value to the shadow fade-out object.
 */
using UnityEngine;

/// <summary>
/// フェードイン、アウトする特殊効果制御
/// </summary>
public class TransferEffectController : MonoBehaviour {

    /// <summary>
    /// The values 0 to 3 matter because StopAllParticles casts each integer below EffectMax back to
    /// an EffectType. New effects must therefore go before EffectMax.
    /// </summary>
    public enum EffectType
    {
        RealityFadeIn = 0,
        RealityFadeOut,
        ShadowFadeIn,
        ShadowFadeOut,

        EffectMax,
    }

    public GameObject realityFadeIn;
    public GameObject realityFadeOut;
    public GameObject shadowFadeIn;
    public GameObject shadowFadeOut;
    // Use this for initialization
    void Start()
    {
        StopAllParticles();
    }

    void StartParticles(GameObject effectObj)
    {
        // GetComponentsInChildren includes the object itself and, by default, leaves out inactive
        // children, so disabled sub-effects are not played.
        ParticleSystem[] particleSystems = effectObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }
    }

    void StopParticles(GameObject effectObj)
    {
        ParticleSystem[] particleSystems = effectObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // Stops child systems too and clears particles already emitted, so the effect vanishes
            // at once instead of fading out.
            particleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

    }

    public void StopAllParticles()
    {
        for (int i = 0; i < (int)EffectType.EffectMax; i++)
        {
            StopParticles((EffectType)i);
        }
    }

    /// <summary>
    /// 特殊効果
    /// </summary>
    /// <param name="effectType"></param>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    public void StartParticles(EffectType effectType, Vector3 pos, Quaternion rot)
    {
        GameObject effectGameObj;
        switch (effectType)
        {
            case EffectType.RealityFadeIn:
                effectGameObj = realityFadeIn;

                break;
            case EffectType.RealityFadeOut:
                effectGameObj = realityFadeOut;
                break;
            case EffectType.ShadowFadeIn:
                effectGameObj = shadowFadeIn;
                break;
            case EffectType.ShadowFadeOut:
            default:
                effectGameObj = shadowFadeOut;
                break;
        }

        // The whole effect object is moved before playback starts, not just its particle systems.
        effectGameObj.transform.position = pos;
        effectGameObj.transform.rotation = rot;

        StartParticles(effectGameObj);
    }

    /// <summary>
    /// 特殊効果停止
    /// </summary>
    /// <param name="effectType"></param>
    public void StopParticles(EffectType effectType)
    {
        switch (effectType)
        {
            case EffectType.RealityFadeIn:
                StopParticles(realityFadeIn);
                break;
            case EffectType.RealityFadeOut:
                StopParticles(realityFadeOut);
                break;
            case EffectType.ShadowFadeIn:
                StopParticles(shadowFadeIn);
                break;
            case EffectType.ShadowFadeOut:
            default:
                StopParticles(shadowFadeOut);
                break;
        }
    }
}
