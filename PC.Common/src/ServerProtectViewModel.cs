/*
 * Polls the protection day count and the intercepted-attack counts for one machine and exposes
 * them through Source for a dialog. The constructor wires the start/stop commands, creates Source,
 * then starts a 60-second System.Timers.Timer and fetches both values once right away. Each tick,
 * unless stopped, issues the two async requests again, and their callbacks write into Source.
 * Attack counts get a shortened text form from setCountDesc. Dispose tears the timer down before
 * the base class disposes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JRpc.QueryLog;
using JRpc.ServerBaseInfo;
using System;
using System.Timers;

namespace PC.Common {
    public class ServerProtectViewModel : DialogViewModel {

        /// <summary>
        /// 60 * 1000 ms = 60000 ms between refreshes.
        /// </summary>
        private const int IntervalTime = 60 * 1000; //timer触发间隔 60s

        private System.Timers.Timer _timer;

        /// <summary>
        /// execTimer runs last so that Source already exists when the immediate first fetch and its
        /// callbacks write into it.
        /// </summary>
        private ServerProtectViewModel(string machineId) : base(machineId) {
            this.StartTimerCommand = new RelayCommand(exec_StartTimer);
            this.StopTimerCommand = new RelayCommand(exec_StopTimer);
            this.Source = new ServerProtectVO();
            this.execTimer();
        }

        public static ServerProtectViewModel CreateInstance(string machineId) {
            // Reuses whatever instance the base lookup returns for this machine and type; a fresh
            // one is constructed only when that lookup yields nothing of this type.
            ServerProtectViewModel vm = GetViewModel(machineId, typeof(ServerProtectViewModel)) as ServerProtectViewModel;
            if (vm == null) {
                vm = new ServerProtectViewModel(machineId);
            }
            return vm;
        }

        #region 定时器相关
        /// <summary>
        /// Checked inside the Elapsed handler so that a tick already queued when StopTimerCommand
        /// runs still does nothing.
        /// </summary>
        bool isStopTimer;
        //定时器
        private void execTimer() {

            _timer = new System.Timers.Timer();
            _timer.Interval = IntervalTime; 
            _timer.Elapsed += (o, e) => {
                // Dispose sets _timer to null, so a tick that fires during or after teardown
                // returns here instead of issuing requests.
                if (_timer == null) return;
                if (isStopTimer) return;
                this.getProtectDays();
                this.getAttackDays();
            };
            _timer.Start();

            // Fetch immediately so the dialog does not wait a full interval for its first values.
            this.getProtectDays();
            this.getAttackDays();
        }

        private void getProtectDays() {
            // With no hids nothing is requested and Source keeps its previous values.
            if (this.hids == null) return;
            ServerBaseInfo sv = new ServerBaseInfo();
            // A new client and handler are created on every call, so each request's callback is
            // bound only to its own client.
            sv.get_protect_day += ( uint day, ECR ec, object user_param) => {
                this.Source.days = Convert.ToInt32(day);
            };
            sv.call_get_protect_day_async(this.hids, null);
        }

        private void getAttackDays() {
            if (this.hids == null) return;
            QueryLog ql = new QueryLog();
            // Writes the raw totals first and then their display text, derived from the values
            // just stored.
            ql.get_intercept_attack_times += (long total, long today, ECR ec, object user_param) => {

                this.Source.total_count = total;
                this.Source.total_count_desc = this.setCountDesc(this.Source.total_count);

                this.Source.today_count = today;
                this.Source.today_count_desc = this.setCountDesc(this.Source.today_count);
            };
            ql.call_get_intercept_attack_times_async(this.hids, null);
        }

        /// <summary>
        /// Above 100000000 the value is shown in 亿, above 10000 in 万, otherwise as plain digits;
        /// exact multiples use integer division and others go through Resource.SubDouble with 2.
        /// Example: 150000 gives "15万", 123456 passes 12.3456 to SubDouble, 10000 stays "10000",
        /// and exactly 100000000 is not greater than the first bound, so it gives "10000万".
        /// </summary>
        private string setCountDesc(long param) {
            string countDesc = param.ToString();
            if (param > 100000000) {
                countDesc = ((param % 100000000 == 0 ? param / 100000000 + "" : Resource.SubDouble((double)param / 100000000, 2)) + "亿");//超过1亿
                return countDesc;
            }
            if (param > 10000) {
                countDesc = ((param % 10000 == 0 ? param / 10000 + "" : Resource.SubDouble((double)param / 10000, 2)) + "万");//超过1万
                return countDesc;
            }
            return countDesc;
        }

        /// <summary>
        /// 开启定时器command
        /// </summary>
        public RelayCommand StartTimerCommand { get; private set; }

        private void exec_StartTimer() {
            if (_timer == null)
                return;
            _timer.Start();
            isStopTimer = false;
        }

        /// <summary>
        /// 停止定时器command
        /// </summary>
        public RelayCommand StopTimerCommand { get; private set; }

        private void exec_StopTimer() {
            if (_timer == null)
                return;
            _timer.Stop();
            isStopTimer = true;
        }

        #endregion

        #region 属性
        private ServerProtectVO source;
        public ServerProtectVO Source {
            get {
                return source;
            }
            set {
                // Reference comparison: assigning the same object raises no change notification.
                if (this.source != value) {
                    this.source = value;
                    this.RaisePropertyChanged("Source");
                }
            }
        }
        #endregion

        public override void Dispose() {
            // Any exception during teardown is swallowed so that base.Dispose still runs.
            try {
                if (_timer != null) {
                    _timer.Stop();
                    _timer.Close();
                    _timer.Dispose();
                    _timer = null;
                }
            }
            catch {
            }
            base.Dispose();
        }

    }
}
