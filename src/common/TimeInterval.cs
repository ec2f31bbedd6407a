/*
 * A singleton wraps a repeating one-second System.Timers.Timer whose handler is attached once in
 * the private constructor. Start and Close only start and stop that timer. Each tick runs on a
 * pool thread: it passes the current time to the login window while the login flag is set, and
 * then calls ByMqttClient.Reconnect.
 */
using System;
using System.Threading;
using System.Timers;
using NordeTec.login.window;

namespace NordeTec.common
{
    /// <summary>
    /// 每秒一次的定时器：刷新登录窗口的时间，推送连接断开时重连
    /// </summary>
    public class TimeInterval
    {
        private static readonly TimeInterval Instance = new TimeInterval();

        private readonly System.Timers.Timer _timer = new System.Timers.Timer(1000) { AutoReset = true };

        /// <summary>
        /// Holds 1 while a tick runs and 0 otherwise; it is swapped atomically, so overlapping
        /// ticks are dropped rather than queued.
        /// </summary>
        private int _ticking;

        private TimeInterval()
        {
            _timer.Elapsed += OnTick;
        }

        public static TimeInterval GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// 最近一次请求时网络是否正常
        /// </summary>
        public bool NetWorkStatus { get; set; } = true;

        public DateTime CurrentTime()
        {
            return DateTime.Now;
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Close()
        {
            _timer.Stop();
        }

        private void OnTick(object sender, ElapsedEventArgs e)
        {
            // 上一次还没执行完 (如推送重连较慢) 时跳过本次
            if (Interlocked.Exchange(ref _ticking, 1) == 1) return;
            try
            {
                if (ClearUtils.IsLoginWindowOn)
                {
                    LoginWindow.Current?.UpdateTime(CurrentTime());
                }
                ByMqttClient.Reconnect();
            }
            finally
            {
                _ticking = 0;
            }
        }
    }
}
