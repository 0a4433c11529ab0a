using System;
using System.Windows;

namespace ZTReportNet.Example
{
    /// <summary>
    /// A host of ReportViewer: it opens the workbook file named on the command line, or creates a new workbook,
    /// and shows the selected range and its 1-based sheet index in the window's title.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();
            ReportViewer viewer = new ReportViewer();
            Window window = new Window { Title = "ZTReportNet", Content = viewer };
            viewer.OnRangeSelectionChanged += (sRange, nSheetIndex) => window.Title = string.Format("ZTReportNet - {0} (sheet {1})", sRange, nSheetIndex);

            if (args.Length > 0)
                viewer.Open(args[0]);
            else
                viewer.CreateNew();

            app.Run(window);
        }
    }
}
