/*
 * Converts login-restriction records between the RPC shapes UserRestrictInfo_V2 and
 * UserRestrictInfo_V3 and the login_protect_item_vo that the UI edits, in both directions. On the
 * way in, flat uint arrays are regrouped into display strings: two numbers per IP range and four
 * per time range. On the way out, ConvertExV2 and ConvertExV3 split those strings back into flat
 * arrays, so the string formats must match on both sides. Every inbound conversion and Copy ends
 * with SetDesc, which rebuilds the one-line summary fields from the collections. Copy refills an
 * existing item's collections in place, while CloneEx returns a separate item through JsonHelper.
 */
using JRpc;
using JRpc.LoginRestrict;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DormeDor.LoginProtect
{
    internal static class Helper
    {
        /// <summary>
        /// Builds a data row from a V2 record. treatment becomes 1 for true and 0 for false, which
        /// is the form ConvertExV2 reads back with treatment == 1.
        /// </summary>
        public static login_protect_item_vo ConvertEx(this UserRestrictInfo_V2 param)
        {
            var item = new login_protect_item_vo { type = eColumnType.Data, uid = param.uid, uname = param.uname, is_restrict = param.is_restrict, treatment = param.treatment ? 1u : 0u, alarm_method = param.alarm_method, extend_auth = param.extend_auth };

            // When uips has entries, only Add is called, so the item's existing IPAddress
            // collection is filled. A fresh empty collection is assigned only for null or empty
            // input.
            if (param.uips == null || param.uips.Length == 0)
            {
                item.IPAddress = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                for (var i = 0; i < param.uips.Length; i++)
                {
                    // Skipping index 0 and acting on odd indices pairs uips[i - 1] with uips[i].
                    // For four entries, i = 1 gives the range from elements 0 to 1, and i = 3
                    // gives the range from 2 to 3. With an odd length, the last element has no
                    // partner and is dropped.
                    if (i == 0) continue;

                    if (i % 2 != 0)
                        item.IPAddress.Add(string.Format("{0} - {1}", Resource.ConvertIntToIP(Convert.ToInt64(param.uips[i - 1])), Resource.ConvertIntToIP(Convert.ToInt64(param.uips[i]))));
                }
            }
            item.IPEnable = true; //v2此处设置为true, 为兼容UI界面的时候显示

            if (param.utimespans == null || param.utimespans.Length == 0)
            {
                item.Times = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                for (var i = 0; i < param.utimespans.Length; i++)
                {
                    if (i == 0) continue;

                    // Every fourth index closes a group of start hour, start minute, end hour and
                    // end minute, and a trailing group shorter than four is ignored. For example,
                    // [8, 0, 17, 30] yields "08:00 - 17:30" because each single-digit value gets a
                    // leading zero.
                    if (i % 4 == 3)
                    {
                        var hour1 = param.utimespans[i - 3].ToString();
                        // Padding to two digits keeps the HH:mm layout that ConvertExV2 and
                        // ConvertExV3 parse back with int.Parse, which accepts the leading zero.
                        hour1 = hour1.Length < 2 ? ("0" + hour1) : hour1;
                        var min1 = param.utimespans[i - 2].ToString();
                        min1 = min1.Length < 2 ? "0" + min1 : min1;
                        var hour2 = param.utimespans[i - 1].ToString();
                        hour2 = hour2.Length < 2 ? ("0" + hour2) : hour2;
                        var min2 = param.utimespans[i].ToString();
                        min2 = min2.Length < 2 ? "0" + min2 : min2;

                        item.Times.Add(string.Format("{0}:{1} - {2}:{3}", hour1, min1, hour2, min2));
                    }
                }
            }

            if (param.pc_names == null || param.pc_names.Length == 0)
            {
                item.PCNames = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                // Names are copied in their original order, duplicates included.
                param.pc_names.ToList().ForEach(A => { item.PCNames.Add(A); });
            }

            // SetDesc runs last so the summaries reflect the filled collections.
            SetDesc(item);
            return item;
        }

        /// <summary>
        /// Same mapping as the V2 overload, plus domains. Here IPEnable and DomainEnable follow
        /// which lists actually have entries, instead of IPEnable being forced on.
        /// </summary>
        public static login_protect_item_vo ConvertEx(this UserRestrictInfo_V3 param)
        {
            var item = new login_protect_item_vo { type = eColumnType.Data, uid = param.uid, uname = param.uname, is_restrict = param.is_restrict, treatment = param.treatment ? 1u : 0u, alarm_method = param.alarm_method, extend_auth = param.extend_auth };

            if (param.uips == null || param.uips.Length == 0)
            {
                item.IPAddress = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                item.IPEnable = true;
                for (var i = 0; i < param.uips.Length; i++)
                {
                    if (i == 0) continue;

                    if (i % 2 != 0)
                        item.IPAddress.Add(string.Format("{0} - {1}", Resource.ConvertIntToIP(Convert.ToInt64(param.uips[i - 1])), Resource.ConvertIntToIP(Convert.ToInt64(param.uips[i]))));
                }
            }

            if (param.domains != null && param.domains.Length > 0)
            {
                param.domains.ToList().ForEach(A => { item.Domains.Add(A); });
                item.DomainEnable = true;
            }
            else
            {
                item.Domains = new System.Collections.ObjectModel.ObservableCollection<string>();
            }

            // When the record has neither IP ranges nor domains, IPEnable is still set so that one
            // mode is selected. Copy applies the same rule.
            if (item.IPAddress.Count == 0 && item.Domains.Count == 0)
            {
                item.IPEnable = true;
            }

            if (param.utimespans == null || param.utimespans.Length == 0)
            {
                item.Times = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                for (var i = 0; i < param.utimespans.Length; i++)
                {
                    if (i == 0) continue;

                    if (i % 4 == 3)
                    {
                        var hour1 = param.utimespans[i - 3].ToString();
                        hour1 = hour1.Length < 2 ? ("0" + hour1) : hour1;
                        var min1 = param.utimespans[i - 2].ToString();
                        min1 = min1.Length < 2 ? "0" + min1 : min1;
                        var hour2 = param.utimespans[i - 1].ToString();
                        hour2 = hour2.Length < 2 ? ("0" + hour2) : hour2;
                        var min2 = param.utimespans[i].ToString();
                        min2 = min2.Length < 2 ? "0" + min2 : min2;

                        item.Times.Add(string.Format("{0}:{1} - {2}:{3}", hour1, min1, hour2, min2));
                    }
                }
            }

            if (param.pc_names == null || param.pc_names.Length == 0)
            {
                item.PCNames = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            else
            {
                param.pc_names.ToList().ForEach(A => { item.PCNames.Add(A); });
            }

            SetDesc(item);
            return item;
        }


        /// <summary>
        /// Fills each summary field from its collection: empty for no entries, the entry itself for
        /// exactly one, and a count message for more. For example, three IP ranges give a text
        /// reporting 3 IP rules. It reads all four collections, so each must be non-null when
        /// called.
        /// </summary>
        public static void SetDesc(this login_protect_item_vo item)
        {
            //IP
            if (item.IPAddress.Count == 0)
            {
                item.IPAddressDesc = string.Empty;
            }
            else
            {
                item.IPAddressDesc =
                    item.IPAddress.Count > 1 ? string.Format("已配置 {0} 条IP规则", item.IPAddress.Count) :
                    item.IPAddress[0];
            }

            //域名
            if (item.Domains.Count == 0)
            {
                item.DomainDesc = string.Empty;
            }
            else
            {
                item.DomainDesc =
                    item.Domains.Count > 1 ? string.Format("已配置 {0} 条域名规则", item.Domains.Count) :
                    item.Domains[0];
            }

            //时间
            if (item.Times.Count == 0)
            {
                item.TimesDesc = string.Empty;
            }
            else
            {
                item.TimesDesc =
                    item.Times.Count > 1 ? string.Format("已配置 {0} 条时间规则", item.Times.Count) :
                    item.Times[0];
            }

            //计算机名
            if (item.PCNames.Count == 0)
            {
                item.PCNamesDesc = string.Empty;
            }
            else
            {
                item.PCNamesDesc =
                    item.PCNames.Count > 1 ? string.Format("已配置 {0} 条计算机名规则", item.PCNames.Count) :
                    item.PCNames[0];
            }
        }

        /// <summary>
        /// Builds a V2 record from the edited item. The arrays start empty rather than null, so a
        /// section with no entries is sent as a zero-length array. Domains and DomainEnable are not
        /// read here.
        /// </summary>
        public static UserRestrictInfo_V2 ConvertExV2(this login_protect_item_vo param)
        {
            var parame = new UserRestrictInfo_V2()
            {
                uid = param.uid,
                uname = param.uname,
                treatment = param.treatment == 1 ? true : false,
                extend_auth = param.extend_auth,
                alarm_method = param.alarm_method,
                is_restrict = param.is_restrict,
                uips = new List<uint>().ToArray(),
                utimespans = new List<uint>().ToArray(),
                pc_names = new List<string>().ToArray(),
            };

            //ip
            if (param.IPEnable && param.IPAddress.Count > 0)
            {
                // IP ranges are written only when IPEnable is set. A disabled IP mode therefore
                // sends an empty uips array even if ranges remain in the list.
                var ip_tmp = new List<uint>();
                param.IPAddress.ToList().ForEach(A =>
                    {
                        // Each entry must have the "start - end" form that ConvertEx builds.
                        // Splitting on "-" and trimming yields the two addresses, which are
                        // appended as a pair so the order matches the pairing ConvertEx reads. An
                        // entry with fewer than two parts throws out of ForEach.
                        var items = A.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                        ip_tmp.Add((uint)Resource.ConvertIPToInt(items[0].Trim()));
                        ip_tmp.Add((uint)Resource.ConvertIPToInt(items[1].Trim()));
                    });
                parame.uips = ip_tmp.ToArray();
            }

            //time
            if (param.Times.Count > 0)
            {
                // Unlike IP ranges, times have no enable flag, so any listed time range is sent.
                var time_tmp = new List<uint>();
                param.Times.ToList().ForEach(A =>
                    {
                        // "08:00 - 17:30" splits into "08:00 " and " 17:30", then on ":" into 8,
                        // 0, 17 and 30. These are appended in the same four-number order that
                        // ConvertEx groups. int.Parse throws on non-numeric text.
                        var items = A.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                        var time_items = items[0].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        time_tmp.Add((uint)int.Parse(time_items[0].Trim()));
                        time_tmp.Add((uint)int.Parse(time_items[1].Trim()));
                        time_items = items[1].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        time_tmp.Add((uint)int.Parse(time_items[0].Trim()));
                        time_tmp.Add((uint)int.Parse(time_items[1].Trim()));
                    });

                parame.utimespans = time_tmp.ToArray();
            }

            //pc
            if (param.PCNames.Count > 0)
            {
                // The names go out unchanged and in list order.
                parame.pc_names = param.PCNames.ToArray();
            }

            return parame;
        }

        /// <summary>
        /// Same conversion as ConvertExV2, and it also sends domains when DomainEnable is set and
        /// the list is non-empty. Otherwise domains stays an empty array.
        /// </summary>
        public static UserRestrictInfo_V3 ConvertExV3(this login_protect_item_vo param)
        {
            var parame = new UserRestrictInfo_V3()
            {
                uid = param.uid,
                uname = param.uname,
                treatment = param.treatment == 1 ? true : false,
                extend_auth = param.extend_auth,
                alarm_method = param.alarm_method,
                is_restrict = param.is_restrict,
                uips = new List<uint>().ToArray(),
                utimespans = new List<uint>().ToArray(),
                pc_names = new List<string>().ToArray(),
                domains = new List<string>().ToArray()
            };

            //ip
            if (param.IPEnable && param.IPAddress.Count > 0)
            {
                var ip_tmp = new List<uint>();
                param.IPAddress.ToList().ForEach(A =>
                    {
                        var items = A.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                        ip_tmp.Add((uint)Resource.ConvertIPToInt(items[0].Trim()));
                        ip_tmp.Add((uint)Resource.ConvertIPToInt(items[1].Trim()));
                    });
                parame.uips = ip_tmp.ToArray();
            }

            //域名
            if (param.DomainEnable && param.Domains.Count > 0)
            {
                parame.domains = param.Domains.ToArray();
            }

            //time
            if (param.Times.Count > 0)
            {
                var time_tmp = new List<uint>();
                param.Times.ToList().ForEach(A =>
                    {
                        var items = A.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                        var time_items = items[0].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        time_tmp.Add((uint)int.Parse(time_items[0].Trim()));
                        time_tmp.Add((uint)int.Parse(time_items[1].Trim()));
                        time_items = items[1].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        time_tmp.Add((uint)int.Parse(time_items[0].Trim()));
                        time_tmp.Add((uint)int.Parse(time_items[1].Trim()));
                    });

                parame.utimespans = time_tmp.ToArray();
            }

            //pc
            if (param.PCNames.Count > 0)
            {
                parame.pc_names = param.PCNames.ToArray();
            }

            return parame;
        }

        /// <summary>
        /// Overwrites target with source's values while keeping target's own collection instances.
        /// Each collection is cleared and refilled, so anything bound to those
        /// ObservableCollections sees the change. A null source leaves target untouched.
        /// </summary>
        public static void Copy(this login_protect_item_vo target, login_protect_item_vo source)
        {
            if (source == null) return;
            if (target == null)
                target = new login_protect_item_vo();

            target.type = eColumnType.Data;
            target.uid = source.uid;
            target.uname = source.uname;
            target.alarm_method = source.alarm_method;
            target.extend_auth = source.extend_auth;
            target.treatment = source.treatment;
            target.is_restrict = source.is_restrict;
            target.item = source.item;

            //IP范围
            if (target.IPAddress == null)
                target.IPAddress = new System.Collections.ObjectModel.ObservableCollection<string>();
            target.IPAddress.Clear();
            if (source.IPAddress != null && source.IPAddress.Count > 0)
                source.IPAddress.ToList().ForEach(A => { target.IPAddress.Add(A); });
            // Enable flags are recomputed from the copied lists rather than taken from source.
            // With neither IPs nor domains, IPEnable is set so that one mode stays selected.
            target.IPEnable = target.IPAddress.Count > 0;

            //域名
            if (target.Domains == null)
                target.Domains = new System.Collections.ObjectModel.ObservableCollection<string>();
            target.Domains.Clear();
            if (source.Domains != null && source.Domains.Count > 0)
                source.Domains.ToList().ForEach(A => { target.Domains.Add(A); });
            target.DomainEnable = target.Domains.Count > 0;

            if (!target.IPEnable && !target.DomainEnable)
                target.IPEnable = true;

            //时间范围
            if (target.Times == null)
                target.Times = new System.Collections.ObjectModel.ObservableCollection<string>();
            target.Times.Clear();
            if (source.Times != null && source.Times.Count > 0)
                source.Times.ToList().ForEach(A => { target.Times.Add(A); });

            //计算机名
            if (target.PCNames == null)
                target.PCNames = new System.Collections.ObjectModel.ObservableCollection<string>();
            target.PCNames.Clear();
            if (source.PCNames != null && source.PCNames.Count > 0)
                source.PCNames.ToList().ForEach(A => { target.PCNames.Add(A); });

            // Summaries are rebuilt from the refilled collections.
            SetDesc(target);
        }

        /// <summary>
        /// Unlike Copy, this returns a new item; the work is delegated to JsonHelper.JsonCopy.
        /// </summary>
        public static login_protect_item_vo CloneEx(this login_protect_item_vo pram)
        {
            return JsonHelper.JsonCopy<login_protect_item_vo>(pram);
        }
    }

}
