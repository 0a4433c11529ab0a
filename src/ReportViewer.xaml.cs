/*
 * A WPF user control that wraps a SpreadsheetGear workbook view and offers file, print, zoom,
 * cell, merge and picture operations on it. Nearly every operation takes the view's lock and
 * releases it in a finally block, so the lock is freed even when the work throws. Most operations
 * catch the exception and show its text in a message box, so their return and ref values keep
 * whatever they held before the failing step. Public methods take one-based sheet indexes and
 * subtract one before indexing Worksheets, while the private AddPicture expects a zero-based
 * index. Selection changes in the view go out through OnRangeSelectionChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using System.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Image = System.Drawing.Image;

namespace ZTReportNet
{
    public delegate void OnRangeSelectionChangedDelegate(string sRange, int nSheetIndex);

    public partial class ReportViewer : UserControl
    {
        /// <summary>
        /// Raised with the new selection's address and the active sheet's one-based index; it stays
        /// null until something subscribes, which the raiser checks.
        /// </summary>
        public event OnRangeSelectionChangedDelegate OnRangeSelectionChanged;

        public ReportViewer()
        {
            InitializeComponent();

            // Clears the view's ContextMenu property, so no menu from it opens on right-click.
            this.workbookView.ContextMenu = null;
        }

        public void CreateNew()
        {
            this.workbookView.GetLock();
            try
            {
                this.workbookView.ActiveWorkbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
                this.workbookView.ActiveWorkbookSet.Workbooks.Add();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void Open(string strPath)
        {
            // An empty path returns before the lock is taken.
            if (strPath.Length == 0)
                return;

            this.workbookView.GetLock();
            try
            {
                // If loading throws, the assignment never happens and the workbook that was active
                // stays in the view.
                this.workbookView.ActiveWorkbook = SpreadsheetGear.Factory.GetWorkbook(strPath);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void Close()
        {
            try
            {
                // The view is null-checked before locking, and the finally block checks it again,
                // so ReleaseLock is only called on a view that exists.
                if (this.workbookView != null)
                {
                    this.workbookView.GetLock();
                    if (this.workbookView.ActiveWorkbook != null)
                    {
                        this.workbookView.ActiveWorkbook.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                if (this.workbookView != null)
                {
                    this.workbookView.ReleaseLock();
                }
            }
        }

        public void SaveFile()
        {
            this.workbookView.GetLock();
            try
            {
                this.workbookView.ActiveWorkbook.Save();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void SaveAsFile(string strPath)
        {
            this.workbookView.GetLock();
            try
            {
                // The format follows the extension, compared case-insensitively: "Report.XLSX"
                // saves as Open XML and ".xlsm" as macro-enabled Open XML, while any other
                // extension, or none, saves as the binary Excel8 format.
                string strFileExt = System.IO.Path.GetExtension(strPath);
                if (string.Equals(strFileExt, ".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    this.workbookView.ActiveWorkbook.SaveAs(strPath, SpreadsheetGear.FileFormat.OpenXMLWorkbook);
                }
                else if (string.Equals(strFileExt, ".xlsm", StringComparison.OrdinalIgnoreCase))
                {
                    this.workbookView.ActiveWorkbook.SaveAs(strPath, SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);
                }
                else
                {
                    this.workbookView.ActiveWorkbook.SaveAs(strPath, SpreadsheetGear.FileFormat.Excel8);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Has no catch, so a failure reaches the caller once the lock is released.
        /// </summary>
        public void Zoom(int nPos)
        {
            this.workbookView.GetLock();
            try
            {
                SpreadsheetGear.IWorksheetWindowInfo windowInfo = workbookView.ActiveWorksheetWindowInfo;
                windowInfo.Zoom = nPos;
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void Print()
        {
            this.workbookView.GetLock();
            try
            {
                this.workbookView.Print(true);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Clears the contents of the selected range, then deletes any selected shapes. With no
        /// range selection it returns before touching shapes, and the finally block still releases
        /// the lock. Errors are not caught here and reach the caller.
        /// </summary>
        public void DeleteContent()
        {
            this.workbookView.GetLock();
            try
            {
                SpreadsheetGear.IWorksheetWindowInfo windowInfo = workbookView.ActiveWorksheetWindowInfo;
                if (windowInfo.RangeSelection == null)
                    return;

                windowInfo.RangeSelection.ClearContents();

                IShapeRange shapes = windowInfo.ShapeSelection;
                if (shapes == null)
                    return;
                shapes.Delete();
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// ExcelName and ExcelFullName read the active workbook without taking the lock, unlike the
        /// other operations.
        /// </summary>
        public string ExcelName()
        {
            return this.workbookView.ActiveWorkbook.Name;
        }

        public string ExcelFullName()
        {
            return this.workbookView.ActiveWorkbook.FullName;
        }

        public void GetSelectRange(ref int nSheetIndex, ref string strSheetName, ref string strRange)
        {
            this.workbookView.GetLock();
            try
            {
                // Index is zero-based, so one is added to match the one-based indexes the other
                // methods take.
                nSheetIndex = this.workbookView.ActiveWorkbook.ActiveSheet.Index + 1;
                strSheetName = this.workbookView.ActiveWorkbook.ActiveSheet.Name;

                SpreadsheetGear.IWorksheetWindowInfo windowInfo = workbookView.ActiveWorksheetWindowInfo;
                // Only the active cell's address is returned, so a multi-cell selection still
                // yields a single cell.
                strRange = windowInfo.ActiveCell.Address;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void SelectCellRange(int nSheetIndex, string strCellRange)
        {
            this.workbookView.GetLock();
            try
            {
                IWorksheet sheet = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex - 1];

                sheet.Cells[strCellRange].Activate();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Returns true when the cell is merged and writes the merge area's column count to cx and
        /// row count to cy: a cell inside B2:D3 gives cx 3 and cy 2. For an unmerged cell, or on
        /// error, cx and cy keep their incoming values.
        /// </summary>
        public bool GetMergeCellCount(int nSheetIndex, string strCell, ref int cx, ref int cy)
        {
            bool bMerge = false;
            this.workbookView.GetLock();
            try
            {
                IWorksheet sheet = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex - 1];
                bMerge = sheet.Cells[strCell].MergeCells;
                if (bMerge)
                {
                    IRange mr = sheet.Cells[strCell].MergeArea;
                    cx = mr.ColumnCount;
                    cy = mr.RowCount;
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }

            return bMerge;
        }

        public string GetData(int nSheetIndex, string strCell)
        {
            string str = "";
            this.workbookView.GetLock();
            try
            {
                IWorksheet sheet = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex - 1];
                object o = sheet.Cells[strCell].Value;
                // An empty cell gives an empty string, as does any failure caught below.
                str = (o == null) ? "" : o.ToString();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }

            return str;
        }

        public void FillData(int nSheetIndex, string strCell, string strValue)
        {
            this.workbookView.GetLock();
            try
            {
                IWorksheet sheet = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex - 1];
                // Select makes the target sheet active, so the written cell is on the sheet the
                // view shows.
                sheet.Select();

                sheet.Cells[strCell].Value = strValue;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void FillData(int nSheetIndex, string strCell, string strValue, int rValue, int gValue, int bValue)
        {
            this.workbookView.GetLock();
            try
            {
                IWorksheet sheet = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex - 1];
                sheet.Select();

                sheet.Cells[strCell].Value = strValue;
                sheet.Cells[strCell].Interior.Color = SpreadsheetGear.Color.FromArgb(rValue, gValue, bValue);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// The caller must already hold the view's lock, and nSheetIndex here is zero-based. The
        /// image file is opened only to read its pixel size for the aspect ratio and is disposed
        /// when the method ends. The shape itself is added from the file path.
        /// </summary>
        private void AddPicture(int nSheetIndex, string filename, IRange range)
        {
            using Image img = Image.FromFile(filename);

            IWorksheetWindowInfo windowInfo = workbookView.ActiveWorksheetWindowInfo;

            // For "$C$5" this gives (2, 5): the column is already zero-based, but the row is
            // one-based, hence the minus one below. Point positions come from the active sheet's
            // window info.
            System.Drawing.Point ptIndex = ExcelUtility.GetCellIndexPos(range.Address);

            double ptLeft = windowInfo.ColumnToPoints(ptIndex.X);
            double ptTop = windowInfo.RowToPoints(ptIndex.Y - 1);

            IRange imgRange;
            // A merged cell uses its whole merge area as the box, so the picture can span the
            // merged block from the cell's top-left corner.
            if (range.MergeCells)
            {
                imgRange = range.MergeArea;
            } else{
                imgRange = range;
            }

            imgRange.Borders.LineStyle = LineStyle.None;

            RectangleF rcBound = new RectangleF((float)ptLeft, (float)ptTop, (float)imgRange.Width, (float)imgRange.Height);

            RectangleF rcImage = new RectangleF(0, 0, img.Width, img.Height);
            // The pixel size is fitted into the box in points: a 400x200 image in a 100x40 box
            // takes factor 40/200 = 0.2, becomes 80x40 and is placed 10 points in from the left
            // edge.
            ExcelUtility.FitImage(ref rcImage, rcBound);

            IShape shp = workbookView.ActiveWorkbook.Worksheets[nSheetIndex].Shapes.AddPicture(filename, rcImage.X, rcImage.Y, rcImage.Width, rcImage.Height);
            shp.Line.Visible = true;

        }

        public void FillImageActiveCell(string strImagePath)
        {
            this.workbookView.GetLock();
            try
            {
                IWorksheetWindowInfo windowInfo = workbookView.ActiveWorksheetWindowInfo;
                // ActiveWorksheet.Index is already zero-based, so it is passed as is, whereas
                // FillImage subtracts one from its one-based argument.
                AddPicture(workbookView.ActiveWorksheet.Index, strImagePath, windowInfo.ActiveCell);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        public void FillImage(int nSheetIndex, string strCell, string filename)
        {
            this.workbookView.GetLock();
            try
            {
                IRange range = this.workbookView.ActiveWorkbook.Worksheets[nSheetIndex-1].Cells[strCell];
                AddPicture(nSheetIndex - 1, filename, range);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        private void workbookView_RangeSelectionChanged(object sender, SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e)
        {
            this.workbookView.GetLock();
            try
            {
                IWorkbookWindowInfo info = this.workbookView.ActiveWorkbookWindowInfo;
                // The address covers the whole new selection, unlike GetSelectRange, which reports
                // only the active cell. The sheet index is made one-based to match the public
                // methods. There is no catch, so an exception from a subscriber propagates after
                // the lock is released.
                IRange range = e.RangeSelection;

                if (this.OnRangeSelectionChanged != null)
                {
                    this.OnRangeSelectionChanged(range.Address, info.ActiveSheet.Index + 1);
                }
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

    }
}
