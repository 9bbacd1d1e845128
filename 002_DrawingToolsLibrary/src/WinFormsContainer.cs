/*
 * Hosts measurement shapes on a PictureBox. A PowerPacks ShapeContainer that fills the box holds
 * the shapes, while labels are added as child controls of the PictureBox itself.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrawingToolsLibrary
{
        public class WinFormsContainer : IContainer 
        {
            public WinFormsContainer(PictureBox pPictureBox)
            {
                _shapeContainer = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
                _shapeContainer.Left = 0;
                _shapeContainer.Top = 0;
                _shapeContainer.Dock = DockStyle.Fill;
                pPictureBox.Controls.Add(_shapeContainer);
            }
            /// <summary>
            /// Children must be WinFormsShape: a set WinShape goes into the container at index 0 of
            /// its shape collection, and otherwise a set WinLabel is added to the PictureBox.
            /// </summary>
            public void AddChild(IShape child)
            {
                Microsoft.VisualBasic.PowerPacks.Shape sh = (child as WinFormsShape).WinShape;
                if (sh != null)
                {
                    _shapeContainer.Shapes.Add(sh);
                    _shapeContainer.Shapes.SetChildIndex(sh, 0);
                }
                else
                {
                    Label lbl = (child as WinFormsShape).WinLabel;
                    if (lbl != null)
                        ((_shapeContainer.Parent as PictureBox)).Controls.Add(lbl);
                }
            }
            public void RemoveChild(IShape child)
            {
                Microsoft.VisualBasic.PowerPacks.Shape sh = (child as WinFormsShape).WinShape;
                if (sh != null)
                    _shapeContainer.Shapes.Remove(sh);
                Label lbl = (child as WinFormsShape).WinLabel;
                if (lbl != null)
                    ((_shapeContainer.Parent as PictureBox)).Controls.Remove(lbl);
            }
            /// <summary>
            /// Clears every shape, then removes every Label on the PictureBox, including labels not
            /// added here, walking backwards because each removal shifts the indexes.
            /// </summary>
            public void ClearAll()
            {
                _shapeContainer.Shapes.Clear();
                Control.ControlCollection coll = (_shapeContainer.Parent as PictureBox).Controls;
                for(int i = coll.Count - 1; i >=0 ; i-- )
                {
                    if (coll[i] is Label)
                        coll.Remove(coll[i]);
                }
            }
            Microsoft.VisualBasic.PowerPacks.ShapeContainer _shapeContainer;
        }
    
}
