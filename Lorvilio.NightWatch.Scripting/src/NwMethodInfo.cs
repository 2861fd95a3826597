/*
 * Holds a method's name and its return type as two strings.
 */
namespace Lorvilio.NightWatch.Scripting
{
    public class NwMethodInfo
    {
        public string Name { get; set; }

        public string ReturnType { get; set; }
    }
}
