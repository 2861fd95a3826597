namespace System
{
	/// <summary>
	/// It's self explanatory: it's a trick to obtain empty arrays in generic contexts.
	/// </summary>
	public static class EmptyArraySegment<T>
	{
		/// <summary>
		/// One zero-length instance is shared by every caller for a given T.
		/// </summary>
		public static readonly ArraySegment<T> Instance = new ArraySegment<T>(new T[0]);
	}
}
