// Stands in for SpreadsheetGear's IRange: an A1 area of a worksheet, whose cells are those of an NPOI sheet.
// See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Npoi = NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    internal class Range : IRange, IInterior, IBorders
    {
        private readonly Worksheet worksheet;
        internal readonly CellRangeAddress Area;

        internal Range(Worksheet worksheet, CellRangeAddress area)
        {
            this.worksheet = worksheet;
            this.Area = area;
        }

        /// <summary>
        /// An A1 reference such as "B3" or "$B$3:$C$4", counted from this range's top-left cell.
        /// </summary>
        public IRange this[string address]
        {
            get
            {
                CellRangeAddress area = CellRangeAddress.ValueOf(address);
                return new Range(worksheet, new CellRangeAddress(Area.FirstRow + area.FirstRow, Area.FirstRow + area.LastRow,
                    Area.FirstColumn + area.FirstColumn, Area.FirstColumn + area.LastColumn));
            }
        }

        public string Address => Area.FormatAsString(null, true);

        /// <summary>
        /// Gets the top-left cell's text, number or bool, null when it is empty; sets every cell of the range.
        /// </summary>
        public object Value
        {
            get => ValueOf(worksheet.Sheet.GetRow(Area.FirstRow)?.GetCell(Area.FirstColumn));
            set
            {
                foreach (Npoi.ICell cell in EachCell())
                {
                    switch (value)
                    {
                        case null: cell.SetBlank(); break;
                        case string text: cell.SetCellValue(text); break;
                        case bool flag: cell.SetCellValue(flag); break;
                        default: cell.SetCellValue(Convert.ToDouble(value)); break;
                    }
                }
            }
        }

        internal static object ValueOf(Npoi.ICell cell)
        {
            Npoi.CellType type = cell?.CellType == Npoi.CellType.Formula ? cell.CachedFormulaResultType : cell?.CellType ?? Npoi.CellType.Blank;
            return type switch
            {
                Npoi.CellType.String => cell.StringCellValue,
                Npoi.CellType.Numeric => cell.NumericCellValue,
                Npoi.CellType.Boolean => cell.BooleanCellValue,
                _ => null
            };
        }

        public bool MergeCells => MergedArea != null;
        public IRange MergeArea => new Range(worksheet, MergedArea ?? Area);
        private CellRangeAddress MergedArea => worksheet.Sheet.MergedRegions.FirstOrDefault(area => area.IsInRange(Area.FirstRow, Area.FirstColumn));

        public int ColumnCount => Area.LastColumn - Area.FirstColumn + 1;
        public int RowCount => Area.LastRow - Area.FirstRow + 1;
        public double Width => worksheet.ColumnToPoints(Area.LastColumn + 1) - worksheet.ColumnToPoints(Area.FirstColumn);
        public double Height => worksheet.RowToPoints(Area.LastRow + 1) - worksheet.RowToPoints(Area.FirstRow);

        public IInterior Interior => this;
        public IBorders Borders => this;

        Color IInterior.Color
        {
            set { Fill(value.Rgb); }
        }

        LineStyle IBorders.LineStyle
        {
            set { Restyle(style => style.BorderLeft = style.BorderTop = style.BorderRight = style.BorderBottom = Npoi.BorderStyle.None); }
        }

        /// <summary>
        /// A solid fill of that colour. An .xls workbook holds 56 colours in its palette, and takes the nearest.
        /// </summary>
        internal void Fill(byte[] rgb)
        {
            Restyle(style =>
            {
                style.FillPattern = Npoi.FillPattern.SolidForeground;
                if (style is XSSFCellStyle xssf)
                {
                    xssf.SetFillForegroundColor(new XSSFColor(rgb));
                    return;
                }
                HSSFPalette palette = ((HSSFWorkbook)worksheet.Sheet.Workbook).GetCustomPalette();
                style.FillForegroundColor = palette.FindSimilarColor(rgb[0], rgb[1], rgb[2]).Indexed;
            });
        }

        /// <summary>
        /// Gives each cell a copy of its own style with the change made.
        /// </summary>
        private void Restyle(Action<Npoi.ICellStyle> change)
        {
            foreach (Npoi.ICell cell in EachCell())
            {
                Npoi.ICellStyle style = worksheet.Sheet.Workbook.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                change(style);
                cell.CellStyle = style;
            }
        }

        public void ClearContents()
        {
            foreach (Npoi.ICell cell in EachCell())
                cell.SetBlank();
        }

        /// <summary>
        /// Makes the top-left cell the active cell and the range the selection of its sheet, which becomes the
        /// active one, and has the view raise RangeSelectionChanged.
        /// </summary>
        public void Activate()
        {
            worksheet.Select();
            worksheet.ActiveCell = this["A1"];
            worksheet.Selection = this;
            worksheet.Workbook.Set.View?.OnRangeSelectionChanged(this);
        }

        private IEnumerable<Npoi.ICell> EachCell()
        {
            for (int row = Area.FirstRow; row <= Area.LastRow; row++)
                for (int column = Area.FirstColumn; column <= Area.LastColumn; column++)
                    yield return CellUtil.GetCell(CellUtil.GetRow(row, worksheet.Sheet), column);
        }
    }
}
