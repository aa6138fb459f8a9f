/*
 * Checks one simplified-to-traditional conversion through OpenCC, with the full-width comma kept.
 */
using EncodeMy;
using Xunit;

namespace Tests
{
    public class EncodeAltalixTests
    {
        [Fact]
        public void SCTCConvertTurnsSimplifiedIntoTraditional()
        {
            Assert.Equal("簡體中文，漢字", new EncodeAltalix().SCTCConvert(ConvertType.GB2312, ConvertType.Big5, "简体中文，汉字"));
        }
    }
}
