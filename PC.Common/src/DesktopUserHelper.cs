/*
 * Keeps an encrypted file of saved login users, at most one per machineId. Every public method
 * reloads the whole list through GetAllUsers, and the add and remove methods rewrite the complete
 * file with FileOperate.SaveEncryptFile, so nothing is cached in memory between calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PC.Common
{
  public static  class DesktopUserHelper
    {
        /// <summary>
        /// 所有登入过的用户
        /// </summary>
        private const string NEW_DESKTOP_FILE = "DESKTOP_LOGIN_USER.INI";

        /// <summary>
        /// 所有登入过的用户
        /// </summary>
        static List<SingleLoginUserVO> GetAllUsers()
        {
            var vList = new List<SingleLoginUserVO>();
            string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_DESKTOP_FILE);
            // Both a missing file and a null from ReadDecryptFile give an empty list, so callers
            // never get null.
            if (!File.Exists(path))
            {
                return vList;
            }

            vList = FileOperate.ReadDecryptFile<List<SingleLoginUserVO>>(path);

            if (vList == null)
            {
                vList = new List<SingleLoginUserVO>();
            }
            // Entries with an empty machineId, or with a machineId equal to the literal passed to
            // GetFullPath, are dropped on every read. They are therefore also gone from the file
            // after the next save.
            vList.RemoveAll(A => string.IsNullOrEmpty(A.machineId));
            vList.RemoveAll(A => A.machineId== "SYVIZA-DORMEDOR-2015");

            return vList;
        }

        /// <summary>
        /// 通过机器码，获取登录用户信息
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        public static SingleLoginUserVO GetLoginUser(string machineId)
        {
            var vList = GetAllUsers();
            // Returns null when no entry matches.
            return vList.FirstOrDefault(A => A.machineId == machineId);
        }

        /// <summary>
        /// 添加用户[添加后，缓存]
        /// </summary>
        /// <param name="param"></param>
        public static void AddLoginUser(SingleLoginUserVO param)
        {
            var vList = GetAllUsers();
            // Removing any entry with the same machineId before appending replaces the old record,
            // and the new one ends up last in the file.
            vList.RemoveAll(A => A.machineId == param.machineId);
            vList.Add(param);

            string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_DESKTOP_FILE);
            FileOperate.SaveEncryptFile(vList, path);
        }

        /// <summary>
        /// 通过机器码，删除保存的用户清单
        /// </summary>
        /// <param name="machineId"></param>
        public static void RemoveLoginUser(string machineId)
        {
            var vList = GetAllUsers();
            vList.RemoveAll(A => A.machineId == machineId);

            string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", NEW_DESKTOP_FILE);
            FileOperate.SaveEncryptFile(vList, path);
        }
    }
}
