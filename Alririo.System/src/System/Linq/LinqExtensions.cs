using System.Collections.Generic;
using System.Dynamic;

namespace System.Linq
{
	public static class LinqExtensions
	{
		/// <summary>
		/// Lazy: the selectors run again on each enumeration.
		/// </summary>
		public static IEnumerable<KeyValuePair<TKey, TValue>> ToKeyValuePair<TKey, TValue>(this IEnumerable<TValue> self, Func<TValue, TKey> keySelector)
		{
			return self.Select(value => new KeyValuePair<TKey, TValue>(keySelector(value), value));
		}

		public static IEnumerable<KeyValuePair<TKey, TResult>> ToKeyValuePair<TKey, TValue, TResult>(this IEnumerable<TValue> self, Func<TValue, TKey> keySelector, Func<TValue, TResult> resultSelector)
		{
			return self.Select(value => new KeyValuePair<TKey, TResult>(keySelector(value), resultSelector(value)));
		}

		public static IEnumerable<T> EndWith<T>(this IEnumerable<T> self, params T[] others)
		{
			return self.Concat(others);
		}

		/// <summary>
		/// Includes the first element that fails and then stops: [1,2,5,3] with x &lt; 3 gives 1,
		/// 2, 5. A null predicate passes everything.
		/// </summary>
		public static IEnumerable<T> TakeWhileInclusive<T>(this IEnumerable<T> self, Func<T, bool> predicate)
		{
			if (self == null) yield break;
			predicate = predicate ?? (s => true);
			foreach (var x in self)
			{
				yield return x;
				if (!predicate(x)) break;
			}
		}

		public static IEnumerable<T> NonNull<T>(this IEnumerable<T> self)
		{
			return self.Where(x => x != null);
		}

		public static IEnumerable<T> ThrowIfCanceled<T>(this IEnumerable<T> self, Threading.CancellationToken cancellationToken)
		{
			// Lazy: the token is checked as each element passes through, not when this method is
			// called.
			return self.Do(_ => cancellationToken.ThrowIfCancellationRequested());
		}

		public static IEnumerable<T> SkipLastWhile<T>(this IEnumerable<T> tokens, Func<T, bool> predicate)
		{
			// Buffers the whole sequence twice, so it needs a finite source. Drops only the
			// trailing run that matches.
			return tokens.Reverse().SkipWhile(predicate).Reverse();
		}

		public static T[] ToArraySlim<T>(this IEnumerable<T> self)
		{
			// Returns the very same array when given one, so writes to the result reach the
			// caller's array.
			return self as T[] ?? self.ToArray();
		}

		public static List<T> ToListSlim<T>(this IEnumerable<T> self)
		{
			return self as List<T> ?? self.ToList();
		}

		/// <summary>
		/// Searches for the specified element and returns the zero-based index of the first occurrence within the <c>IEnumerable&lt;T&gt;</c>.
		/// </summary>
		/// <typeparam name="T">The type of the elements of <paramref name="self"/>.</typeparam>
		public static int? IndexOf<T>(this IEnumerable<T> self, T element)
		{
			// Returns null rather than -1 when the element is absent.
			return self.IndexOf(element, EqualityComparer<T>.Default);
		}

		/// <summary>
		/// Searches for the specified element using the specified comparer and returns the zero-based index of the first occurrence within the <c>IEnumerable&lt;T&gt;</c>.
		/// </summary>
		/// <typeparam name="T">The type of the elements of <paramref name="self"/>.</typeparam>
		public static int? IndexOf<T>(this IEnumerable<T> self, T element, IEqualityComparer<T> comparer)
		{
			var i = 0;
			foreach (var s in self)
			{
				if (comparer.Equals(s, element)) return i;
				i++;
			}
			return null;
		}

		/// <summary>
		/// Determines whether the specified collection equals another collection while ignoring the order.
		/// </summary>
		/// <typeparam name="T">The type of the elements of the sequences to compare.</typeparam>
		public static bool SequenceEquivalent<T>(this IEnumerable<T> self, IEnumerable<T> other)
		{
			return self.SequenceEquivalent(other, EqualityComparer<T>.Default);
		}

		/// <summary>
		/// Determines whether the specified collection equals another collection while ignoring the order.
		/// </summary>
		/// <param name="comparer">The equality comparer that should be used when comparing elements.</param>
		/// <typeparam name="T">The type of the elements of the sequences to compare.</typeparam>
		public static bool SequenceEquivalent<T>(this IEnumerable<T> self, IEnumerable<T> other, IEqualityComparer<T> comparer)
		{
			// Counts elements as a multiset, so duplicates matter: [1,1,2] against [1,2,2] is
			// false. Elements become dictionary keys, so null elements throw.
			var dict = new Dictionary<T, int>(comparer);
			foreach (var s in self)
			{
				if (dict.ContainsKey(s))
				{
					dict[s] ++;
				}
				else
				{
					dict.Add(s, 1);
				}
			}
			foreach (var s in other)
			{
				if (dict.ContainsKey(s))
				{
					dict[s] --;
				}
				else
				{
					// An element never seen in self ends the comparison early.
					return false;
				}
			}
			// A negative count means other had extras; a positive one means it had too few.
			return dict.Values.All(counter => counter == 0);
		}

		/// <summary>
		/// Concatenates the specified sequence of strings.
		/// </summary>
		public static string Concat(this IEnumerable<string> self)
		{
			return string.Concat(self);
		}

		/// <summary>
		/// Concatenates the strings using the specified separator in between.
		/// </summary>
		public static string Join(this IEnumerable<string> self, string separator)
		{
			return string.Join(separator, self);
		}

		public static IEnumerable<T> Join<T>(this IEnumerable<T> self, T separator)
		{
			// self is enumerated several times (Any, Skip, First), so it must be repeatable.
			// Example: a, b, c with x gives a, x, b, x, c.
			if(!self.Any()) return self;

			return
				self.Skip(1)
					.SelectMany(x => EnumerableEx.Return(x).StartWith(separator))
					.StartWith(self.First());
		}

		public static string QuoteAndJoin(this IEnumerable<string> args, string separator = " ")
		{
			return args.Select(arg => arg.QuoteIfContainsWhiteSpace()).Join(separator);
		}

		public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> self)
		{
			return self.SelectMany(a => a);
		}

		public static void Dispose(this IEnumerable<IDisposable> self)
		{
			// Eager and in order; an exception from one stops the rest from being disposed.
			self.ForEach(disposable => disposable.Dispose());
		}

		public static IEnumerable<T> Except<T, TKey>(this IEnumerable<T> self, IEnumerable<T> except, Func<T, TKey> keySelector)
		{
			// Compares by key, and Except also drops duplicates from the result.
			return self.Except(except, Alririo.Collections.AnonymousEqualityComparer.Create(keySelector));
		}

		public static IEnumerable<T> Except<T, TKey>(this IEnumerable<T> self, IEnumerable<T> except, Func<T, TKey> keySelector, Collections.Generic.IEqualityComparer<TKey> comparer)
		{
			return self.Except(except, Alririo.Collections.AnonymousEqualityComparer.Create(keySelector, comparer));
		}

		public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> self)
		{
			return new LinkedList<T>(self);
		}
	}
}
