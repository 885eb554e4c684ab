/*
 * Sends protection requests to every checked machine in ItemSource and collects the asynchronous
 * replies. zone_protect_setting_callback counts replies under _serverMonitorLock and compares them
 * with _monitorTotalCount, so both counters must hold matching values before requests go out.
 * call_set_zone_enabled_async counts completions on the dispatcher, logs each result locally and
 * to the cloud center, and hides the mask after the last one. call_get_IntelligenceLock_Model runs
 * two scan previews per machine and adds up their item counts.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using PC.Common;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ThreadState = System.Threading.ThreadState;

namespace DormeDor
{
    /// <summary>
    /// MultiMange.xaml 的交互逻辑
    /// </summary>
    public partial class MultiManage
    {
        /// <summary>
        /// 服务器保护设置回调
        /// </summary>
        /// <param name="tmp_result"></param>
        void zone_protect_setting_callback(ECR tmp_result)
        {
            lock (_serverMonitorLock)
            {
                _monitorCount++;
                // Equality rather than >= means only the reply that reaches the total fires, so
                // with a total of 3 the third callback shows the message once and later replies do
                // nothing.
                if (_monitorCount == _monitorTotalCount)
                {
                    tmp_cloud_main_vm.ShowMask = false;
                    // BeginInvoke queues the message box on the UI thread without blocking, so the
                    // lock is released right away.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PC.Common.MessageBox.Show("设置完成");
                    }));
                }
            }
        }

        public void call_get_IntelligenceLock_Model(uint[] zone_ids)
        {
            // The machine IDs come from the checked machines, not from zone_ids.
            var ids = Enumerable.Select(Enumerable.Where(MachineInfoViewModel.ConvertToModel(ItemSource), A => A.IsChecked), A => A.newMachineId);
            MachineInfoViewModel.SyncAllSafeStatus();
            foreach (string machineevel in ids)
            {
                // These counters are created fresh for each machine, and both preview calls below
                // capture them, so each machine's two previews share one running total.
                uint tmp_preview_count = 0;
                uint tmp_item_count = 0;

                SafeModelViewModel.YS_AS_Antivirus_Scan_Preview(3, true, SCAN_PREVIEW_CALLBACK_GROUP_EX,
                (uint item_count, ECR ec, object user_param) =>
                {
                    tmp_item_count += item_count;
                },
                (ECR ec, object user_param) =>
                {
                    tmp_preview_count++;
                    // Scan_Preview_End runs only on the second end callback; for example, 5 items
                    // from one preview and 7 from the other report 12.
                    if (tmp_preview_count >= 2)
                    {
                        Scan_Preview_End(tmp_item_count);
                    }
                }
                , null, null, machineevel);

                SafeModelViewModel.YS_AS_Antivirus_Scan_Preview(3, true, SCAN_PREVIEW_CALLBACK_GROUP_EX, (uint file_count, ECR ec, object user_param) =>
                {
                    tmp_item_count += file_count;
                },
                (ECR ec, object user_param) =>
                {
                    tmp_preview_count++;
                    if (tmp_preview_count >= 2)
                    {
                        Scan_Preview_End(tmp_item_count);
                    }
                }
                , null, null, machineevel);
            }
        }
        private void call_set_zone_enabled_async(bool power)
        {
            // The count is shared by every machine's callback and only changed inside the
            // dispatcher action, so increments run one at a time on the UI thread.
            int count = 0;
            foreach (MachineInfo item in Enumerable.Where(ItemSource, A => A.IsChecked))
            {
                SafeModelViewModel.call_set_pc_Reinforce(power,item.newMachineId,(ECR ec, object user_param) =>
                {
                    lock (_ServerProtectOSLock)   // 为了防止,2帧在共用资源
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            count++;
                            var safeModel = user_param as MachineInfo;
                            // The checked total is counted again for each reply; with 4 machines
                            // checked, the mask is hidden on the fourth completion.
                            if (count == Enumerable.Count(Enumerable.Where(ItemSource, A => A.IsChecked)))
                            {
                                tmp_cloud_main_vm.ShowMask = false;
                            }
                            var operateLog = new OperateLogVO();
                            if (ec)
                            {
                                operateLog.Log = string.Format("服务器[名称：{0} ]  {1}操作系统加固成功 ", safeModel.name, power ? "开启" : "关闭");
                                // Listeners are told only about successful changes, with the new
                                // state and the machine ID.
                                IMessengerEx.Send(new NotificationMessage(
                                     eFuncType.MultiServerManager,
                                     power,
                                    safeModel.newMachineId
                                     ), PC.Common.eNotifyType.MultiServerManager_Complete);
                            }
                            else
                            {
                                operateLog.Log = string.Format("服务器[名称：{0} ]  {1}操作系统加固失败。{2} ", safeModel.name, power ? "开启" : "关闭", ec.Desc());
                            }

                            tmp_cloud_main_vm.AddOperateLog(operateLog);
                            // The cloud upload runs for both success and failure, passing the
                            // result code and its description.
                            ClientLog.UploadLogToCloudCenter(safeModel.newMachineId, "AsveSecModelControl.call_set_zone_enabled_async 2", string.Format("{0}操作系统加固功能", power ? "打开" : "关闭"), power ? OperationLogType.Open : OperationLogType.Close, ec, ec.Desc());

                            Dispatcher.BeginInvoke(new Action(ShowOperateMsg));
                        }));
                    }

                } );
            }
        }

        private enum eDataGridColumnSort
        {
            Name,
            Group,
            mIp,
            Ip,
            OS_Version,
            Server_Version,
        }

    }


}
