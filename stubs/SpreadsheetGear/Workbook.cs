// Stands in for SpreadsheetGear's workbook set and workbook; the files are read and written by NPOI.
// See README.md.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using SpreadsheetGear.Windows.Controls;
using Npoi = NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    internal class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        internal WorkbookView View;
        internal Workbook ActiveWorkbook;

        public IWorkbooks Workbooks => this;

        /// <summary>
        /// A new workbook is an Open XML workbook with one empty sheet, and it becomes the active one.
        /// </summary>
        public IWorkbook Add()
        {
            XSSFWorkbook book = new XSSFWorkbook();
            book.CreateSheet("Sheet1");
            return ActiveWorkbook = new Workbook(this, book, "Book1");
        }

        internal IWorkbook Open(string filename)
        {
            Npoi.IWorkbook book = Npoi.WorkbookFactory.Create(new MemoryStream(File.ReadAllBytes(filename)));
            return ActiveWorkbook = new Workbook(this, book, Path.GetFullPath(filename));
        }
    }

    internal class Workbook : IWorkbook, IWorkbookWindowInfo
    {
        internal readonly WorkbookSet Set;
        private readonly List<Worksheet> worksheets;
        private Npoi.IWorkbook book;

        internal Workbook(WorkbookSet set, Npoi.IWorkbook book, string fullName)
        {
            this.Set = set;
            this.book = book;
            this.FullName = fullName;
            worksheets = Enumerable.Range(0, book.NumberOfSheets).Select(i => new Worksheet(this, book.GetSheetAt(i))).ToList();
        }

        public string Name => Path.GetFileName(FullName);
        public string FullName { get; private set; }
        public ISheet ActiveSheet => worksheets[book.ActiveSheetIndex];
        public IReadOnlyList<IWorksheet> Worksheets => worksheets;

        public void Save()
        {
            Write(FullName);
        }

        /// <summary>
        /// NPOI writes Excel8 from its .xls workbook and the Open XML formats from its .xlsx workbook. Saved into
        /// the other family, the sheets are first carried into a new workbook of that family.
        /// </summary>
        public void SaveAs(string filename, FileFormat fileFormat)
        {
            bool openXml = fileFormat != FileFormat.Excel8;
            if (openXml != (book is XSSFWorkbook))
            {
                Npoi.IWorkbook target = openXml ? new XSSFWorkbook() : new HSSFWorkbook();
                foreach (Worksheet worksheet in worksheets)
                    worksheet.MoveTo(target);
                target.SetActiveSheet(book.ActiveSheetIndex);
                book = target;
            }
            if (book is XSSFWorkbook xssf)
                xssf.WorkbookType = fileFormat == FileFormat.OpenXMLWorkbookMacroEnabled ? XSSFWorkbookType.XLSM : XSSFWorkbookType.XLSX;

            Write(filename);
            FullName = Path.GetFullPath(filename);
        }

        public void Close()
        {
            if (Set.ActiveWorkbook == this)
                Set.ActiveWorkbook = null;
            book.Close();
        }

        private void Write(string filename)
        {
            using (FileStream file = File.Create(filename))
                book.Write(file, false);
        }
    }
}
