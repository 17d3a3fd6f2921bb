/*
 * Contract for holding a set of drivers, adding one either as an object or from a file name, and
 * tracking the active one.
 */
using System;

namespace AnySerialPort
{
    public interface IDriverManager
    {
		#region events
		event EventHandler<DriverEventArgs> DriverAdded;
		event EventHandler<DriverEventArgs> ActiveDriverChanged;
		#endregion

		#region methods
		void AddDriver(Driver driver);
		Driver AddDriver(string fileName);
		#endregion
		#region properties
		Driver ActiveDriver { get; set; }
		Driver[] Drivers { get; }
		
		#endregion
	}
}
