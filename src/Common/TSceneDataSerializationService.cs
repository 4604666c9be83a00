/*
 * Persists game options, unlock headers and scene records as .dat files. Writing runs ToJson, then
 * gzip, then DES, then a locked file write. Reading reverses this, decrypting before
 * decompressing, and yields null on a missing file or any failure. Hashed records are serialised
 * twice, first with an empty hash to compute it. Init installs the Json.NET default settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Assets.Scripts.Common
{
    // Save files keyed by name ("gameoption", "savedata01", "savedata02", "<scene>_<key>") under the persistent data
    // folder (the streaming-assets folder for the shipped save-point records, devMode / debugMode).
    // Bytes: JSON (UTF-8) -> gzip when compress -> DES when isEncrypt. isCrypt keeps a SHA-256 of the JSON in "hash".
    // Called from the main thread and the save thread: file access is serialised by a lock.
    public class TSceneDataSerializationService : Singleton<TSceneDataSerializationService>
    {
        /// <summary>
        /// Fixed eight-byte ASCII key used in both directions, so files read back only with this
        /// key.
        /// </summary>
        private static readonly byte[] m_DesKey = Encoding.ASCII.GetBytes("TOSSAVE1");
        /// <summary>
        /// Guards only the file-system calls; JSON, gzip and DES work runs outside it, so the lock
        /// is held briefly.
        /// </summary>
        private readonly object m_FileLock = new object();
        private volatile bool m_InWriteProcess = false;

        public bool inWriteProcess
        {
            get { return m_InWriteProcess; }
            set { m_InWriteProcess = value; }
        }

        public override void Init()
        {
            // Process-wide: every later JsonConvert call that passes no settings of its own uses
            // UnityFieldsResolver.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { ContractResolver = new UnityFieldsResolver() };
        }

        // Engine structs (Vector3, Vector4, Color...) are written as their fields, as the Json.NET for Unity converters do.
        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only UnityEngine value types take this path: public instance fields are kept,
                // and properties such as Vector3.normalized, which returns another Vector3, are
                // skipped.
                if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
                {
                    return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
                }
                return base.GetSerializableMembers(objectType);
            }
        }

        public GameOptionSetData ReadGameOptionSetData(string name, string version, bool isEncrypt, bool isCrypt)
        {
            // Always read from the persistent folder, never gunzipped; null text or unparsable
            // JSON yields null.
            string json = ReadText(name, isEncrypt, false, false);
            return json == null ? null : FromJson<GameOptionSetData>(name, json);
        }

        public bool WriteGameOptionSetData(string name, GameOptionSetData data, bool isEncrypt, bool isCrypt)
        {
            return WriteText(name, TDataSerialization<GameOptionSetData>.instance.ToJson(data), isEncrypt, false, false);
        }

        public TSceneDataUnlockHeader ReadUnlockHeadData(string name, string version, bool isEncrypt, bool isCrypt)
        {
            string json = ReadText(name, isEncrypt, false, false);
            TSceneDataUnlockHeader data = json == null ? null : FromJson<TSceneDataUnlockHeader>(name, json);
            // With isCrypt, a record whose stored hash fails CheckHash is dropped as null; without
            // it the hash is not checked.
            return (data != null && isCrypt && !CheckHash(name, json, data.hash)) ? null : data;
        }

        public bool WriteUnlockHeadData(string name, TSceneDataUnlockHeader data, bool isEncrypt, bool isCrypt)
        {
            // Clearing first makes the hashed JSON equal to what CheckHash rebuilds by blanking
            // the field; the record is then serialised again with the hash filled in.
            data.hash = string.Empty;
            if (isCrypt)
            {
                data.hash = TDataSerialization<TSceneDataUnlockHeader>.instance.Crypt(TDataSerialization<TSceneDataUnlockHeader>.instance.ToJson(data));
            }
            return WriteText(name, TDataSerialization<TSceneDataUnlockHeader>.instance.ToJson(data), isEncrypt, false, false);
        }

        public TSceneDataEntity ReadSceneData(string name, bool isEncrypt, bool isCrypt, bool compress, bool devMode = false)
        {
            // compress and devMode must match the write, or decryption or gunzip fails and null
            // comes back.
            string json = ReadText(name, isEncrypt, compress, devMode);
            TSceneDataEntity data = json == null ? null : FromJson<TSceneDataEntity>(name, json);
            return (data != null && isCrypt && !CheckHash(name, json, data.hash)) ? null : data;
        }

        public bool WriteSceneData(string name, TSceneDataEntity data, bool isEncrypt, bool isCrypt, bool compress, bool debugMode = false)
        {
            // Same two-pass hashing as WriteUnlockHeadData; debugMode writes under
            // streamingAssetsPath.
            data.hash = string.Empty;
            if (isCrypt)
            {
                data.hash = TDataSerialization<TSceneDataEntity>.instance.Crypt(TDataSerialization<TSceneDataEntity>.instance.ToJson(data));
            }
            return WriteText(name, TDataSerialization<TSceneDataEntity>.instance.ToJson(data), isEncrypt, compress, debugMode);
        }

        public bool DeleteSceneData(string name, bool isEncrypt, bool compress, bool debugMode = false)
        {
            string path = GetFilePath(name, debugMode);
            // Check and delete share the lock, so no read or write runs between them; true only
            // when a file existed.
            lock (m_FileLock)
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                File.Delete(path);
                return true;
            }
        }

        private string GetFilePath(string name, bool devMode)
        {
            // Example: "savedata01" becomes persistentDataPath/savedata01.dat, or the same name
            // under streamingAssetsPath with devMode.
            return Path.Combine(devMode ? Application.streamingAssetsPath : Application.persistentDataPath, name + ".dat");
        }

        private T FromJson<T>(string name, string json) where T : class
        {
            try
            {
                return TDataSerialization<T>.instance.FromJson(json);
            }
            catch (Exception e)
            {
                Debug.LogError("[ReadData]" + name + ": " + e.Message);
                return null;
            }
        }

        // The hash was taken over the JSON written with an empty "hash" (the last field of the record).
        private bool CheckHash(string name, string json, string hash)
        {
            // Example: hash "ab12" gives "hash":"ab12"; its last occurrence is swapped for
            // "hash":"" and that text is rehashed with TSceneDataEncryption.Crypt. The field must
            // appear with no spaces around the colon, and an empty stored hash always fails.
            string field = "\"hash\":\"" + hash + "\"";
            int index = string.IsNullOrEmpty(hash) ? -1 : json.LastIndexOf(field, StringComparison.Ordinal);
            if (index >= 0 && TSceneDataEncryption.Crypt(json.Remove(index, field.Length).Insert(index, "\"hash\":\"\"")) == hash)
            {
                return true;
            }
            Debug.LogError("[ReadData]hash mismatch: " + name);
            return false;
        }

        private string ReadText(string name, bool isEncrypt, bool compress, bool devMode)
        {
            string path = GetFilePath(name, devMode);
            byte[] bytes;
            lock (m_FileLock)
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                bytes = File.ReadAllBytes(path);
            }
            try
            {
                if (isEncrypt)
                {
                    // Decrypt comes first because writing compresses before encrypting; a null
                    // from DecryptDES ends the read.
                    bytes = TSceneDataEncryption.DecryptDES(bytes, m_DesKey);
                    if (bytes == null)
                    {
                        return null;
                    }
                }
                if (compress)
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                        {
                            zip.CopyTo(output);
                        }
                        bytes = output.ToArray();
                    }
                }
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                Debug.LogError("[ReadData]" + name + ": " + e.Message);
                return null;
            }
        }

        private bool WriteText(string name, string json, bool isEncrypt, bool compress, bool devMode)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            if (compress)
            {
                using (MemoryStream output = new MemoryStream())
                {
                    // leaveOpen keeps output usable after the gzip stream is disposed; disposing
                    // flushes the final block, so ToArray must follow the inner using.
                    using (GZipStream zip = new GZipStream(output, CompressionMode.Compress, true))
                    {
                        zip.Write(bytes, 0, bytes.Length);
                    }
                    bytes = output.ToArray();
                }
            }
            if (isEncrypt)
            {
                // A null here returns false before the file is touched, leaving any old save as it
                // was.
                bytes = TSceneDataEncryption.EncryptDES(bytes, m_DesKey);
                if (bytes == null)
                {
                    return false;
                }
            }
            string path = GetFilePath(name, devMode);
            lock (m_FileLock)
            {
                // Creates the folder on first save and does nothing afterwards; WriteAllBytes then
                // replaces any older file whole.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
            }
            return true;
        }
    }
}
