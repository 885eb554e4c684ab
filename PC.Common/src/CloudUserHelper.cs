/*
 * Saves and loads the list of remembered cloud-drive login users in an encrypted INI file tied to
 * the current machine. GetAllUsers and SaveAllUsers both sort newest first by CreateTime and blank
 * the password of any entry not marked IsRember. Saving stamps every entry with the GetCpuNum
 * value. Loading deletes the file and returns an empty list when the newest entry's stamp differs
 * from the machine's current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;
using System.Windows;
using System.Net;

namespace PC.Common
{
    /// <summary>
    /// 云盘登录保存帮助类
    /// </summary>
    public static class CloudUserHelper
    {
        private const string Cloud_Name = "CLOUD_CENTER_USER.INI";

        public static List<CloudLoginUserVO> GetAllUsers()
        {
            List<CloudLoginUserVO> tmp_lst_users = new List<CloudLoginUserVO>();
            string tmp_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", Cloud_Name);
            if (!File.Exists(tmp_path))
            {
                return tmp_lst_users;
            }

            // A null result from decryption is treated like an empty file.
            tmp_lst_users = FileOperate.ReadDecryptFile<List<CloudLoginUserVO>>(tmp_path);
            if (tmp_lst_users == null)
            {
                tmp_lst_users = new List<CloudLoginUserVO>();
            }
            tmp_lst_users =
                tmp_lst_users.OrderByDescending(A => A.CreateTime).ToList();

            tmp_lst_users.ForEach(A =>
            {
                if (!A.IsRember)
                {
                    A.PassWord = string.Empty;
                }
            });

            if (tmp_lst_users.Count > 0)
            {
                var tmp_first = tmp_lst_users[0];
                // Only the newest entry is checked, and an empty stamp always passes; a file saved
                // where GetCpuNum gave P1host-a and read where it gives P1host-b is deleted.
                if (!string.IsNullOrWhiteSpace(tmp_first.Cpu_Num) && tmp_first.Cpu_Num != GetCpuNum())
                {
                    File.Delete(tmp_path);
                    tmp_lst_users.Clear();
                }
            }
            return tmp_lst_users;
        }

        public static void SaveAllUsers(List<CloudLoginUserVO> param)
        {
            if (param == null)
            {
                param = new List<CloudLoginUserVO>();
            }

            var tmp_cpuNum = GetCpuNum();
            param =
                param.OrderByDescending(A => A.CreateTime).ToList();

            param.ForEach(A =>
            {
                if (!A.IsRember)
                {
                    A.PassWord = string.Empty;
                }
                A.Cpu_Num = tmp_cpuNum;
            });

            string tmp_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", Cloud_Name);
            FileOperate.SaveEncryptFile(param, tmp_path);
        }

        public static string GetCpuNum()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Processor");
                string CPUInfo = "";
                // With several processors, the loop keeps the last ProcessorId it finds.
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    CPUInfo = queryObj["ProcessorId"].ToString().Trim();
                }

                string s = Dns.GetHostName();

                string result = CPUInfo + s;
                return result;
            }
            catch
            {
                // Any WMI or DNS failure, including a missing ProcessorId, gives an empty string,
                // which differs from any non-empty stored stamp.
                return "";
            }
        }
    }
}
