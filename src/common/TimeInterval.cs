using System;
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

        private readonly Timer _timer = new Timer(1000) { AutoReset = true };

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
            _timer.Stop();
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
                _timer.Start();
            }
        }
    }
}
