namespace Lorvilio.NightWatch.Models;
/// <summary>
/// Represents a code 
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public class CodeAttribute : Attribute
{
	/// <summary>
	/// This is a shared instance whose code is an empty string. Value has a public setter, so any
	/// change to it is seen by every user of this instance.
	/// </summary>
	public static readonly CodeAttribute Default = new(string.Empty);

	/// <summary>
	/// Creates a new instance of <see cref="CodeAttribute"/>.
	/// </summary>
	/// <param name="value">the code to be assigned to an enumeration member.</param>
	public CodeAttribute(string value) => this.Value = value;

	/// <summary>
	/// The code that will be associated with an enumeration member.
	/// </summary>
	public virtual string Value { get; set; }
}
