/*
 * Keeps a per-user count of how often each server was used, held in a static list and written to a
 * config file through FileOperate.SaveEncryptFile. SaveUseServer adds one to a count and
 * DeleteUseServer removes an entry. GetCommonUseServer reads the file, prunes, sorts and truncates
 * the entries, and writes them back before returning the matching servers. Each change rewrites
 * the whole file through SaveContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PC.Common
{
    public static class JCommonUseServer
    {
        const String ConfigName = "COMMONUSE.INI";
        const int MaxCount = 5;

        static List<IntKeyValue> cacheUseServer;

        public static List<MachineInfo> GetCommonUseServer()
        {
            // The cache becomes an empty list before any early return below. If this method
            // returns null, later SaveUseServer or DeleteUseServer calls therefore see a non-null
            // cache and do not read the file.
            if(cacheUseServer == null)
            {
                cacheUseServer =new List<IntKeyValue>();
            }
            String configPath = Resource.GetUserConfigPath(ConfigName);
            if(!File.Exists(configPath))
            {
                return null;
            }
            List<IntKeyValue> lstContent = FileOperate.ReadDecryptFile<List<IntKeyValue>>(configPath);
            if(lstContent == null || lstContent.Count==0)
            {
                return null;
            }

            var lstAllServers = MainCloudViewModel.CreateInstance().getAllServers();
            var tmp_exist_lst_keys = lstAllServers.Select(A => A.newMachineId).ToList();
            // Drops entries whose key matches no newMachineId in the current server list, so every
            // remaining key finds its server in the loop below.
            lstContent.RemoveAll(A => !tmp_exist_lst_keys.Contains(A.Key));
            if (lstContent.Count == 0)
            {
                return null; ;
            }
            // Highest count comes first, then at most MaxCount (5) entries are kept. For example,
            // counts a=3, b=7, c=1, d=9, e=2, f=4 give d, b, f, a, e; c is dropped here and also
            // from the file by SaveContent.
            lstContent=lstContent.OrderByDescending(A => A.Value).ToList();
            if(lstContent.Count > MaxCount)
            {
                lstContent = lstContent.Take(MaxCount).ToList();
            }

            tmp_exist_lst_keys = lstContent.Select(A => A.Key).ToList();
            // The cache is replaced here. If this method has not loaded the file yet,
            // SaveUseServer and DeleteUseServer load it from disk first.
            cacheUseServer = lstContent;
            SaveContent();

            List<MachineInfo> lstUserCommonSerers = new List<MachineInfo>();
            foreach (var in_key in tmp_exist_lst_keys)
            {
                lstUserCommonSerers.Add(lstAllServers.FirstOrDefault(A => in_key == A.newMachineId));
            }
            return lstUserCommonSerers;
        }

        public static void SaveUseServer(String newMachineId)
        {
            if (cacheUseServer == null)
            {
                cacheUseServer = LoadCache();
            }
            IntKeyValue intKV = cacheUseServer.FirstOrDefault(A => A.Key == newMachineId);
            if (intKV == null)
            {
                // A first use starts at 1 and each repeat adds 1, so the value is the number of
                // recorded uses.
                cacheUseServer.Add(new IntKeyValue() { Key = newMachineId, Value = 1 });
            }
            else
            {
                intKV.Value = intKV.Value + 1;
            }
            SaveContent();
        }

        /// <summary>
        /// If the cache has not been created by GetCommonUseServer or SaveUseServer, it is loaded
        /// from disk first.
        /// </summary>
        public static void DeleteUseServer(String newMachineId)
        {
            if (cacheUseServer == null)
            {
                cacheUseServer = LoadCache();
            }
            IntKeyValue intKV = cacheUseServer.FirstOrDefault(A => A.Key == newMachineId);
            if (intKV == null)
            {
                return;
            }
            cacheUseServer.Remove(intKV);
            SaveContent();
        }

        private static List<IntKeyValue> LoadCache()
        {
            String configPath = Resource.GetUserConfigPath(ConfigName);
            List<IntKeyValue> lst = File.Exists(configPath) ? FileOperate.ReadDecryptFile<List<IntKeyValue>>(configPath) : null;
            // A missing file, or a read that returns null, gives an empty list, so the cache is
            // never null after this.
            return lst ?? new List<IntKeyValue>();
        }

        private static void SaveContent()
        {
            String saveFile = Resource.GetUserConfigPath(ConfigName);
            // The whole cache is written, not just the changed entry. After GetCommonUseServer,
            // that leaves the file holding at most five entries.
            FileOperate.SaveEncryptFile(cacheUseServer, saveFile);
        }
    }
}
