namespace AnySerialPort.Log
{
    /// <summary>
	/// Severity levels; a higher value means a more severe message:
	///level:      description:     explanation:
	///   7        Emergency        system is unusable
	///   6        Alert            action must be taken immediately
	///   5        Critical         critical conditions
	///   4        Error            error conditions
	///   3        Warning          warning conditions
	///   2        Notice           normal but significant condition
	///   1        Informational    informational messages
	///   0        Debug            debug-level messages
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// A higher number means greater severity, so a threshold such as level &gt;= Warning keeps
		/// levels 3 through 7. The SQL commands log their failures as Alert.
		/// </summary>
		Emergency = 7,
        Alert = 6,
        Critical = 5,
        Error = 4,
        Warning = 3,
        Notice = 2,
        Information = 1,
        Debug = 0
	}
}
