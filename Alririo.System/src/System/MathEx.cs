/*
 * Integer division that returns the quotient and gives the remainder through an out parameter.
 */
namespace System
{
	public static class MathEx
	{
		public static int DivRem(int dividend, int divisor, out int remainder)
		{
			remainder = dividend % divisor;
			return dividend / divisor;
		}
	}
}
