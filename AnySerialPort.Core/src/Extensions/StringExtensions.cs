using System;
using System.Globalization;

namespace AnySerialPort.Extensions
{
	/// <summary>
	/// Title-cases a string with the given culture, or the current one. The first character and
	/// every character after a space are upper-cased, and all others are lower-cased.
	/// </summary>
	public static class StringExtensions
	{
		public static string ToUpperFirst(this string source, CultureInfo info)
		{
			string result="";
			char[] chars = source.ToCharArray();
			bool capitalizeNext = true;
			
			for (int i=0; i<chars.Length; i++)
			{
				if (capitalizeNext) {
					result += Char.ToUpper(chars[i], info);
					capitalizeNext = false;
				}
				
				else result += Char.ToLower(chars[i], info);
				
				// The space is appended before the flag is set, so "hello wORLD" becomes "Hello
				// World".
				if (chars[i] == ' ') {
					capitalizeNext = true;
				}
			}
			return result;
		}
		
		public static string ToUpperFirst(this string source)
		{
			return ToUpperFirst(source, CultureInfo.CurrentCulture);
		}
	}
}
