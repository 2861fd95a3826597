/*
 * Extension helpers that shift, chunk, count and merge ArraySegment views. Aggregate builds on
 * TotalCount and AreContiguous. Segments laid end to end in one array become a single view with no
 * copying. Otherwise their items are copied into a new array in sequence order.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
	public static class AlririoSystem_ArraySegmentMixins
	{
		public static ArraySegment<T> OffsetBy<T>(this ArraySegment<T> segment, int offset)
		{
			if (offset > 0)
			{
				// Shifting right clamps the start and the count to the array end: length 10,
				// offset 6, count 4, shift 3 gives offset 9, count 1.
				var newOffset = Math.Min(segment.Array.Length, segment.Offset + offset);
				var newCount = Math.Min(segment.Array.Length - newOffset, segment.Count);
				return new ArraySegment<T>(segment.Array, newOffset, newCount);
			}
			else if (offset < 0)
			{
				// Shifting left clamps the start at 0 and shrinks the count by the shift: offset
				// 5, count 5, shift -3 gives offset 2, count 2.
				var newOffset = Math.Max(0, segment.Offset + offset);
				var newCount = Math.Max(0, segment.Count + offset);
				return new ArraySegment<T>(segment.Array, newOffset, newCount);
			}
			else
			{
				return segment;
			}
		}

		public static IEnumerable<ArraySegment<T>> Split<T>(this ArraySegment<T> segment, int bufferSize)
		{
			var end = segment.Offset + segment.Count;
			for (var offset = segment.Offset; offset < end; )
			{
				// The last chunk holds the remainder: count 10 with bufferSize 4 yields 4, 4, 2.
				var actualCount = Math.Min(end - offset, bufferSize);
				yield return new ArraySegment<T>(segment.Array, offset, actualCount);
				offset += actualCount;
			}
		}

		public static int TotalCount<T>(this IEnumerable<ArraySegment<T>> segments)
		{
			return segments.Aggregate(0, (countSoFar, segment) => countSoFar + segment.Count);
		}

		public static ArraySegment<T> Aggregate<T>(this IEnumerable<ArraySegment<T>> segments)
		{
			var first = segments.FirstOrDefault();
			// A default segment has a null Array, so an empty sequence yields the shared empty
			// instance.
			if (first.Array == null)
			{
				return EmptyArraySegment<T>.Instance;
			}

			var tail = segments.Skip(1);

			if (!tail.Any())
			{
				return segments.First();
			}

			if (AreContiguous(first, tail))
			{
				return new ArraySegment<T>(first.Array, first.Offset, segments.TotalCount());
			}

			var all = new T[segments.TotalCount()];
			var offset = 0;
			foreach (var segment in segments)
			{
				Array.Copy(segment.Array, segment.Offset, all, offset, segment.Count);
				offset += segment.Count;
			}

			return new ArraySegment<T>(all);
		}

		private static bool AreContiguous<T>(ArraySegment<T> first, IEnumerable<ArraySegment<T>> tail)
		{
			var second = tail.FirstOrDefault();
			if (second.Array == null)
			{
				return true;
			}

			// Recursion checks that each next segment starts where the previous one ends, in the
			// same array.
			return first.Array == second.Array &&
			       first.Offset + first.Count == second.Offset &&
			       AreContiguous(second, tail.Skip(1));
		}
	}
}
