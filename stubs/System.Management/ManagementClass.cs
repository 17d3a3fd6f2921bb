// Stand-in for WMI's ManagementClass (System.Management, which Mono does not implement): only the
// members AnySerialPort's SystemInfo calls. The instances of the Win32 classes it asks for are
// read from Linux's /sys and /proc; a missing file gives no value, not an error.

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// A Win32 class: Win32_BaseBoard, Win32_NetworkAdapterConfiguration, Win32_DiskDrive and
    /// Win32_PhysicalMedia have instances; any other class has none.
    /// </summary>
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Instances(path));
        }

        /// <summary>
        /// The board's product from the DMI table; each network interface with its MAC address
        /// (none for an all-zero one, such as loopback) and whether it is up; each disk that is a
        /// device (not a loop or RAM disk) as /dev/NAME, with the serial number /sys gives for it.
        /// </summary>
        private static IEnumerable<ManagementObject> Instances(string className)
        {
            if (Is(className, "Win32_BaseBoard"))
                return new[] { new ManagementObject(className, null, "Product", Read("/sys/class/dmi/id/board_name")) };
            if (Is(className, "Win32_NetworkAdapterConfiguration"))
                return Entries("/sys/class/net").Select(net => new ManagementObject(className, net,
                    "MACAddress", MacAddress(Read("/sys/class/net/" + net + "/address")),
                    "IPEnabled", Read("/sys/class/net/" + net + "/operstate") == "up"));
            if (Is(className, "Win32_DiskDrive"))
                return Disks().Select(disk => new ManagementObject("Win32_DiskDrive", disk, "DeviceID", "/dev/" + disk));
            if (Is(className, "Win32_PhysicalMedia"))
                return Disks().Select(disk => new ManagementObject(className, disk, "Tag", "/dev/" + disk,
                    "SerialNumber", Read("/sys/block/" + disk + "/serial") ?? Read("/sys/block/" + disk + "/device/serial")));
            return new ManagementObject[0];
        }

        /// <summary>
        /// A disk's partitions, and a partition's logical disks: one for each place it is mounted,
        /// named by its mount point (Linux has no drive letters).
        /// </summary>
        internal static IEnumerable<ManagementObject> Related(string className, string name, string relatedClass)
        {
            if (Is(className, "Win32_DiskDrive") && Is(relatedClass, "Win32_DiskPartition"))
                return Entries("/sys/block/" + name).Where(part => File.Exists("/sys/block/" + name + "/" + part + "/partition"))
                    .Select(part => new ManagementObject("Win32_DiskPartition", part, "DeviceID", "/dev/" + part));
            if (Is(className, "Win32_DiskPartition") && Is(relatedClass, "Win32_LogicalDisk"))
                return Lines("/proc/mounts").Select(line => line.Split(' ')).Where(fields => fields.Length > 1 && fields[0] == "/dev/" + name)
                    .Select(fields => new ManagementObject("Win32_LogicalDisk", null, "Name", Regex.Replace(fields[1], @"\\([0-7]{3})",
                        m => ((char)Convert.ToInt32(m.Groups[1].Value, 8)).ToString())));
            return new ManagementObject[0];
        }

        private static bool Is(string name, string className)
        {
            return string.Equals(name, className, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> Disks()
        {
            return Entries("/sys/block").Where(disk => Directory.Exists("/sys/block/" + disk + "/device"));
        }

        private static string MacAddress(string address)
        {
            return address == null || address.Trim('0', ':') == "" ? null : address.ToUpperInvariant();
        }

        private static IEnumerable<string> Entries(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).Select(Path.GetFileName) : new string[0];
        }

        private static string[] Lines(string file)
        {
            try { return File.ReadAllLines(file); }
            catch (IOException) { return new string[0]; }
            catch (UnauthorizedAccessException) { return new string[0]; }
        }

        private static string Read(string file)
        {
            string line = Lines(file).FirstOrDefault();
            return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
        }
    }
}
