// Stand-in for WMI's ManagementObject (System.Management, which Mono does not implement): only the
// members AnySerialPort's SystemInfo calls. One instance of a Win32 class that ManagementClass
// read from /sys and /proc.

using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string className;
        private readonly string name;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <param name="name">The kernel's name of the device (e.g. sda, sda1), for related instances.</param>
        /// <param name="properties">Property names, each followed by its value.</param>
        internal ManagementObject(string className, string name, params object[] properties)
        {
            this.className = className;
            this.name = name;
            for (int i = 0; i < properties.Length; i += 2)
                this.properties[(string)properties[i]] = properties[i + 1];
        }

        /// <summary>
        /// A property with no value gives null.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                properties.TryGetValue(propertyName, out value);
                return value;
            }
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return new ManagementObjectCollection(ManagementClass.Related(className, name, relatedClass));
        }
    }
}
