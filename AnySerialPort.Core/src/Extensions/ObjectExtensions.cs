/*
 * Reads a value by walking a dotted member path such as "Items[2].Name" with reflection. Each pass
 * takes the text before the first dot, strips an optional [n] index, and reads the first member
 * with that name, whether field or property. The index is applied only to a property value that is
 * an IList. Any other kind of member leaves the instance unchanged, and an unknown name throws at
 * members[0].
 */
using System;
using System.Collections;
using System.Reflection;

namespace AnySerialPort.Extensions
{
	public static class ObjectExtensions
	{
		public static object GetMember(this object instance, string path)
		{
			do
			{
				string[] memberNames = path.Split(new char[]{'.'}, 2);
				string segment = memberNames[0];
				
				string memberName = segment;
				int index = -1;
				
				// Test containt array index
				if (segment.Contains("["))
				{
					int open = segment.IndexOf('[');
					int close = segment.IndexOf(']');
					
					index = Convert.ToInt32(segment.Substring(open+1, close-open-1));
					
					memberName = segment.Substring(0, open);
				}
				
				Type type = instance.GetType();
				
				MemberInfo[] members = type.GetMember(memberName);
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
						if (instance is IList && index > -1)
							instance = ((IList)instance)[index];
						
						break;
					
				}
				
				path = memberNames.Length > 1 ? memberNames[1] : "";
				
			}
			while (path != "");
			
			return instance;
		}
	}
}
