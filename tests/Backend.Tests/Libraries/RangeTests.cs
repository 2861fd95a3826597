extern alias AlririoSystem;

using Xunit;
using Range = AlririoSystem::Alririo.Range;

namespace Backend.Tests.Libraries
{
    // Alririo integer ranges, half-open [begin..end).
    public class RangeTests
    {
        [Fact]
        public void Parse_merges_overlapping_parts_and_keeps_separate_ones()
        {
            var parsed = Range.Parse("1..5, 3..8, 10");

            Assert.Equal("[1..8), 10", parsed.ToString());
            Assert.True(parsed.Contains(7));
            Assert.False(parsed.Contains(8));
            // Touching items join because ends are exclusive.
            Assert.Equal(Range.Create(1, 11), parsed.Add(Range.Create(8, 10)));
            // Open ends stand for the infinities; blank text is everything.
            Assert.Equal("[10..oo)", Range.Parse("10..").ToString());
            Assert.True(Range.IsInfinite(Range.Parse(" ")));
            // Empty parts, such as a trailing comma, are skipped.
            Assert.Equal("[1..3), 7", Range.Parse("1..3, 7,").ToString());
        }

        [Fact]
        public void Subtract_cuts_a_hole_or_trims_an_end()
        {
            Assert.Equal("[0..4), [6..10)", Range.Create(0, 10).Subtract(Range.Create(4, 6)).ToString());
            Assert.Equal(Range.Create(5, 10), Range.Create(0, 10).Subtract(Range.Parse("..5")));
            Assert.True(Range.IsEmpty(Range.Create(0, 10).Subtract(Range.Infinity)));
        }
    }
}
