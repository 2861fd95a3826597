using System;
using System.Collections.Generic;

namespace Alririo
{
    /// <summary>
    /// A set of integers built from half-open [Begin..End) items; see Range for the kinds.
    /// </summary>
    public interface IRange : IEquatable<IRange>, IComparable<IRange>
    {
        Inty Begin { get; }
        Inty End { get; }
        Inty ToInt();
        bool Contains(int value);
        IRange Add(IRange other);
        IRange Intersect(IRange other);
        IRange Subtract(IRange other);
    }

    public static partial class Range
    {
        // A single range kind: empty, infinite or one item (never a Set).
        private interface IRangeElement : IRange
        {
        }

        // A range made of items (an item or a Set), enumerated when ranges are merged.
        private interface IRangeRegular : IRange, IEnumerable<IRangeItem>
        {
        }

        // Empty or infinity: other ranges hand Add and Intersect over to it.
        private interface IRangeSingular : IRange
        {
        }
    }
}
