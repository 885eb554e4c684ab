/*
 * Keeps the encrypted list of remembered single-login users, one per full_ip, tied to the current
 * machine the same way as CloudUserHelper. GetAllUsers loads, filters and repairs entries, keeps
 * the newest per full_ip, and deletes the file on a machine mismatch. SaveUser, DeleteUser and
 * SetPasswordAgain each read through GetAllUsers, edit the list and write the whole list back.
 * Entries with an empty machineId, or a machineId equal to the literal also passed to
 * Resource.GetFullPath, are dropped on every read and write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PC.Common
{
    public static class SingleUserHelper
    {
        private const string NEW_SINGLE_FILE = "SINGLE_LOGIN_USER.INI";

        public static List<SingleLoginUserVO> GetAllUsers()
        {
            List<SingleLoginUserVO> tmp_lst_users = new List<SingleLoginUserVO>();
            string tmp_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_SINGLE_FILE);
            if (!File.Exists(tmp_path))
            {
                return tmp_lst_users;
            }

            tmp_lst_users = FileOperate.ReadDecryptFile<List<SingleLoginUserVO>>(tmp_path);
            if (tmp_lst_users == null)
            {
                tmp_lst_users = new List<SingleLoginUserVO>();
            }

            tmp_lst_users =
                tmp_lst_users.OrderByDescending(A => A.CreateTime).ToList();

            // These filters run before deduplication, so a dropped entry never hides a kept one
            // with the same full_ip.
            tmp_lst_users.RemoveAll(A => string.IsNullOrEmpty(A.machineId));
            tmp_lst_users.RemoveAll(A => A.machineId == ("SYVIZA-DORMEDOR-2015"));
            tmp_lst_users.ForEach(A =>
            {
                // A missing key gets a fresh Guid here, but the change reaches the file only if a
                // later save writes this list.
                A.key = string.IsNullOrEmpty(A.key) ? Guid.NewGuid() : A.key;
                if (A.DisplayName == null)
                {
                    A.DisplayName = A.ip;
                }
            });

            tmp_lst_users =
                tmp_lst_users.OrderByDescending(A => A.CreateTime).ToList();
            tmp_lst_users = DistinctIP(tmp_lst_users);
            if (tmp_lst_users.Count > 0)
            {
                var tmp_first = tmp_lst_users[0];
                if (!string.IsNullOrWhiteSpace(tmp_first.Cpu_Num) && tmp_first.Cpu_Num != CloudUserHelper.GetCpuNum())
                {
                    File.Delete(tmp_path);
                    tmp_lst_users.Clear();
                }
            }
            return tmp_lst_users;
        }

        public static void SaveUser(SingleLoginUserVO login_user)
        {
            if (login_user == null)
            {
                return;
            }
            login_user.Cpu_Num = CloudUserHelper.GetCpuNum();
            if (string.IsNullOrEmpty(login_user.key))
            {
                login_user.key = Guid.NewGuid();
            }

            if (!login_user.IsRember)
            {
                login_user.PassWord = "";
                login_user.PasswordAgain = "";
            }
            // Reading through GetAllUsers means a machine mismatch deletes the file before this
            // save, and older duplicates per full_ip are already gone.
            var tmp_lst_users = GetAllUsers();
            if (tmp_lst_users == null)
            {
                tmp_lst_users = new List<SingleLoginUserVO>();
            }
            // An existing entry is replaced when it matches either the full_ip or the DisplayName
            // of the user being saved.
            tmp_lst_users.RemoveAll(A => A.full_ip == login_user.full_ip);
            tmp_lst_users.RemoveAll(A => A.DisplayName == login_user.DisplayName);
            tmp_lst_users.RemoveAll(A => string.IsNullOrEmpty(A.machineId));
            tmp_lst_users.RemoveAll(A => A.machineId == ("SYVIZA-DORMEDOR-2015"));
            tmp_lst_users.Add(login_user);

            tmp_lst_users =
                tmp_lst_users.OrderByDescending(A => A.CreateTime).ToList();

            string tmp_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_SINGLE_FILE);
            FileOperate.SaveEncryptFile(tmp_lst_users, tmp_path);
        }

        public static void DeleteUser(SingleLoginUserVO login_user)
        {
            if (login_user == null)
            {
                return;
            }
            var tmp_lst_users = GetAllUsers();
            if (tmp_lst_users == null)
            {
                tmp_lst_users = new List<SingleLoginUserVO>();
            }

            // Unlike SaveUser, deletion matches on full_ip only, and the list is written back
            // without sorting it again.
            tmp_lst_users.RemoveAll(A => A.full_ip == login_user.full_ip);
            tmp_lst_users.RemoveAll(A => string.IsNullOrEmpty(A.machineId));
            tmp_lst_users.RemoveAll(A => A.machineId == ("SYVIZA-DORMEDOR-2015"));
            string tmp_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_SINGLE_FILE);
            FileOperate.SaveEncryptFile(tmp_lst_users, tmp_path);
        }

        /// <summary>
        /// If no entry has the given machineId, or it is not remembered, nothing is saved.
        /// </summary>
        internal static void SetPasswordAgain(string machineId, string passwordAgain)
        {
            var tmp_users = GetAllUsers();
            var tmp_curr_user = tmp_users.FirstOrDefault(A => A.machineId == machineId);
            if (tmp_curr_user == null)
            {
                return;
            }
            if (!tmp_curr_user.IsRember)
            {
                return;
            }
            tmp_curr_user.PasswordAgain = passwordAgain;
            // SaveUser replaces the stored entry by its full_ip, keeps both passwords because
            // IsRember is set, and stamps the entry again with GetCpuNum.
            SaveUser(tmp_curr_user);
        }

        private static List<SingleLoginUserVO> DistinctIP(List<SingleLoginUserVO> tmp_lst_users)
        {
            List<SingleLoginUserVO> tmp_result_users = new List<SingleLoginUserVO>();
            foreach (var item in tmp_lst_users)
            {
                //不重复的IP加入结果,全是用户的第一条数据
                if (tmp_result_users.FirstOrDefault(A => A.full_ip == item.full_ip) == null)
                {
                    tmp_result_users.Add(item);
                }
            }
            return tmp_result_users;
        }
    }
}
