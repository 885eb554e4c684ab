/*
 * Extension helpers that serialize objects to JSON with Json.NET and parse them back, and that
 * build an encrypted string form by DES-encrypting that JSON with a key derived from the static
 * Keys table, which also serves as the IV. Encrypt and Decrypt mirror each other: Encrypt goes
 * JSON, DES, Base64, then Base64 again, and Decrypt undoes these in reverse order. Most methods
 * catch exceptions, log them through ClientLog and return null, empty or a fallback value rather
 * than throw. The class also provides MD5 hex digests, Base64 encoding and deep copies made by a
 * JSON round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PC.Common
{
    public static class JsonHelper
    {
        static byte[] Keys = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        /// <summary>
        /// Cache for YSKeys; it stays empty until the first read builds it.
        /// </summary>
        static string ysKeys = string.Empty;

        /// <summary>
        /// 常用的sKeys
        /// </summary>
        private static string YSKeys
        {
            get
            {
                if (!string.IsNullOrEmpty(ysKeys)) return ysKeys;
                // Appends each byte's decimal text. Every byte yields at least one digit, so eight
                // bytes give at least eight characters and the Substring below cannot run short.
                foreach (byte b in Keys)
                {
                    ysKeys += b;
                }
                ysKeys = ysKeys.Substring(0, 8);
                return ysKeys;
            }
        }

        /// <summary>
        /// 将对象转成json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJsonString(this object obj)
        {
            try
            {
                // Null input yields null rather than the JSON literal null.
                if (obj == null) return null;
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return null;
            }
        }

        /// <summary>
        /// 将json字符串转成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        public static T FromJsonString<T>(this string jsonString)
        {
            try
            {
                // Null or empty input is parsed as the JSON literal null.
                if (string.IsNullOrEmpty(jsonString))
                {
                    return JsonConvert.DeserializeObject<T>("null");
                }

                // Malformed JSON falls back to parsing the literal null; if even that throws, the
                // outer catch logs and returns default(T).
                try
                {
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
                catch
                {
                    return JsonConvert.DeserializeObject<T>("null");
                }
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return default(T);
            }
        }

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <param name="encryptKey">加密密钥,要求为8位</param>
        /// <returns>加密成功返回加密后的字符串，失败返回源串</returns>
        private static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                if (string.IsNullOrEmpty(encryptString)) encryptString = string.Empty;

                // DES needs an 8-byte key, so only the first eight characters are taken; they must
                // each be a single UTF-8 byte to give eight bytes.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // Flushing the final block writes the padding; without it the last partial block
                // would be missing from the stream.
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                // On any failure the input string comes back unencrypted.
                return encryptString;
            }
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="decryptString">待解密的字符串</param>
        /// <param name="decryptKey">解密密钥,要求为8位,和加密密钥相同</param>
        /// <returns>解密成功返回解密后的字符串，失败返源串</returns>
        private static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                if (string.IsNullOrEmpty(decryptString)) decryptString = string.Empty;

                // The whole key string is encoded here, so it must already be exactly eight
                // single-byte characters.
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey);
                byte[] rgbIV = Keys;
                // Input must be Base64 as produced by EncryptDES; otherwise FromBase64String
                // throws and the input is returned as is.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return decryptString;
            }
        }

        /// <summary>
        /// 加机密字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Encrypt(this object obj)
        {
            try
            {
                // Null gives an empty string, which Decrypt maps to the empty-input result.
                if (obj == null) return string.Empty;
                var jsonStr = obj.ToJsonString();
                // If DES fails, EncryptDES hands back the plain JSON, which is then only
                // Base64-wrapped.
                jsonStr = EncryptDES(jsonStr, YSKeys);
                // EncryptDES already returns Base64, so encoding its text again adds a second
                // Base64 layer, which Decrypt strips first.
                var bytes = Encoding.UTF8.GetBytes(jsonStr);
                jsonStr = Convert.ToBase64String(bytes);

                return jsonStr;
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="para"></param>
        /// <returns></returns>
        public static T Decrypt<T>(this string para)
        {
            try
            {
                // Empty input takes FromJsonString's empty-string path.
                if (string.IsNullOrEmpty(para)) return FromJsonString<T>(null);
                // Removes the outer Base64 layer added by Encrypt; DecryptDES then removes the
                // inner layer and the cipher.
                byte[] bytes = Convert.FromBase64String(para);
                para = Encoding.UTF8.GetString(bytes);
                para = DecryptDES(para, YSKeys);

                return FromJsonString<T>(para);
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return FromJsonString<T>(null);
            }
        }

        /// <summary>
        /// 获取字符的MD5值
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static string GetMD5String(this string para)
        {
            try
            {
                var md5Hash = new MD5CryptoServiceProvider();
                // Encoding.Default is the system code page, so non-ASCII text can hash differently
                // on machines with different code pages; null input throws here, and the catch
                // returns an empty string.
                byte[] tempBytes = Encoding.Default.GetBytes(para);
                tempBytes = md5Hash.ComputeHash(tempBytes);
                // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes
                // leaves 32 hex characters.
                para = BitConverter.ToString(tempBytes);
                para = para.Replace("-", "");
                return para;
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return "";
            }
        }

        /// <summary>
        /// 将字符转成base64
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static string Base64Encrypt(this string para)
        {
            try
            {
                // Null input throws here, and the catch returns it unchanged.
                var bytes = Encoding.UTF8.GetBytes(para);
                var core = Convert.ToBase64String(bytes);

                return core;
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return para;
            }
        }


        /// <summary>
        /// 使用json机制 复制对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T JsonCopy<T>(this object obj)
        {
            // Copies by serializing and then deserializing, so only the members Json.NET writes
            // survive, and T need not be the type of obj.
            if (obj == null) return default(T);
            var tstr = obj.ToJsonString();
            return tstr.FromJsonString<T>();
        }

        /// <summary>
        /// 数组深度复制
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<T> JsonCopyList<T>(this List<T> obj)
        {
            // Null or empty input yields a new empty list, not null.
            if (obj == null || obj.Count == 0) return new List<T>();

            try
            {
                List<T> newList = new List<T>();

                int index = 0;
                // Copies in batches of 1000: for 2500 items the loop visits index 0, 1000 and
                // 2000, copying 1000, 1000 and 500 items.
                int eachT = 1000;

                while (index < obj.Count)
                {
                    var nextList = obj.Skip(index).Take(eachT).ToList();
                    // If a batch copy returns null, AddRange throws and the catch discards every
                    // batch already copied.
                    nextList = nextList.JsonCopy<List<T>>();
                    newList.AddRange(nextList);

                    index += eachT;
                }

                return newList;
            }
            catch (Exception e)
            {
                ClientLog.ConsoleLog(e);
                return new List<T>();
            }
        }
    }
}
