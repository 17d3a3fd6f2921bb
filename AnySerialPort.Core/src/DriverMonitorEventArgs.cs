/*
 * Event data carrying a driver together with a CPU usage figure and an uptime. All three are set
 * once by the constructor and have no setters, so a handler cannot change what later handlers see.
 */
using System;

namespace AnySerialPort
{
    public class DriverMonitorEventArgs : EventArgs
    {
        private readonly Driver driver;
        private int cpuUsage;
        private TimeSpan uptime;

        public DriverMonitorEventArgs(Driver driver, int cpuUsage, TimeSpan uptime)
        {
            this.driver = driver;
            this.cpuUsage = cpuUsage;
            this.uptime = uptime;
        }

        public Driver Driver
        {
            get { return driver; }
        }

        public int CpuUsage
        {
            get { return cpuUsage; }
        }

        public TimeSpan Uptime
        {
            get { return uptime; }
        }
    }
}
