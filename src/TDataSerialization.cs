/*
 * Thin per-type singleton wrapper over Newtonsoft.Json for converting T to and from JSON, with
 * Crypt passing strings through to TSceneDataEncryption.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class TDataSerialization<T> : Singleton<TDataSerialization<T>>
{
    /// <summary>
    /// No state to set up or release.
    /// </summary>
    public override void Init() { }
    public override void UnInit() { }
    
    public T FromJson(string json)
    {
        // Uses default settings; malformed JSON makes Newtonsoft throw rather than return a
        // default.
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// Accepts any object, not only T.
    /// </summary>
    public string ToJson(System.Object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public string Crypt(string data)
    {
        return Assets.Scripts.Common.TSceneDataEncryption.Crypt(data);
    }

    /// <summary>
    /// Copies from src starting at index into dst, capped at what remains in src. For example, dst
    /// of 8, src of 10 and index 5 copies 5 bytes, leaving dst[5..7] unchanged.
    /// </summary>
    private void CopyArray(byte[] dst, byte[] src, int index)
    {
        int length = dst.Length;
        if (length > src.Length - index)
        {
            length = src.Length - index;
        }
        for (int i = 0; i < length; ++i)
        {
            dst[i] = src[index + i];
        }
    }

}
