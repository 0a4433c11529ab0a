// Stands in for SpreadsheetGear's WPF WorkbookView. Renderers are not rebuilt here, so it is a plain control
// that draws no cells: it holds the active workbook set and workbook, the lock and the active sheet's window
// info, and raises RangeSelectionChanged when a range is activated. See README.md.
using System;
using System.Threading;
using System.Windows.Controls;

namespace SpreadsheetGear.Windows.Controls
{
    public class RangeSelectionChangedEventArgs : EventArgs
    {
        internal RangeSelectionChangedEventArgs(IRange rangeSelection)
        {
            this.RangeSelection = rangeSelection;
        }

        public IRange RangeSelection { get; }
    }

    public class WorkbookView : Control
    {
        private readonly object viewLock = new object();
        private WorkbookSet workbookSet;

        public event EventHandler<RangeSelectionChangedEventArgs> RangeSelectionChanged;

        public IWorkbookSet ActiveWorkbookSet
        {
            get => workbookSet;
            set
            {
                workbookSet = (WorkbookSet)value;
                workbookSet.View = this;
            }
        }

        public IWorkbook ActiveWorkbook
        {
            get => workbookSet?.ActiveWorkbook;
            set
            {
                ActiveWorkbookSet = ((Workbook)value).Set;
                workbookSet.ActiveWorkbook = (Workbook)value;
            }
        }

        public IWorksheet ActiveWorksheet => (IWorksheet)ActiveWorkbook.ActiveSheet;
        public IWorksheetWindowInfo ActiveWorksheetWindowInfo => (IWorksheetWindowInfo)ActiveWorkbook.ActiveSheet;
        public IWorkbookWindowInfo ActiveWorkbookWindowInfo => (IWorkbookWindowInfo)ActiveWorkbook;

        /// <summary>
        /// The lock is the view's own and may be taken again by the thread that holds it.
        /// </summary>
        public void GetLock()
        {
            Monitor.Enter(viewLock);
        }

        public void ReleaseLock()
        {
            Monitor.Exit(viewLock);
        }

        /// <summary>
        /// Hands the view to WPF's own print dialog; without the dialog it prints to the default printer.
        /// </summary>
        public void Print(bool showDialog)
        {
            PrintDialog dialog = new PrintDialog();
            if (!showDialog || dialog.ShowDialog() == true)
                dialog.PrintVisual(this, ActiveWorkbook.Name);
        }

        internal void OnRangeSelectionChanged(IRange rangeSelection)
        {
            RangeSelectionChanged?.Invoke(this, new RangeSelectionChangedEventArgs(rangeSelection));
        }
    }
}
