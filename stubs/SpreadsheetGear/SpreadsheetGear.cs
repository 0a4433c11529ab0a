// Stands in for the SpreadsheetGear 2012 API that ZTReportNet calls, which no registry here serves: only the
// members that src/ uses, with the workbook work handed on to NPOI. See README.md.
using System;
using System.Collections.Generic;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public enum FileFormat { Excel8, OpenXMLWorkbook, OpenXMLWorkbookMacroEnabled }

    /// <summary>
    /// Only None is called: setting it removes the borders.
    /// </summary>
    public enum LineStyle { None }

    public struct Color
    {
        internal byte[] Rgb;

        public static Color FromArgb(int red, int green, int blue)
        {
            return new Color { Rgb = new[] { Convert.ToByte(red), Convert.ToByte(green), Convert.ToByte(blue) } };
        }
    }

    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet()
        {
            return new WorkbookSet();
        }

        /// <summary>
        /// Reads an .xls or .xlsx file into a new workbook set.
        /// </summary>
        public static IWorkbook GetWorkbook(string filename)
        {
            return new WorkbookSet().Open(filename);
        }
    }

    public interface IWorkbookSet
    {
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Add();
    }

    public interface IWorkbookWindowInfo
    {
        ISheet ActiveSheet { get; }
    }

    public interface IWorkbook
    {
        string Name { get; }
        string FullName { get; }
        ISheet ActiveSheet { get; }
        IReadOnlyList<IWorksheet> Worksheets { get; }
        void Save();
        void SaveAs(string filename, FileFormat fileFormat);
        void Close();
    }

    public interface ISheet
    {
        int Index { get; }
        string Name { get; }
        void Select();
    }

    public interface IWorksheet : ISheet
    {
        IRange Cells { get; }
        IShapes Shapes { get; }
    }

    public interface IWorksheetWindowInfo
    {
        int Zoom { set; }
        IRange ActiveCell { get; }
        IRange RangeSelection { get; }
        IShapeRange ShapeSelection { get; }
        double ColumnToPoints(int column);
        double RowToPoints(int row);
    }

    public interface IRange
    {
        IRange this[string address] { get; }
        string Address { get; }
        object Value { get; set; }
        bool MergeCells { get; }
        IRange MergeArea { get; }
        int ColumnCount { get; }
        int RowCount { get; }
        double Width { get; }
        double Height { get; }
        IInterior Interior { get; }
        IBorders Borders { get; }
        void ClearContents();
        void Activate();
    }

    public interface IInterior
    {
        Color Color { set; }
    }

    public interface IBorders
    {
        LineStyle LineStyle { set; }
    }
}
