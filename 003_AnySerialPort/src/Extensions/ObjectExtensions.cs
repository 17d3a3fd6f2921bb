using System;
using System.Collections;
using System.Reflection;

namespace AnySerialPort.Extensions
{
	/// <summary>
	/// Helpers that reach object members by reflection.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// Follows a dotted path such as "Items[2].Name" down from instance; an index is applied
		/// only to IList properties.
		/// </summary>
		public static object GetMember(this object instance, string path)
		{
			do
			{
				string[] memberNames = path.Split(new char[]{'.'}, 2);
				string mTypeName = memberNames[0];
				
				string expName = mTypeName;
				int px = -1;
				
				// Test containt array index
				if (mTypeName.Contains("["))
				{
					int s = mTypeName.IndexOf('[');
					int x = mTypeName.IndexOf(']');
					
					// A non-numeric index throws FormatException; a name with no ']' breaks the
					// Substring length.
					px = Convert.ToInt32(mTypeName.Substring(s+1, x-s-1));
					
					expName = mTypeName.Substring(0, s);
				}
				
				Type sType = instance.GetType();
				
				MemberInfo[] members = sType.GetMember(expName);
				// An unknown member name gives an empty array, and reading members[0] then throws
				// IndexOutOfRangeException.
				MemberInfo currentMember = members[0];
				
				switch (currentMember.MemberType)
				{
					case MemberTypes.Field:
						FieldInfo fInfo = (FieldInfo)currentMember;
						instance = fInfo.GetValue(instance);
						break;
					
					case MemberTypes.Property:
						PropertyInfo pInfo = (PropertyInfo)currentMember;
						instance = pInfo.GetValue(instance, null);
						
						// Get value of element of list if instance is type of IList
						if (instance is IList && px > -1)
							instance = ((IList)instance)[px];
						
						break;
					
				}
				
				path = memberNames.Length > 1 ? memberNames[1] : "";
				
			}
			while (path != "");
			
			return instance;
		}
	}
}
