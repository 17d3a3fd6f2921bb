/*
 * Supplies a list of serial port names as standard values. It reports standard values as supported
 * and returns the names from SerialPort.GetPortNames, with duplicates removed and read afresh on
 * each request.
 */
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;

namespace AnySerialPort.TypeConverters
{
	class AvailablePortsTypeConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection(SerialPort.GetPortNames().Distinct().ToArray());
		}
	}
}
