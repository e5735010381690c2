using Linia2D;
using Xunit;

namespace LiniaTests
{
    // The cut points of Subdivide member, as MainWindow breaks the member at Dist(i).
    public class MemberDividerTests
    {
        [Fact]
        public void EqualPartsCutTheMemberEvenly()
        {
            MemberDivider divider = new MemberDivider(10);
            divider.Count = 4;

            Assert.Equal(2.5f, divider.Dist(0), 4);
            Assert.Equal(5f, divider.Dist(1), 4);
            Assert.Equal(7.5f, divider.Dist(2), 4);
            Assert.Equal(10f, divider.Dist(3), 4);
            // A part index past the last part still gives the full member length.
            Assert.Equal(10f, divider.Dist(7), 4);
        }

        [Fact]
        public void SetLengthsLeaveTheRestToTheEqualParts()
        {
            MemberDivider divider = new MemberDivider(10);
            divider.Count = 3;
            // The remaining 8 is split between the two equal parts, 4 each, so the cuts fall at 2,
            // 6 and 10.
            divider.MemberParts[0].Length = 2;

            Assert.Equal(2f, divider.Dist(0), 4);
            Assert.Equal(6f, divider.Dist(1), 4);
            Assert.Equal(10f, divider.Dist(2), 4);

            // a length that would leave nothing to the last equal part is refused
            divider.MemberParts[1].Length = 8;
            // With part 0 at 2, a length of 8 would total 10 and leave 0 for the last part.
            Assert.Equal(6f, divider.Dist(1), 4);
            Assert.True(divider.MemberParts[1].IsEqual);
        }
    }
}
