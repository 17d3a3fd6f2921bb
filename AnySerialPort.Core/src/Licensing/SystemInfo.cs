/*
 * Produces a 25-character uppercase fingerprint of the machine from WMI data chosen by SysInfoType
 * flags: the MAC address of the first IP-enabled adapter, the base board product, and the serial
 * number of the physical disk that holds the running assembly. The pieces are joined after the
 * given prefix, cut down to letters and digits, repeated until long enough, scrambled by cci, and
 * then cut or zero-padded to 25. The same machine and flags give the same result, which
 * LicenseManager relies on when it compares fingerprints.
 */
namespace AnySerialPort.Licensing
{
    using System;
    using System.Management;

    internal static class SystemInfo
    {
        /// <summary>
        /// Gets the system info.
        /// </summary>
        /// <param name="SoftwareName">Name of the software.</param>
        /// <param name="types">The kinds of system info to include.</param>
        /// <returns>A code generated using the specified software name</returns>
        public static string GetSystemInfo(string SoftwareName, SysInfoType types)
        {
            // temp keeps the incoming prefix so that the length check below can tell whether this
            // pass added anything.
            string temp = SoftwareName;
            
            if((types & SysInfoType.MacAddress) == SysInfoType.MacAddress)
                SoftwareName += GetMACAddress();
            if((types & SysInfoType.BaseBoardProduct) == SysInfoType.BaseBoardProduct)
                SoftwareName += RunQuery("BaseBoard", "Product");
            if((types & SysInfoType.DiskSerialNumber) == SysInfoType.DiskSerialNumber)
                SoftwareName += GetDiskSerialNumberForExecutingAssemblyLocation();

            SoftwareName = RemoveUseLess(SoftwareName);
            int minLength = 25;

            // Below 25 characters the call repeats with the current result as the new prefix,
            // appending the same hardware strings again: a 12-character MAC gives 12, then 24,
            // then 36 characters. When no source adds a usable character, the string equals the
            // prefix and recursion stops, leaving the padding to supply the length.
            if (SoftwareName.Length < minLength)
            {
                if (!temp.Equals(SoftwareName))
                    return GetSystemInfo(SoftwareName, types);
            }

            // Scrambling happens before truncation, so which 25 characters survive depends on the
            // scrambled order.
            SoftwareName = cci(SoftwareName);

            // Characters past 25 are dropped; shorter results, which arise only when the sources
            // gave too little, get leading '0' characters. ToUpper here also uppercases the
            // lower-case letters that RemoveUseLess kept.
            if (SoftwareName.Length > minLength)
                return SoftwareName.Substring(0, minLength).ToUpper();
            else
                return SoftwareName.PadLeft(minLength, '0').ToUpper();
        }

        /// <summary>
        /// Removes use less characters from the specified input.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>
        /// A string with all the useless characters removed.
        /// </returns>
        private static string RemoveUseLess(string str)
        {
            char c;
            for (int ii = 0; ii < str.Length; ii++)
			{
                c = char.ToUpper(str[ii]);
                // Case is folded only for this test, so lower-case letters stay as they are; every
                // character that is not an ASCII letter or digit is removed.
                if( (('A' <= c) && (c <= 'Z')) || 
                    (('0' <= c) && (c <= '9'))
                  )
                {
                }
                else
                {
                    str = str.Remove(ii, 1);
                    // Stepping back after a removal makes the next pass examine the character that
                    // moved into this position.
                    ii--;
                }
			}			
            return str;
        }

        /// <summary>
        /// Runs the query.
        /// </summary>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="PropertyName">Name of the property.</param>
        /// <returns>The results from running the query</returns>
        private static string RunQuery(string TableName, string PropertyName)
        {
            // Queries Win32_ plus the table name and returns the property from the first instance
            // that yields it. If reading it throws, for example on a null value, the message is
            // shown in a message box and the next instance is tried; an empty string comes back
            // when none succeeds.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_" + TableName);
            foreach (ManagementObject mo in mos.Get())
            {
                try { return mo[PropertyName].ToString(); }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }
            return "";
        }

        /// <summary>
        /// Gets the MAC address for the first network card.
        /// </summary>
        /// <returns>a MAC address</returns>
        private static string GetMACAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Only adapters that have a MAC address and IP enabled count; the first one in WMI
                // enumeration order wins, and an empty string is returned when there is none.
                if (mo["MACAddress"] != null && (bool)mo["IPEnabled"])
                {
                    return mo["MACAddress"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Gets the disk serial number of the drive the executing assembly resides on.
        /// </summary>
        /// <returns>A disk serial number</returns>
        private static string GetDiskSerialNumberForExecutingAssemblyLocation()
        {
            // The first character of the assembly path is taken as the drive letter; a path
            // without one, such as a network path, matches no logical disk, and the method returns
            // an empty string.
            char driveLetter = System.Reflection.Assembly.GetExecutingAssembly().Location[0];
            ManagementClass diskDrive = new ManagementClass("Win32_Diskdrive");

            // Walks each physical disk's partitions and logical disks to find the one named with
            // this letter and a colon, then looks for physical media whose Tag equals that disk's
            // DeviceID and returns its trimmed serial number.
            foreach (ManagementObject drive in diskDrive.GetInstances())// disk drives (sometimes more than one)
            {
                foreach (ManagementObject partition in drive.GetRelated("Win32_DiskPartition"))     //list of partitions of a particular disk drive
                {
                    foreach (ManagementObject disk in partition.GetRelated("Win32_LogicalDisk"))    // list of related logicaldisks of a particular partition
                    {
                        if ((driveLetter + ":").Equals(disk["Name"]))
                        {
//                            If such partition found (which means either exe is running from it or data is stored in it) 
//                             Try to get its manufacturer's serial number by relating an instance of the Win32_PhysicalMedia WMI class.
                            ManagementClass physicalMedia = new ManagementClass("Win32_PhysicalMedia");
                            foreach (ManagementObject phyMedia in physicalMedia.GetInstances())
                            {
                                if (phyMedia["Tag"].Equals(drive["DeviceID"]))
                                {
                                    if (phyMedia["SerialNumber"] != null)
                                    {
                                        return phyMedia["SerialNumber"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        private static string SwapHexBytes(string serial)
        {
            serial = serial.Trim();
            string retVal = "";

            for (int i = 0; i < serial.Length; i+=4)
            {
                if ((i + 2) < serial.Length)
                {
                    char swap = (char)int.Parse(serial.Substring(i + 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    retVal += swap;
                }
                char ch = (char)int.Parse(serial.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                retVal += ch;
            }

            return retVal;
            
        }

        /// <summary>
        /// Performs a confusion chaos injection on the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>A confused string</returns>
        private static string cci(string input)
        {
            int num;
            char swap;

            for (int ii = 0; ii < input.Length; ii++)
            {
                // Moves the character at each position to (position × its character code) mod
                // length, working on the string as already changed by earlier steps. With "AB",
                // position 0 maps to 0, then 'B' (66) at position 1 maps to 66 mod 2 = 0, giving
                // "BA". The length never changes, and an empty input is returned as it is.
                num = ii * Convert.ToUInt16(input[ii]);
                num %= input.Length;
                swap = input[ii];
                input = input.Remove(ii, 1);
                input = input.Insert(num, swap.ToString());
            }
            return input;
        }
    }
}
