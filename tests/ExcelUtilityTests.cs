/*
 * Checks ExcelUtility's A1 helpers: a reference splits into a zero-based column and a one-based
 * row, a zero-based column index becomes its letters, and FitImage scales an image into a box by
 * its aspect ratio and centres it there.
 */
using System.Drawing;
using Xunit;

namespace ZTReportNet.Tests
{
    public class ExcelUtilityTests
    {
        [Theory]
        [InlineData("B3", 1, 3)]
        [InlineData("$AB$12", 27, 12)]
        [InlineData("ba7", 52, 7)]
        [InlineData("", 0, 0)]
        public void GetCellIndexPos_GivesZeroBasedColumnAndOneBasedRow(string cell, int column, int row)
        {
            Assert.Equal(new Point(column, row), ExcelUtility.GetCellIndexPos(cell));
        }

        [Theory]
        [InlineData(0, "A")]
        [InlineData(25, "Z")]
        [InlineData(30, "AE")]
        [InlineData(702, "AAA")]
        public void GetColumnString_GivesTheColumnLetters(int column, string letters)
        {
            // Index 702 skips the 26 one-letter and 676 two-letter names, so it is the first
            // three-letter one.
            Assert.Equal(letters, ExcelUtility.GetColumnString(column));
        }

        [Fact]
        public void GetCellString_JoinsColumnLettersAndRow()
        {
            Assert.Equal("AB12", ExcelUtility.GetCellString(27, 12));
        }

        [Fact]
        public void FitImage_WideImageFillsTheWidthAndIsCentredDown()
        {
            RectangleF image = new RectangleF(0, 0, 200, 100);
            ExcelUtility.FitImage(ref image, new RectangleF(10, 20, 100, 100));
            // A scale of 0.5 gives 100 by 50, and the 50 spare points split evenly, so the top is
            // 20 + 25.
            Assert.Equal(new RectangleF(10, 45, 100, 50), image);
        }

        [Fact]
        public void FitImage_TallImageFillsTheHeightAndIsCentredAcross()
        {
            RectangleF image = new RectangleF(0, 0, 50, 200);
            ExcelUtility.FitImage(ref image, new RectangleF(10, 20, 100, 100));
            Assert.Equal(new RectangleF(47.5f, 20, 25, 100), image);
        }
    }
}
