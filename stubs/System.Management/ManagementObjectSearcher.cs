// Stand-in for WMI's ManagementObjectSearcher (System.Management, which Mono does not implement):
// only the members AnySerialPort's SystemInfo calls, for queries of the form
// "SELECT * FROM Win32_Class".

using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// The instances of the class the query names after FROM.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            return new ManagementClass(Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value).GetInstances();
        }
    }
}
