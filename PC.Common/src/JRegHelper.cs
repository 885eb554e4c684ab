/*
 * Sets the Windows FIPS algorithm policy value under HKEY_LOCAL_MACHINE to 0 when it holds
 * anything else. ResetMD5Reg reads and writes the key, and the private Dispose closes both keys in
 * the finally block.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// 注册系统的Helper
    /// </summary>
    public static class JRegHelper
    {
        /// <summary>
        /// 重置MD5加密算法
        /// </summary>
        public static bool ResetMD5Reg()
        {
            RegistryKey regMachine = null;
            RegistryKey software = null;
            string subkey = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            int enabled = 0;
            try
            {
                regMachine = Registry.LocalMachine;
                software = regMachine.OpenSubKey(subkey, true);
                // A missing key, a key with no values, or no value named enabled in any letter
                // case all count as nothing to do and return true.
                if (software == null) { return true; }
                var listKeys = software.GetValueNames();
                if (listKeys == null || listKeys.Length == 0)
                {
                    return true;
                }

                string sub_name = "Enabled".ToLower();
                var result = listKeys.Select(A => A.ToLower()).ToList().FirstOrDefault(A => A == sub_name);
                if (result == null)
                {
                    //不存在，无需修改
                    return true;
                }

                object ob = software.GetValue(sub_name);
                if (ob == null)
                {
                    return true;
                }

                // The unboxing cast expects a DWORD, so any other stored type throws and the catch
                // returns false. The same happens when opening the key for writing is not
                // permitted.
                int val = (int)ob;
                if (val == enabled)
                {
                    return true;
                }

                //存以且不是目值，重置
                software.SetValue(sub_name, enabled, RegistryValueKind.DWord);
                // True therefore means the value is absent or now 0, and false means some step
                // threw.
                return true;

            }
            catch
            {
                return false;
            }
            finally
            {
                Dispose(software);
                Dispose(regMachine);
            }
        }

        private static void Dispose(RegistryKey reg_key)
        {
            try
            {
                if (reg_key == null)
                {
                    return;
                }

                reg_key.Close();
                reg_key.Dispose();
                reg_key = null;
            }
            catch { }
        }
    }
}
