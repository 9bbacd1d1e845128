/*
 * A text label as one untagged shape, placed with UpdatePosition and filled with UpdateText, both
 * empty at this level.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class LabelFigure : FigureBase
    {
        public LabelFigure(Color clr, List<IShape> listToAdd, IContainer pContainer)
        {
            _shapes.Add(CreateFigureLabel(clr, listToAdd, pContainer));
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point CenterPoint) { }

        public virtual void UpdateText(string value) { }
    }
}
