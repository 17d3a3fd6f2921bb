/*
 * Bit flags, so board product, MAC address and disk serial can be combined.
 */
using System;

namespace AnySerialPort.Licensing
{
    [Flags()]
    public enum SysInfoType
    {
        BaseBoardProduct = 1,
        MacAddress = 2,
        DiskSerialNumber = 4
    }
}
