using System;
using System.Globalization;
using System.Linq;
using JRpc.Vulfix;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// Engine-state query, group counters and the conversions from the Vulfix records to rows.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Asks the patch engine for its state; a failed query answers ENUM_ERROR.
        /// </summary>
        public static void getCurrentState(string[] hids, SysStateDelegate callBack)
        {
            uint tmp_state = (uint)eVulEngineState.ENUM_ERROR;
            var tmp_func = new Vulfix();
            tmp_func.getCurrentState += (state, ec, user_param) => { tmp_state = state; };
            tmp_func.getCurrentState_end += (ec, user_param) =>
            {
                callBack(ec ? (eVulEngineState)tmp_state : eVulEngineState.ENUM_ERROR);
            };
            tmp_func.call_getCurrentState_async(hids, null);
        }

        /// <summary>
        /// Refreshes the counters of a group and its header check from the rows: false when none
        /// is checked, true when all are, null in between.
        /// </summary>
        public static void ResetCount(LeakItemVO param)
        {
            if (param == null || param.SubItems == null)
            {
                return;
            }
            param.Count = param.SubItems.Count;
            param.CheckedCount = param.SubItems.Count(A => A.IsChecked);
            if (param.CheckedCount == 0)
            {
                param.IsAllChecked = false;
            }
            else if (param.CheckedCount == param.Count)
            {
                param.IsAllChecked = true;
            }
            else
            {
                param.IsAllChecked = null;
            }
        }

        /// <summary>
        /// Copies a row; Tag stays the same Vulfix object so it can still be cast back.
        /// </summary>
        public static SysVulVO CloneEx(SysVulVO param)
        {
            if (param == null)
            {
                return null;
            }
            return new SysVulVO
            {
                nID = param.nID,
                Name = param.Name,
                LeakTime = param.LeakTime,
                LeakTimeEx = param.LeakTimeEx,
                IsChecked = param.IsChecked,
                StateDesc = param.StateDesc,
                Tag = param.Tag,
            };
        }

        /// <summary>
        /// A pending patch of level High or above comes checked, which puts it in the high-risk
        /// group; lower levels go to the optional group.
        /// </summary>
        public static SysVulVO ConvertEx(SysVul param)
        {
            if (param == null)
            {
                return null;
            }
            var tmp_level = (eLeakLevel)param.nLevel;
            return new SysVulVO
            {
                nID = param.nID,
                Name = param.strName,
                LeakTime = param.strPubDate,
                LeakTimeEx = ParseDate(param.strPubDate),
                IsChecked = tmp_level >= eLeakLevel.High && tmp_level <= eLeakLevel.Urgent,
                Tag = param,
            };
        }

        public static SysVulVO ConvertEx(InstalledVul param)
        {
            if (param == null)
            {
                return null;
            }
            return new SysVulVO
            {
                nID = param.nID,
                Name = param.strName,
                LeakTime = param.strInstallDate,
                LeakTimeEx = ParseDate(param.strInstallDate),
                Tag = param,
            };
        }

        public static SysVulVO ConvertEx(ReplacedVul param)
        {
            if (param == null)
            {
                return null;
            }
            return new SysVulVO
            {
                nID = param.nID,
                Name = param.strName,
                StateDesc = param.strReplaceBy,
                Tag = param,
            };
        }

        private static DateTime ParseDate(string param)
        {
            DateTime tmp_date;
            if (DateTime.TryParse(param, CultureInfo.InvariantCulture, DateTimeStyles.None, out tmp_date))
            {
                return tmp_date;
            }
            return DateTime.MinValue;
        }
    }
}
