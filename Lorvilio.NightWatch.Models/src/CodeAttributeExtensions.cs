using System.Reflection;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Extension methods supporting the <see cref="CodeAttribute"/>.
/// </summary>
public static class CodeAttributeExtensions
{
	/// <summary>
	/// Retrieves the code, if any, from the <see cref="CodeAttribute"/> attribute 
	/// specified as the value to an enumeration member.
	/// </summary>
	/// <typeparam name="T">The type of enumeration</typeparam>
	/// <param name="source">The enum member whose associated code is to be sought.</param>
	/// <returns>The code associated with the enumeration member, the member's name 
	/// if no code was specified, or <see cref="String.Empty"/> if no such member exists.</returns>
	/// <seealso cref="string.Empty"/>
	public static string GetCode<T>(this T source)
	{
		// Null gives an empty string. A value that matches no single field also gives an empty
		// string: an undefined number such as (MyEnum)42 prints as "42", and a flags mix prints as
		// "A, B", so no field is found. A defined member without the attribute gives its own name.
		if (source is null)
			return String.Empty;

		//Get the type of source and invoke the GetField with the string value of source
		FieldInfo fi = source.GetType()
			.GetField(source.ToString());

		//If the fi is null, return an empty string
		if (fi == null)
			return String.Empty;

		//Using reflection, get the CodeAttribute from fi
		CodeAttribute[] attributes =
			(CodeAttribute[])fi.GetCustomAttributes(typeof(CodeAttribute), false);

		//If we find the CodeAttribute for this member, then return the code value 
		//or return the member's name
		return attributes.Length > 0
			? attributes[0].Value
			: source.ToString();
	}//- GetCode
}
