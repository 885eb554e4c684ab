/*
 * Drives a dialog that loads a web filter view model together with a power flag fetched over RPC,
 * and saves that flag back. Loading and saving both set MainMask and show the shared mask. On
 * completion, MainMask is cleared and RemoveMaskEx is called, which hides the mask only when
 * SubMask is also clear. The first load waits for two asynchronous completions before raising
 * OnViewModel_Loaded, while later loads wait only for the web filter.
 */
using GalaSoft.MvvmLight.Messaging;
using JRpc.WebServerMonitor;
using PC.Common;
using System;
using System.Windows;

namespace DormeDor.Monitor.Web
{
    public class MainViewModel : DialogViewModel
    {
        public MainViewModel(string machineId)
            : base(machineId)
        {
            // The menu entry and the web filter view model both come from per-machine factories
            // keyed by machineId.
            Func = FuncMeunViewModel.CreateInstance(machineId).GetMeunByType(eFuncType.Monitor_Web);
            tmp_webfilter_vm = WebFilterViewModel.CreateInstance(machineId);
        }

       

        protected override void execute_ViewModel_Loaded(object param)
        {
            if (isLoaded)
            {
                MainMask = true;
                ShowMaskEx();
                tmp_webfilter_vm.AsyncLoaded(tmp_call_back => { vm_Loaded_Completed(); });
            }
            else
            {
                isLoaded = true;

                MainMask = true;
                ShowMaskEx();
                // Counts the two outstanding calls, and each completion callback decrements it.
                // For example, it goes from 2 to 1 after the filter loads and from 1 to 0 when the
                // power call ends. Whichever completion comes second sees 0 and finishes the load,
                // in either order.
                int tmp_rpc_count = 2;

                tmp_webfilter_vm.AsyncLoaded(tmp_call_back => {
                    tmp_rpc_count--;
                    if (tmp_rpc_count <= 0)
                    {
                        vm_Loaded_Completed();
                    }
                });

                var tmp_WebServerMonitor = new WebServerMonitor();
                // Only stores the returned flag. Counting happens solely in the _end callback
                // below.
                tmp_WebServerMonitor.get_web_monitor_power += new get_web_monitor_power_delegate((bool power, ECR ec, object user_param) =>
                {
                    this.Power = power;
                });

                tmp_WebServerMonitor.get_web_monitor_power_end += new get_web_monitor_power_end_delegate((ECR ec, object user_param) => {
                    tmp_rpc_count--;
                    if(tmp_rpc_count<=0)
                    {
                        vm_Loaded_Completed();
                    }
               });

                // Passes this.hids from the base class and no user parameter.
                tmp_WebServerMonitor.call_get_web_monitor_power_async(this.hids, null);


            }
        }

        void vm_Loaded_Completed()
        {
            if (this.OnViewModel_Loaded != null)
            {
                this.OnViewModel_Loaded(null);
            }
            // MainMask must be cleared before RemoveMaskEx, because RemoveMaskEx returns early
            // while it is still set.
            MainMask = false;
            this.RemoveMaskEx();
        }

       

        protected override void execute_Save(object param)
        {
            MainMask = true;
            ShowMaskEx();
            var tmp_WebServerMonitor = new WebServerMonitor();
            tmp_WebServerMonitor.set_web_monitor_power_end += new set_web_monitor_power_end_delegate((ECR ec, object user_param) => {
                // The end callback switches to the Dispatcher before touching the mask or Power.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MainMask = false;
                    this.RemoveMaskEx();
                    // When ec converts to false, Power is inverted, which undoes the value passed
                    // to the call.
                    if (!ec)
                    {
                        this.Power = !this.Power;
                    }
                }));

            });
            tmp_WebServerMonitor.call_set_web_monitor_power_async(this.hids, this.Power, null);
        }

        private bool mainMask;
        public bool MainMask
        {
            get { return mainMask; }
            private set
            {
                if (mainMask != value)
                {
                    mainMask = value;
                    this.RaisePropertyChanged("MainMask");
                }
            }
        }
        public event EventHandlerEx OnViewModel_Loaded;

        private bool subMask;
        /// <summary>
        /// Read only by RemoveMaskEx. Its setter passes nothing to RaisePropertyChanged.
        /// </summary>
        internal bool SubMask
        {
            get { return subMask; }
            set
            {
                if (subMask != value)
                {
                    subMask = value;

                }
            }
        }

        FuncMeunVO func;
        public FuncMeunVO Func
        {
            get { return func; }
            set
            {
                if (func != value)
                {
                    func = value;
                    this.RaisePropertyChanged("Func");
                }
            }
        }

        #region 多线传递
        internal void ShowMaskEx()
        {
            // Sets ShowMask unconditionally. Only RemoveMaskEx checks the two mask flags.
            this.ShowMask = true;
        }
        internal void RemoveMaskEx()
        {
            if (MainMask || SubMask)
            {
                return;
            }
            this.ShowMask = false;
        }

        WebFilterViewModel tmp_webfilter_vm;
        #endregion
    }


}
