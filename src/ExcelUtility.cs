/*
 * Static helpers that convert between A1-style cell names and numeric positions, and fit an image
 * rectangle inside a box. GetCellIndexPos parses a name into a zero-based column and the row as
 * written. GetColumnString and GetCellString rebuild a name, using getPower and getInterval to
 * count its letters. ReportViewer.AddPicture combines GetCellIndexPos and FitImage to place
 * pictures in cells.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Drawing;
using Image = System.Drawing.Image;

namespace ZTReportNet
{
    public class ExcelUtility
    {
        /// <summary>
        /// Scales both sides by the smaller bound-to-image ratio, which keeps the aspect ratio,
        /// then centres the result in the bound. Example: a 200x100 image in a 100x100 bound at
        /// (0,0) gets factor 0.5, becomes 100x50 and sits at Y = 25.
        /// </summary>
        public static void FitImage(ref RectangleF rcImage, System.Drawing.RectangleF rcBound)
        {
            float factor;

            if ((rcImage.Width / rcBound.Width) > (rcImage.Height / rcBound.Height))
            {
                factor = rcBound.Width / rcImage.Width;
            }else{
                factor = rcBound.Height / rcImage.Height;
            }

            rcImage.Width *= factor;
            rcImage.Height *= factor;

            rcImage.X = rcBound.X + (rcBound.Width - rcImage.Width) / 2;
            rcImage.Y=  rcBound.Y + (rcBound.Height - rcImage.Height) / 2;
        }

        public static System.Drawing.Point GetCellIndexPos(string strCell)
        {
            strCell = strCell.Replace("$", string.Empty);

            System.Drawing.Point point = new System.Drawing.Point(0, 0);
            if (strCell.Length == 0)
                return point;

            strCell = strCell.ToUpper();

            // Only letters at positions 0 and 1 count, and they give a zero-based column: "C5"
            // yields (2,5), and "AB3" yields X = (0+1)*26+1 = 27, Y = 3. Characters outside 0-9
            // and A-Z, such as ':', are skipped.
            for (int i = 0; i < strCell.Length; i++)
            {
                // The digits build the row number in decimal order.
                if ('0' <= strCell[i] && strCell[i] <= '9')
                {
                    int n = strCell[i] - '0';
                    if (point.Y != 0)
                    {
                        point.Y *= 10;
                        point.Y += n;
                    }
                    else
                    {
                        point.Y += n;
                    }
                }
                else if ('A' <= strCell[i] && strCell[i] <= 'Z')
                {
                    int n = strCell[i] - 'A';
                    if (n >= 0)
                    {
                        if (i == 0)
                        {
                            point.X = n;
                        }
                        else if (i == 1)
                        {
                            if (point.X == 0)
                                point.X = 26;
                            else
                            {
                                point.X += 1;
                                point.X *= 26;
                            }
                            point.X += n;
                        }
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// Counts the column names that have 1 to power letters, 26 + 26^2 + ...: power 0 gives 0,
        /// 1 gives 26 and 2 gives 702.
        /// </summary>
        public static long getInterval(long power)
        {
            return (long)(Math.Pow(26, power + 1) - 26) / 25;
        }

        /// <summary>
        /// Returns the letter count of zero-based column num, which is the first power, from the
        /// start value on, whose interval exceeds num: 25 gives 1 and 26 gives 2.
        /// </summary>
        public static long getPower(long num, long power)
        {
            if (num == 0)
                return 1;

            if (num < getInterval(power))
                return power;

            return getPower(num, power + 1);
        }

        //'A'에서 인덱스값 intColumn 만큼 증가된 문자로 리턴합니다.
        public static char get2Ascii(int intColumn)
        {
            return (char)('A' + intColumn);
        }

        public static string GetColumnString(int nCell)
        {
            string str = "";
            long power = getPower(nCell, 0);

            // offset is the position among names of the same length, written as fixed-width
            // base-26 digits.
            long offset = nCell - getInterval(power - 1);

            // Example: nCell 27 has power 2 and offset 1, so place 26 gives digit 0 ('A') and
            // place 1 gives digit 1 ('B'), which makes "AB".
            for (; power > 0; power--)
            {
                long place = (long)Math.Pow(26, power - 1);
                int digit = (int)(offset / place);
                str = str + get2Ascii(digit);
                offset = offset - place * digit;
            }

            return str;
        }

        public static string GetCellString(int nColumn, int nRow)
        {
            // nColumn is zero-based, as in GetColumnString, so (27, 3) gives "AB3".
            return string.Format("{0}{1}", GetColumnString(nColumn), nRow);
        }
    }
}
