// Stands in for SpreadsheetGear's shapes: the pictures of an NPOI sheet's drawing. See README.md.
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Npoi = NPOI.SS.UserModel;

namespace SpreadsheetGear.Shapes
{
    /// <summary>
    /// Wraps the pictures of an NPOI sheet's drawing as shapes: a picture's outline can be shown or
    /// hidden, and selected pictures can be removed from their sheet's drawing.
    /// </summary>
    public interface IShapes
    {
        IShape AddPicture(string filename, double left, double top, double width, double height);
    }

    public interface IShape
    {
        ILineFormat Line { get; }
    }

    public interface ILineFormat
    {
        bool Visible { set; }
    }

    public interface IShapeRange
    {
        void Delete();
    }

    internal class Shape : IShape, ILineFormat
    {
        private readonly Npoi.IShape picture;

        internal Shape(Npoi.IShape picture)
        {
            this.picture = picture;
        }

        public ILineFormat Line => this;

        /// <summary>
        /// A visible line is a solid black outline.
        /// </summary>
        public bool Visible
        {
            set
            {
                picture.LineStyle = value ? Npoi.LineStyle.Solid : Npoi.LineStyle.None;
                picture.SetLineStyleColor(0, 0, 0);
            }
        }
    }

    internal class ShapeRange : IShapeRange
    {
        private readonly List<Npoi.IPicture> pictures;

        internal ShapeRange(List<Npoi.IPicture> pictures)
        {
            this.pictures = pictures;
        }

        public void Delete()
        {
            foreach (Npoi.IPicture picture in pictures)
            {
                if (picture is HSSFShape shape)
                    ((HSSFPatriarch)picture.Sheet.DrawingPatriarch).RemoveShape(shape);
                else
                    ((XSSFDrawing)picture.Sheet.DrawingPatriarch).GetCTDrawing().CellAnchors.Remove(((XSSFShape)picture).cellanchor);
            }
        }
    }
}
