/*
 * Returns the value unchanged, or throws ArgumentNullException named name when it is null.
 */
namespace Lorvilio.NightWatch.Commons;

public static class Asserts
{
    public static T AssertNullArgument<T>(T value, string name) => value ?? throw new ArgumentNullException(name);
}
