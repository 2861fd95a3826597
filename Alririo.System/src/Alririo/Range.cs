/*
 * Models half-open integer intervals [begin, end) over Inty, whose infinities act as open ends,
 * and builds them from text such as "1..5, 7" or from bounds. Public factories route through
 * CreateElement, which picks the shape: empty, infinity, left-bounded, right-bounded, single value
 * or bounded. Unions flatten ranges into items and send them to MergeItemsArray, which fuses
 * overlapping or touching items, and ToRange wraps the survivors as Empty, one item or a Set.
 * Items and sets hand union and intersection to the two shared singular singletons first, then
 * work item by item. IsEmpty and IsInfinite rely on those singletons being compared by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alririo
{
    public static partial class Range
    {
        /// <summary>
        /// A null string gives null, which IsWildcard treats as a wildcard, while blank text gives
        /// Infinity. Comma-separated parts are parsed and unioned: "1..3,3..5" yields [1..3) and
        /// [3..5), which touch and merge into [1..5). Empty parts parse to null and are dropped, so
        /// "," yields Empty.
        /// </summary>
        public static IRange Parse(string value)
        {
            if (value == null)
                return null;
            if (string.IsNullOrWhiteSpace(value))
                return Infinity;
            var valueItems = value.Trim().Split(',');
            return valueItems.Length > 1
                ? MergeElements(ParseElements(valueItems))
                : ParseElement(valueItems[0]);
        }

        /// <summary>
        /// When the value equals Inty.MaxValue, the result is left-bounded rather than a
        /// single-value range, whose End would be computed as value + 1.
        /// </summary>
        public static IRange Create(Inty value)
        {
            if (value.IsInfinity)
                throw new ArgumentOutOfRangeException();
            return (int)value == (int)Inty.MaxValue ? new LeftBounded(value) : (IRange)new Degenerated(value);
        }

        /// <summary>
        /// Equal bounds give Empty, and end below begin throws.
        /// </summary>
        public static IRange Create(Inty begin, Inty end)
        {
            return CreateElement(begin, end);
        }

        public static IRange Create(params IRange[] ranges)
        {
            return ranges.AsEnumerable().Create();
        }

        public static IRange Create(this IEnumerable<IRange> ranges)
        {
            return ranges.MergeRanges();
        }

        /// <summary>
        /// Intersects the first range with the union, built by Create, of all the remaining ones.
        /// An empty sequence gives Empty, and a single range is returned unchanged.
        /// </summary>
        public static IRange Intersect(this IEnumerable<IRange> ranges)
        {
            var item0 = ranges.FirstOrDefault();
            if (item0 != null)
            {
                var ranges1 = ranges.Skip(1);
                return ranges1.Any() ? item0.Intersect(Alririo.Range.Create(ranges1)) : item0;
            }
            return Empty;
        }

        public static IRange Infinity
        {
            get { return infinity; }
        }

        public static IRange Empty
        {
            get { return empty; }
        }

        /// <summary>
        /// Reference comparison is enough because every empty result in this class is the single
        /// `empty` instance.
        /// </summary>
        public static bool IsEmpty(this IRange value)
        {
            return Empty == value;
        }

        public static bool IsInfinite(this IRange value)
        {
            return Infinity == value;
        }

        /// <summary>
        /// Null is the wildcard value that Parse returns for null input; ToStringSafe prints it as
        /// "*" and GetHashCodeSafe hashes it as 0.
        /// </summary>
        public static bool IsWildcard(this IRange value)
        {
            return value == null;
        }

        public static bool IsBounded(this IRange value)
        {
            return value is Bounded;
        }

        public static bool IsLeftBounded(this IRange value)
        {
            return value is LeftBounded;
        }

        public static bool IsRightBounded(this IRange value)
        {
            return value is RightBounded;
        }

        public static bool IsDegenerated(this IRange value)
        {
            return value is Degenerated;
        }

        public static bool IsSet(this IRange value)
        {
            return value is Set;
        }

        public static string ToStringSafe(this IRange value)
        {
            return value == null ? "*" : value.ToString();
        }

        public static int GetHashCodeSafe(this IRange value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Shared singletons: EmptyRange compares by reference, and InfinityRange is found with
        /// Contains(Infinity) during merges.
        /// </summary>
        private static readonly IRangeElement infinity = new InfinityRange();
        private static readonly IRangeElement empty = new EmptyRange();

        /// <summary>
        /// Checks run in order, so equal bounds are caught before any infinity test; equal infinite
        /// bounds throw instead of producing a right-bounded range. Examples: (2,5) gives Bounded,
        /// (2,3) gives Degenerated(2), (-oo,5) gives RightBounded, and (-oo,oo) gives the infinity
        /// singleton.
        /// </summary>
        private static IRangeElement CreateElement(Inty begin, Inty end)
        {
            if ((int)end < (int)begin)
                throw new ArgumentOutOfRangeException("end should be >= begin");
            if ((int)begin == (int)end)
            {
                if (begin.IsInfinity)
                    throw new ArgumentOutOfRangeException();
                return empty;
            }
            if (begin.IsNegativeInfinity)
            {
                if (end.IsPositiveInfinity)
                    return infinity;
                return new RightBounded(end);
            }
            if (end.IsPositiveInfinity)
                return new LeftBounded(begin);
            // A width of one becomes Degenerated, so the Bounded constructor's width check is not
            // reached from here.
            if ((int)begin == (int)end - 1)
                return new Degenerated(begin);
            return new Bounded(begin, end);
        }

        private static IRangeElement[] ParseElements(string[] valueItems)
        {
            return
                valueItems
                .Select(valueItem => ParseElement(valueItem))
                .ToArray();
        }

        /// <summary>
        /// Text is split on ".." and only the first two pieces are read; a blank side means
        /// unbounded. So "..5" gives right-bounded, "3.." gives left-bounded, ".." gives Infinity
        /// and "3..3" gives Empty, while "5..3" throws. Text without ".." is a single value;
        /// int.Parse throws on text that is not a number.
        /// </summary>
        private static IRangeElement ParseElement(string value)
        {
            value = value.Trim();
            if (string.IsNullOrEmpty(value))
                return null;
            var values = value.Split(new []{".."}, StringSplitOptions.None);
            if (values.Length > 1)
            {
                var valueBeginValue = ParseValue(values[0]);
                var valueEndValue = ParseValue(values[1]);
                var begin = valueBeginValue.HasValue ? (Inty)valueBeginValue.Value : Inty.NegativeInfinity;
                var end = valueEndValue.HasValue ? (Inty)valueEndValue.Value : Inty.PositiveInfinity;
                return CreateElement(begin, end);
            }
            return new Degenerated((Inty)int.Parse(values[0].Trim()));
        }

        /// <summary>
        /// Returns null for a blank side, which the caller turns into the matching infinity.
        /// </summary>
        private static int? ParseValue(string value)
        {
            value = value.Trim();
            return string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value);
        }

        private static IEnumerable<IRange> NonEmpty(this IEnumerable<IRange> source)
        {
            return source.Where(item => !item.IsEmpty());
        }

        /// <summary>
        /// Only EmptyRange lacks IRangeItem, so removing it first lets the cast succeed; null
        /// entries pass through and are skipped later.
        /// </summary>
        private static IEnumerable<IRangeItem> NonEmpty(this IEnumerable<IRangeElement> source)
        {
            return source.Where(item => !item.IsEmpty()).Cast<IRangeItem>();
        }

        private static IEnumerable<IRangeElement> NonNull(this IEnumerable<IRangeElement> source)
        {
            return source.Where(item => item != null);
        }

        /// <summary>
        /// Zero elements map to the Empty singleton and one element is returned as itself, so a Set
        /// always has at least two items.
        /// </summary>
        private static IRange ToRange(this IRangeElement[] elements)
        {
            if (elements.Length == 0)
                return Empty;
            if (elements.Length == 1)
                return elements[0];
            return new Set(elements.Cast<IRangeItem>().ToArray());
        }

        /// <summary>
        /// Each range left after filtering is treated as IRangeRegular and enumerated: an Item
        /// yields itself and a Set yields its items, giving one flat item stream. A present
        /// Infinity short-circuits the whole union.
        /// </summary>
        private static IRange MergeRanges(this IEnumerable<IRange> ranges)
        {
            ranges = ranges.NonEmpty();
            if (!ranges.Any())
                return Empty;
            if (ranges.Contains(Infinity))
                return Infinity;
            var items =
                ranges
                .Cast<IRangeRegular>()
                .SelectMany(range => range);
            return MergeItems(items);
        }

        private static IRange MergeElements(this IEnumerable<IRangeElement> elements)
        {
            var items = elements.NonEmpty();
            if (items.Contains(Infinity))
                return Infinity;
            return items.MergeItems();
        }

        private static IRange MergeItems(this IEnumerable<IRangeItem> items)
        {
            return items.ToArray().MergeItemsArray().ToRange();
        }

        /// <summary>
        /// Works in place on the array. Each left item is compared with every later item; when a
        /// pair fuses into one part, the left slot is cleared and the part moves to the right slot,
        /// where it can fuse again once its index becomes the left. Trace for [1..3), [5..7),
        /// [3..5): slot 0 fuses with slot 2 into [1..5), then slot 1 fuses with that into [1..7). A
        /// fused result that is infinite ends the pass at once.
        /// </summary>
        private static IRangeElement[] MergeItemsArray(this IRangeItem[] items)
        {
            for (var iLeft = 0; iLeft < items.Length - 1; iLeft++)
            {
                var left = items[iLeft];
                if (left != null)
                {
                    for (var iRight = iLeft + 1; iRight < items.Length; iRight++)
                    {
                        var right = items[iRight];
                        if (right != null)
                        {
                            var parts = left.AddItem(right).ToArray();
                            if (parts.Length == 1)
                            {
                                var part = parts[0];
                                if (part.IsInfinite())
                                    return parts;
                                items[iLeft] = null;
                                items[iRight] = part as IRangeItem;
                            }
                        }
                    }
                }
            }

            // Null slots can come from merges or from null items passed in, so the array is
            // always filtered.
            return items.NonNull().ToArray();
        }

        /// <summary>
        /// Pairs that do not overlap give null from IntersectItem and are dropped.
        /// </summary>
        private static IEnumerable<IRangeElement> IntersectItems(this IRangeItem source, IEnumerable<IRangeItem> items)
        {
            return items.Select(item => source.IntersectItem(item)).NonNull();
        }

        /// <summary>
        /// Subtracts the first item, then recursively subtracts the rest from each remaining piece.
        /// Example: [0..10) minus [2..3) and [5..6) first gives [0..2) and [3..10), then [0..2),
        /// [3..5) and [6..10).
        /// </summary>
        private static IEnumerable<IRangeElement> SubtractItems(this IRangeItem source, IEnumerable<IRangeItem> items)
        {
            if (!items.Any())
            {
                yield return source;
                yield break;
            }
            var parts = source.SubtractItem(items.First()).NonEmpty().ToArray();
            foreach (var part in parts.SelectMany(item => item.SubtractItems(items.Skip(1))))
                yield return part;
        }

        /// <summary>
        /// Both bounds are finite and the width is at least two; width one belongs to Degenerated.
        /// </summary>
        private sealed class Bounded : Item
        {
            public Bounded(Inty begin, Inty end)
            {
                if (begin.IsInfinity || end.IsInfinity || (int)end <= (int)begin + 1)
                    throw new ArgumentOutOfRangeException();
                this.Begin = begin;
                this.End = end;
            }

            public override Inty Begin { get; }
            public override Inty End { get; }
        }

        /// <summary>
        /// Holds one value v as the interval [v, v+1). It prints just the number and equals only
        /// another Degenerated with the same value.
        /// </summary>
        private sealed class Degenerated : Item
        {
            private readonly Inty value;

            public Degenerated(Inty value)
            {
                if (value.IsInfinity)
                    throw new ArgumentOutOfRangeException();
                this.value = value;
            }

            public override Inty Begin
            {
                get { return value; }
            }

            public override Inty End
            {
                get { return (Inty)((int)value + 1); }
            }

            public override Inty ToInt()
            {
                return value;
            }

            public override bool Contains(int value)
            {
                return (int)this.value == value;
            }

            public override string ToString()
            {
                return value.ToString();
            }

            public override int GetHashCode()
            {
                return value.GetHashCode();
            }

            public override bool Equals(IRange other)
            {
                var other1 = other as Degenerated;
                return other1 != null && (int)value == (int)other1.value;
            }
        }

        /// <summary>
        /// Implementing IRangeSingular makes Item and Set hand Add and Intersect to this class:
        /// union absorbs the other operand and intersection returns it.
        /// </summary>
        private sealed class InfinityRange : Item, IRangeSingular
        {
            public override Inty Begin
            {
                get { return Inty.NegativeInfinity; }
            }

            public override Inty End
            {
                get { return Inty.PositiveInfinity; }
            }

            public override Inty ToInt()
            {
                throw new NotSupportedException();
            }

            public override bool Contains(int value)
            {
                return true;
            }

            public override IRange Add(IRange other)
            {
                return this;
            }

            public override IRange Intersect(IRange other)
            {
                return other;
            }

            public override string ToString()
            {
                return "(-oo, oo)";
            }
        }

        /// <summary>
        /// Not an Item, so it never enters item merges, and its bounds throw. It is the identity
        /// for union and absorbs intersection and subtraction. CompareTo ranks it below anything it
        /// does not equal.
        /// </summary>
        private sealed class EmptyRange : IRangeElement, IRangeSingular
        {
            public Inty Begin
            {
                get { throw new NotSupportedException(); }
            }

            public Inty End
            {
                get { throw new NotSupportedException(); }
            }

            public Inty ToInt()
            {
                throw new NotSupportedException();
            }

            public bool Contains(int value)
            {
                return false;
            }

            public IRange Add(IRange other)
            {
                return other;
            }

            public IRange Intersect(IRange other)
            {
                return this;
            }

            public IRange Subtract(IRange other)
            {
                return this;
            }

            public int CompareTo(IRange other)
            {
                return this.Equals(other) ? 0 : -1;
            }

            public override string ToString()
            {
                return "{}";
            }

            public override int GetHashCode()
            {
                return 0;
            }

            public sealed override bool Equals(object obj)
            {
                return this.Equals(obj as IRange);
            }

            public bool Equals(IRange other)
            {
                return ReferenceEquals(this, other);
            }
        }

        /// <summary>
        /// Holds the shared logic for single intervals, including infinity. Equality compares
        /// bounds as ints. Enumerating an item yields the item itself, so union and set code can
        /// flatten items and sets the same way.
        /// </summary>
        private abstract class Item : IRangeItem
        {
            public override string ToString()
            {
                return $"[{this.Begin}..{this.End})";
            }

            public override int GetHashCode()
            {
                return this.Begin.GetHashCode() ^ this.End.GetHashCode();
            }

            public sealed override bool Equals(object obj)
            {
                return this.Equals(obj as IRange);
            }

            public virtual bool Equals(IRange other)
            {
                if (other == null)
                    return false;
                // Empty and Set define their own equality, so deferring to them keeps a.Equals(b)
                // consistent with b.Equals(a).
                if (other.IsEmpty() || other.IsSet())
                    return other.Equals(this);
                return (int)this.Begin == (int)other.Begin && (int)this.End == (int)other.End;
            }

            public abstract Inty Begin { get; }
            public abstract Inty End { get; }

            public virtual Inty ToInt()
            {
                throw new NotSupportedException();
            }

            public virtual bool Contains(int value)
            {
                return (int)this.Begin <= value && value < (int)this.End;
            }

            /// <summary>
            /// Singular operands (Empty, Infinity) decide the union themselves; otherwise both
            /// sides' items are concatenated and merged.
            /// </summary>
            public virtual IRange Add(IRange other)
            {
                if (other is IRangeSingular)
                    return other.Add(this);
                return Enumerable.Concat(this, other as IRangeRegular).MergeItems();
            }

            /// <summary>
            /// Comparisons are inclusive, so touching intervals fuse: [1..3) and [3..5) give
            /// [1..5), while [1..3) and [4..5) come back as two parts.
            /// </summary>
            public IEnumerable<IRangeElement> AddItem(IRangeItem other)
            {
                if ((int)other.Begin <= (int)this.End && (int)this.Begin <= (int)other.End)
                {
                    var begin = Math.Min((int)this.Begin, (int)other.Begin);
                    var end = Math.Max((int)this.End, (int)other.End);
                    yield return CreateElement((Inty)begin, (Inty)end);
                }
                else
                {
                    yield return this;
                    yield return other;
                }
            }

            public virtual IRange Intersect(IRange other)
            {
                if (other is IRangeSingular)
                    return other.Intersect(this);
                return IntersectItems(this, other as IRangeRegular).MergeElements();
            }

            /// <summary>
            /// Comparisons are strict, so touching intervals share nothing: [1..3) and [3..5) give
            /// null, while [1..5) and [3..8) give [3..5).
            /// </summary>
            public IRangeElement IntersectItem(IRangeItem other)
            {
                if ((int)other.Begin < (int)this.End && (int)this.Begin < (int)other.End)
                {
                    var begin = Math.Max((int)this.Begin, (int)other.Begin);
                    var end = Math.Min((int)this.End, (int)other.End);
                    return CreateElement((Inty)begin, (Inty)end);
                }
                return null;
            }

            /// <summary>
            /// An equal or infinite operand leaves Empty, and an Empty operand leaves this
            /// unchanged; otherwise the operand's items are removed one after another.
            /// </summary>
            public virtual IRange Subtract(IRange other)
            {
                return this.Equals(other) || other.IsInfinite() ? Empty :
                    other.IsEmpty() ? this :
                    this.SubtractItems(other as IRangeRegular).ToArray().ToRange();
            }

            /// <summary>
            /// There are three cases. A disjoint or touching operand keeps this whole. An operand
            /// covering the start leaves only the tail after its End, if any. An operand starting
            /// inside leaves the head up to its Begin, plus a tail when it ends before this one.
            /// </summary>
            public IEnumerable<IRangeElement> SubtractItem(IRangeItem other)
            {
                if ((int)other.Begin >= (int)this.End || (int)this.Begin >= (int)other.End)
                    yield return this;
                else if ((int)other.Begin <= (int)this.Begin)
                {
                    if ((int)other.End < (int)this.End)
                        yield return CreateElement(other.End, this.End);
                }
                else
                {
                    yield return CreateElement(this.Begin, other.Begin);
                    if ((int)other.End < (int)this.End)
                        yield return CreateElement((Inty)Math.Max((int)this.Begin, (int)other.End), this.End);
                }
            }

            /// <summary>
            /// Orders by End, then Begin. Empty ranks below every item, and a Set is compared
            /// through its maximum item.
            /// </summary>
            public int CompareTo(IRange other)
            {
                if (this.Equals(other))
                    return 0;
                if (other.IsEmpty())
                    return 1;
                if (other.IsSet())
                {
                    other = (other as Set).Max();
                    return this.CompareTo(other);
                }
                return this.CompareItem(other as IRangeItem);
            }

            /// <summary>
            /// Example: [1..5) against [2..5) has equal ends and the smaller begin, so the result
            /// is -1; [1..6) against [2..5) is 1.
            /// </summary>
            private int CompareItem(IRangeItem other)
            {
                if ((int)this.End > (int)other.End)
                    return 1;
                if ((int)this.End == (int)other.End)
                {
                    if ((int)this.Begin > (int)other.Begin)
                        return 1;
                    if ((int)this.Begin == (int)other.Begin)
                        return 0;
                }
                return -1;
            }

            /// <summary>
            /// Yields this item alone, which is what lets SelectMany in MergeRanges treat a single
            /// item like a set.
            /// </summary>
            public IEnumerator<IRangeItem> GetEnumerator()
            {
                return EnumerableEx.Return<Item>(this).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// The interval [begin, +oo). It equals only another LeftBounded with the same Begin.
        /// </summary>
        private sealed class LeftBounded : Item, IEquatable<IRange>
        {
            public LeftBounded(Inty begin)
            {
                if (begin.IsInfinity)
                    throw new ArgumentOutOfRangeException();
                this.Begin = begin;
            }

            public override Inty Begin { get; }

            public override Inty End
            {
                get { return Inty.PositiveInfinity; }
            }

            public override bool Contains(int value)
            {
                return value >= (int)this.Begin;
            }

            public override string ToString()
            {
                return $"[{this.Begin}..oo)";
            }

            public override int GetHashCode()
            {
                return this.Begin.GetHashCode();
            }

            public override bool Equals(IRange other)
            {
                var other1 = other as LeftBounded;
                return other1 != null && (int)this.Begin == (int)other1.Begin;
            }
        }

        /// <summary>
        /// The interval (-oo, end). It equals only another RightBounded with the same End.
        /// </summary>
        private sealed class RightBounded : Item
        {
            public RightBounded(Inty end)
            {
                if (end.IsInfinity)
                    throw new ArgumentOutOfRangeException();
                this.End = end;
            }

            public override Inty Begin
            {
                get { return Inty.NegativeInfinity; }
            }

            public override Inty End { get; }

            public override bool Contains(int value)
            {
                return value < (int)this.End;
            }

            public override string ToString()
            {
                return $"(-oo..{this.End})";
            }

            public override int GetHashCode()
            {
                return this.End.GetHashCode();
            }

            public override bool Equals(IRange other)
            {
                var other1 = other as RightBounded;
                return other1 != null && (int)this.End == (int)other1.End;
            }
        }

        /// <summary>
        /// Single-interval operations that the merge, intersect and subtract helpers combine across
        /// many items.
        /// </summary>
        private interface IRangeItem : IRangeElement, IRangeRegular
        {
            IEnumerable<IRangeElement> AddItem(IRangeItem other);
            IEnumerable<IRangeElement> SubtractItem(IRangeItem other);
            IRangeElement IntersectItem(IRangeItem other);
        }

        /// <summary>
        /// Items are stored as given; ToRange only builds a Set from two or more elements. The
        /// bounds throw because a set has no single interval.
        /// </summary>
        private class Set : IRange, IRangeRegular
        {
            private readonly IRangeItem[] items;

            public Set(IRangeItem[] items)
            {
                this.items = items;
            }

            public Inty Begin
            {
                get { throw new InvalidOperationException(); }
            }

            public Inty End
            {
                get { throw new InvalidOperationException(); }
            }

            public Inty ToInt()
            {
                throw new NotSupportedException();
            }

            public bool Contains(int value)
            {
                return items.Any(item => item.Contains(value));
            }

            public IRange Add(IRange other)
            {
                if (other is IRangeSingular)
                    return other.Add(this);
                return Enumerable.Concat(this, other as IRangeRegular).MergeItems();
            }

            /// <summary>
            /// Subtracts the operand from each item separately, then unions the resulting pieces.
            /// </summary>
            public IRange Subtract(IRange other)
            {
                return this.Equals(other) || other.IsInfinite() ? Empty :
                    other.IsEmpty() ? this :
                    items.Select(item => item.Subtract(other)).MergeRanges();
            }

            public IRange Intersect(IRange other)
            {
                if (other is IRangeSingular)
                    return other.Intersect(this);
                // Intersects every own item with every item of the operand, then merges the
                // overlaps.
                return items.SelectMany(item => item.IntersectItems(other as IRangeRegular)).MergeElements();
            }

            public override string ToString()
            {
                return string.Join(", ", items.Select(item => item.ToString()));
            }

            /// <summary>
            /// XOR does not depend on item order, matching the order-independent Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return items.Aggregate(0, (acc, range) => acc ^ range.GetHashCode());
            }

            public override bool Equals(object obj)
            {
                return this.Equals(obj as IRange);
            }

            /// <summary>
            /// Sets are equal when they have the same count and each item matches exactly one item
            /// of the other; SingleOrDefault throws if it finds several matches.
            /// </summary>
            public bool Equals(IRange other)
            {
                var other1 = other as Set;
                if (other1 != null && items.Length == other1.items.Length)
                {
                    foreach (var item in items)
                        if (other1.items.SingleOrDefault(o => item.Equals(o)) == null)
                            return false;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Sets that are not equal are ordered by their maximum item.
            /// </summary>
            public int CompareTo(IRange other)
            {
                if (this.Equals(other))
                    return 0;
                return this.Max().CompareTo(other);
            }

            public IEnumerator<IRangeItem> GetEnumerator()
            {
                return items.AsEnumerable().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
