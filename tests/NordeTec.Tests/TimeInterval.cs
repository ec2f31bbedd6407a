// Stands in for the program's clock in tests: the real TimeInterval also drives the login window
// and the MQTT reconnect (WPF), and the print templates only read its CurrentTime.
using System;

namespace NordeTec.common
{
    public class TimeInterval
    {
        private static readonly TimeInterval Instance = new TimeInterval();

        public static TimeInterval GetInstance()
        {
            return Instance;
        }

        public DateTime CurrentTime()
        {
            return DateTime.Now;
        }
    }
}
