/*
 * Static helpers that DES-encrypt and DES-decrypt byte arrays through a CryptoStream, and that
 * render a string's SHA-256 digest as decimal digits. Both DES methods pass the class's keys array
 * as the IV, so only the caller's key varies between calls. On any exception they log and return
 * null.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TSceneDataEncryption
    {
        /// <summary>
        /// This is the IV for both directions; changing it makes data encrypted earlier fail to
        /// decrypt to the same bytes.
        /// </summary>
        static byte[] keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static byte[] EncryptDES(byte[] encryptString, byte[] encryptKey)
        {
            try
            {
                DESCryptoServiceProvider rDel = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream,
                rDel.CreateEncryptor(encryptKey,keys),
                CryptoStreamMode.Write);
                cStream.Write(encryptString, 0, encryptString.Length);
                // FlushFinalBlock writes the padded last block into mStream, which is read only
                // after that.
                cStream.FlushFinalBlock();
                cStream.Close();
                return mStream.ToArray();
            }
            catch (Exception e)
            {
                Debug.Log("[EncryptDES]" + e.Message);
                return null;
            }
        }
        public static byte[] DecryptDES(byte[] decryptString,
               byte[] decryptKey)
        {
            try
            {
                DESCryptoServiceProvider rDel = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream,
                rDel.CreateDecryptor(decryptKey, keys),
                CryptoStreamMode.Write);
                // A wrong key or corrupted input normally throws here or at FlushFinalBlock, and
                // the caller then receives null.
                cStream.Write(decryptString, 0, decryptString.Length);
                cStream.FlushFinalBlock();
                cStream.Close();
                return mStream.ToArray();
            }
            catch (Exception e)
            {
                Debug.LogError("[DecryptDES]" + e.Message);
                return null;
            }
        }

        public static string Crypt(string data)
        {
            SHA256Managed sha = new SHA256Managed();

            string ret = string.Empty;

            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            byte[] hashBytes = sha.ComputeHash(dataBytes, 0, dataBytes.Length);

            // Each digest byte is appended in decimal with no padding or separator. For example,
            // bytes 7 and 200 give "7200", so the result is 32 to 96 characters long.
            foreach (byte b in hashBytes)
            {
                ret += b.ToString();
            }

            return ret;
        }
    }
}
