/*
 * Maps an ultrasound region from image pixels to screen pixels using the manipulator's start point
 * and relation, and keeps a second, larger rectangle for catching the mouse. The bounds are worked
 * out only in SetArea, so SetArea has to run again after the manipulator changes.
 */
using System;
using System.Drawing;
using DICOMIZERInterfaces;
using DICOMViewLibrary;


 namespace DrawingToolsLibrary
{
 
    public class USRegionView
    {
        private RectangleF _bounds;
        private RectangleF _boundsWithMargins;
        private ImageManipulator _ImageManipulator;
        private IUSRegion _reg;
        public RectangleF RegionPixelArea { get { return _bounds; } }
        public RectangleF RegionPixelAreaWithMargins { get { return _boundsWithMargins; } }
        public IUSRegion USRegion { get { return _reg; } }
        public USRegionView(IUSRegion reg, ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
            this._reg = reg;
            SetArea();
        }
        /// <summary>
        /// The region's position and size are scaled and rounded separately. With relation 0.5,
        /// start point (10, 20) and a region at (100, 40) sized 200×80, the start is (60, 40), the
        /// end is (160, 80), and the width and height are 100 and 40.
        /// </summary>
        public void SetArea()
        {
            Point start = new Point(_ImageManipulator.StartPoint.X + (int)
                                                                     Math.Round(_reg.RegionLocationValue.X *
                                                                             _ImageManipulator.CurrentRelation, 0),
                                                                         _ImageManipulator.StartPoint.Y +
                                                                         (int)
                                                                         Math.Round(
                                                                             _reg.RegionLocationValue.Y *
                                                                              _ImageManipulator.CurrentRelation, 0));
            Point end = new Point(start.X +
                                  (int)
                                  Math.Round(
                                      _reg.RegionLocationValue.Width * _ImageManipulator.CurrentRelation, 0),
                                  start.Y +
                                  (int)
                                  Math.Round(
                                      _reg.RegionLocationValue.Height * _ImageManipulator.CurrentRelation,
                                      0));
            int width = end.X - start.X;
            int height = end.Y - start.Y;
            int CatchingSize = StaticRepository.CatchingRectangleSize / 2;
            _bounds = new RectangleF(start.X, start.Y, width, height);
            // The margin rectangle starts half the catching size up and to the left of the region,
            // and its width and height grow by 20.
            _boundsWithMargins = new Rectangle(start.X - CatchingSize, start.Y - CatchingSize, width + 20, height + 20);
        
        }

    }
}
