// Stands in for SpreadsheetGear's worksheet and its window info; cells, merged areas and pictures are those of
// an NPOI sheet. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using SpreadsheetGear.Shapes;
using Npoi = NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    internal class Worksheet : IWorksheet, IWorksheetWindowInfo, IShapes
    {
        internal readonly Workbook Workbook;
        internal Npoi.ISheet Sheet;
        internal Range Selection;

        internal Worksheet(Workbook workbook, Npoi.ISheet sheet)
        {
            this.Workbook = workbook;
            this.Sheet = sheet;
            ActiveCell = Selection = (Range)Cells["A1"];
        }

        public int Index => Sheet.Workbook.GetSheetIndex(Sheet);
        public string Name => Sheet.SheetName;
        public IRange Cells
        {
            get
            {
                SpreadsheetVersion version = Sheet.Workbook.SpreadsheetVersion;
                return new Range(this, new CellRangeAddress(0, version.LastRowIndex, 0, version.LastColumnIndex));
            }
        }
        public IShapes Shapes => this;

        public void Select()
        {
            Sheet.Workbook.SetActiveSheet(Index);
            Sheet.Workbook.SetSelectedTab(Index);
        }

        public int Zoom
        {
            set
            {
                if (value < 10 || value > 400)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The zoom must be from 10 to 400.");
                Sheet.SetZoom(value);
            }
        }

        public IRange ActiveCell { get; internal set; }
        public IRange RangeSelection => Selection;

        /// <summary>
        /// The pictures whose top-left corner lies in the range selection, or null when there are none.
        /// </summary>
        public IShapeRange ShapeSelection
        {
            get
            {
                List<Npoi.IPicture> pictures = Pictures.Where(p => Selection.Area.IsInRange(p.ClientAnchor.Row1, p.ClientAnchor.Col1)).ToList();
                return pictures.Count == 0 ? null : new ShapeRange(pictures);
            }
        }

        public double ColumnToPoints(int column)
        {
            return Enumerable.Range(0, column).Sum(ColumnWidth);
        }

        public double RowToPoints(int row)
        {
            return Enumerable.Range(0, row).Sum(RowHeight);
        }

        /// <summary>
        /// NPOI gives column widths in pixels at 96 dpi, three quarters of a point each.
        /// </summary>
        private double ColumnWidth(int column)
        {
            return Sheet.GetColumnWidthInPixels(column) * 0.75;
        }

        private double RowHeight(int row)
        {
            return Sheet.GetRow(row)?.HeightInPoints ?? Sheet.DefaultRowHeightInPoints;
        }

        public IShape AddPicture(string filename, double left, double top, double width, double height)
        {
            string extension = Path.GetExtension(filename).TrimStart('.').ToUpperInvariant();
            Npoi.PictureType type = extension == "JPG" ? Npoi.PictureType.JPEG : Enum.Parse<Npoi.PictureType>(extension);
            return AddPicture(File.ReadAllBytes(filename), type, left, top, width, height);
        }

        private IShape AddPicture(byte[] data, Npoi.PictureType type, double left, double top, double width, double height)
        {
            int index = Sheet.Workbook.AddPicture(data, type);
            Npoi.IDrawing drawing = Sheet.DrawingPatriarch ?? Sheet.CreateDrawingPatriarch();
            (int column1, int dx1) = Locate(left, ColumnWidth, 1024);
            (int row1, int dy1) = Locate(top, RowHeight, 256);
            (int column2, int dx2) = Locate(left + width, ColumnWidth, 1024);
            (int row2, int dy2) = Locate(top + height, RowHeight, 256);
            Npoi.IClientAnchor anchor = drawing.CreateAnchor(dx1, dy1, dx2, dy2, column1, row1, column2, row2);
            return new Shape(drawing.CreatePicture(anchor, index));
        }

        /// <summary>
        /// Finds the column or row that holds a distance in points from the sheet's edge, and the anchor offset
        /// into it. Offsets are EMUs, 12700 a point, in Open XML sheets; in .xls sheets they count the parts of
        /// the cell: 1024 across and 256 down.
        /// </summary>
        private (int, int) Locate(double points, Func<int, double> size, int parts)
        {
            int index = 0;
            for (; points >= size(index); index++)
                points -= size(index);
            return (index, (int)(Sheet is XSSFSheet ? points * 12700 : points / size(index) * parts));
        }

        /// <summary>
        /// The inverse of Locate: the distance in points from the sheet's edge to an anchor's column or row and
        /// offset.
        /// </summary>
        private double Distance(int index, int offset, Func<int, double> size, int parts)
        {
            return Enumerable.Range(0, index).Sum(size) + (Sheet is XSSFSheet ? offset / 12700.0 : offset * size(index) / parts);
        }

        /// <summary>
        /// A picture's left, top, width and height in points, read off its anchor.
        /// </summary>
        private double[] Bounds(Npoi.IClientAnchor anchor)
        {
            double left = Distance(anchor.Col1, anchor.Dx1, ColumnWidth, 1024);
            double top = Distance(anchor.Row1, anchor.Dy1, RowHeight, 256);
            return new[] { left, top, Distance(anchor.Col2, anchor.Dx2, ColumnWidth, 1024) - left, Distance(anchor.Row2, anchor.Dy2, RowHeight, 256) - top };
        }

        internal IEnumerable<Npoi.IPicture> Pictures => Sheet.DrawingPatriarch switch
        {
            XSSFDrawing drawing => drawing.GetShapes().OfType<Npoi.IPicture>(),
            HSSFPatriarch patriarch => patriarch.Children.OfType<Npoi.IPicture>(),
            _ => Enumerable.Empty<Npoi.IPicture>()
        };

        /// <summary>
        /// Carries the sheet's values, fill colours, merged areas and pictures into a workbook of the other file
        /// family, with the column widths and row heights that keep the pictures in place.
        /// </summary>
        internal void MoveTo(Npoi.IWorkbook target)
        {
            var pictures = Pictures.Select(p => (p.PictureData, Bounds(p.ClientAnchor))).ToList();

            Npoi.ISheet from = Sheet;
            Sheet = target.CreateSheet(from.SheetName);
            Sheet.DefaultRowHeightInPoints = from.DefaultRowHeightInPoints;
            // An .xls sheet holds 256 columns.
            for (int column = 0; column < 256; column++)
                Sheet.SetColumnWidth(column, from.GetColumnWidth(column));

            foreach (Npoi.IRow row in from)
            {
                Sheet.CreateRow(row.RowNum).HeightInPoints = row.HeightInPoints;
                foreach (Npoi.ICell cell in row)
                {
                    Range range = new Range(this, new CellRangeAddress(row.RowNum, row.RowNum, cell.ColumnIndex, cell.ColumnIndex));
                    range.Value = Range.ValueOf(cell);
                    if (cell.CellStyle.FillPattern == Npoi.FillPattern.SolidForeground && cell.CellStyle.FillForegroundColorColor?.RGB is byte[] rgb)
                        range.Fill(rgb);
                }
            }
            foreach (CellRangeAddress area in from.MergedRegions)
                Sheet.AddMergedRegion(area);
            foreach ((Npoi.IPictureData data, double[] bounds) in pictures)
                AddPicture(data.Data, data.PictureType, bounds[0], bounds[1], bounds[2], bounds[3]);
        }
    }
}
