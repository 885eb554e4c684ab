/*
 * Keeps the list of saved monitoring entries in memory and mirrors it to an encrypted per-user
 * file. CreateInstance returns one shared instance. GetItems loads the file the first time it is
 * called and caches the list. Add, Remove, RemoveAll and RemoveByMachineId change that cached list
 * and then call Save. Save clears the display-only fields, keeps only the newest entry for each
 * machine and monitor type, and writes the file. GetItems must run before the mutators, because
 * they use cacheItems without creating it.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Common
{
    public class CloudMonitorViewModel : DialogViewModel
    {

        /// <summary>
        /// Set in the constructor. When it is empty, both Save overloads change the cache but do
        /// not write the file.
        /// </summary>
        private string MonitorFULLPATH = string.Empty;
        private const string MonitorName = "CLOUDMONITOR.INI";

        private CloudMonitorViewModel(string machineId)
            : base(machineId)
        {
            // cacheTypeDesc is static, so the first instance fills it and later constructions
            // reuse it. Add uses it to look up titles, and GetTypes lists from it.
            if (cacheTypeDesc == null)
            {
                cacheTypeDesc = new Dictionary<eCloudMonitorType, string>();
                cacheTypeDesc.Add(eCloudMonitorType.MonitorCPU, "CPU监控");
                cacheTypeDesc.Add(eCloudMonitorType.MonitorMemory, "内存监控");
                cacheTypeDesc.Add(eCloudMonitorType.MonitorNetwork, "网络监控");
            }

            MonitorFULLPATH = Resource.GetUserConfigPath(MonitorName);
        }

        private static CloudMonitorViewModel cacheVM = null;
        /// <summary>
        /// Builds the instance on first call with a fixed identifier and then always returns that
        /// same object.
        /// </summary>
        public static CloudMonitorViewModel CreateInstance()
        {
            if (cacheVM == null)
            {
                cacheVM = new CloudMonitorViewModel("SYVIZA-DORMEDOR-2015");
            }
            return cacheVM;
        }
        protected override void AddToCacheList()
        {
        }

        /// <summary>
        /// Shared by every mutator: it clears the fields that are not saved, removes duplicates in
        /// place, and writes the whole list.
        /// </summary>
        private void Save()
        {
            if (cacheItems == null)
            {
                cacheItems = new List<CloudMonitorVO>();
            }

            //清空不需要的数据，缓存到配置文件中
            cacheItems.ForEach(A =>
            {
                A.TitleDesc = string.Empty;
                A.Tag = null;
                A.Server = null;
            });
            cacheItems = cacheItems.Distinct().ToList();

            Distinct(cacheItems);
            if (string.IsNullOrEmpty(MonitorFULLPATH))
            {
                return;
            }
            FileOperate.SaveEncryptFile(cacheItems, MonitorFULLPATH);
        }

        private List<CloudMonitorVO> cacheItems = null;
        /// <summary>
        /// Returns the cached list itself rather than a copy, so a caller who changes it changes
        /// what the next Save writes.
        /// </summary>
        public List<CloudMonitorVO> GetItems()
        {
            if (cacheItems != null)
            {
                return cacheItems;
            }

            cacheItems = new List<CloudMonitorVO>();

            List<CloudMonitorVO> tmp = FileOperate.ReadDecryptFile<List<CloudMonitorVO>>(MonitorFULLPATH);
            if (tmp == null)
            {
                tmp = new List<CloudMonitorVO>();
            }
            // Sorting newest first before Distinct makes the first entry of each machine and type
            // the most recent.
            tmp = tmp.OrderByDescending(A => A.CreateTime).ToList();
            tmp.ForEach(A =>
            {
                A.TitleDesc = string.Empty;
                A.Tag = null;
                A.Server = null;
                cacheItems.Add(A);
            });
            cacheItems = cacheItems.Distinct().ToList();

            Distinct(cacheItems);
            return cacheItems;
        }

        /// <summary>
        /// Builds one CheckIntKeyValue per known type: Key holds the display text and Value holds
        /// the enum as a uint. The JsonCopy means callers can edit the result without touching
        /// anything kept here.
        /// </summary>
        public List<CheckIntKeyValue> GetTypes()
        {
            List<CheckIntKeyValue> tmp_source = new List<CheckIntKeyValue>();
            foreach (var item in cacheTypeDesc)
            {
                tmp_source.Add(new CheckIntKeyValue()
                {
                    Key = item.Value,
                    Value = (uint)((int)item.Key)
                });
            }

            return JsonHelper.JsonCopy<List<CheckIntKeyValue>>(tmp_source);
        }

        public void Add(CloudMonitorVO param)
        {
            if (param == null)
            {
                return;
            }

            // The indexer throws KeyNotFoundException for a MonitorType that is not one of the
            // three registered in the constructor.
            param.Title = cacheTypeDesc[param.MonitorType];
            param.CreateTime = DateTime.Now;
            // Copying here means the caller's object is never stored, so later edits to it do not
            // reach the cache.
            param = JsonHelper.JsonCopy<CloudMonitorVO>(param);
            //清空不需要的数据，缓存到配置文件中
            param.TitleDesc = string.Empty;
            param.Tag = null;
            param.Server = null;
            // Replacing any entry with the same machine and type keeps at most one entry per pair
            // after Add.
            cacheItems.RemoveAll(A => A.MachineId == param.MachineId && A.MonitorType == param.MonitorType);
            CloudMonitorVO tmp_vo = JsonHelper.JsonCopy<CloudMonitorVO>(param);
            cacheItems.Add(tmp_vo);


            Save();
        }

        public void Remove(string key)
        {
            cacheItems.RemoveAll(A => A.Key == key);
            Save();
        }

        public void RemoveAll()
        {
            cacheItems.Clear();
            Save();
        }

        public void RemoveByMachineId(string machineId)
        {
            cacheItems.RemoveAll(A => A.MachineId == machineId);
            Save();
        }
        /// <summary>
        /// Replaces the entire cache with a cleaned copy of param and writes it out. A null param
        /// empties the cache and the file.
        /// </summary>
        public void Save(List<CloudMonitorVO> param)
        {
            if (cacheItems == null)
            {
                cacheItems = new List<CloudMonitorVO>();
            }
            // Copied before the clear, as param may be the cache list itself.
            param = JsonHelper.JsonCopy<List<CloudMonitorVO>>(param);
            cacheItems.Clear();
            if (param == null)
            {
                param = new List<CloudMonitorVO>();
            }

            // Removing duplicates before the loop means only the newest entry for each machine and
            // type reaches the cache.
            Distinct(param);

            //清空不需要的数据，缓存到配置文件中
            param.ForEach(A =>
            {
                A.TitleDesc = string.Empty;
                A.Server = null;
                A.Tag = null;
                cacheItems.Add(A);
            });

            cacheItems = cacheItems.Distinct().ToList();

            if (string.IsNullOrEmpty(MonitorFULLPATH))
            {
                return;
            }

            FileOperate.SaveEncryptFile(cacheItems, MonitorFULLPATH);
        }



        /// <summary>
        /// Removes entries in place, keeping the newest by CreateTime for every machine and monitor
        /// type pair. Example: three CPU entries for machine M created at 10:00, 11:00 and 12:00
        /// sort to [12:00, 11:00, 10:00]. The loop removes indexes 2 and 1 and keeps 12:00. Lists
        /// with fewer than two items return at once.
        /// </summary>
        private void Distinct(List<CloudMonitorVO> param)
        {
            if (param == null || param.Count < 2)
            {
                return;
            }

            List<string> tmp_machine_ids = param.Select(A => A.MachineId).Distinct().ToList();
            List<eCloudMonitorType> tmp_monitor_types = param.Select(A => A.MonitorType).Distinct().ToList();

            foreach (var tmp_machineId in tmp_machine_ids)
            {
                foreach (var tmp_monitor_type in tmp_monitor_types)
                {
                    var tmp_result = param.Where(A => A.MachineId == tmp_machineId &&
                        A.MonitorType == tmp_monitor_type).OrderByDescending(A => A.CreateTime).ToList();
                    if (tmp_result != null && tmp_result.Count > 1)
                    {
                        // The loop stops before index 0, which always leaves the newest entry of
                        // the group.
                        for (int i = tmp_result.Count - 1; i > 0; i--)
                        {
                            param.Remove(tmp_result[i]);
                        }
                    }
                }
            }
        }

        private static Dictionary<eCloudMonitorType, string> cacheTypeDesc = null;
    }
}
