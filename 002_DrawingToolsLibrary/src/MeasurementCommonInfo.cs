/*
 * What every tool and measurement of one view shares: the image manipulator, the graphic handler
 * with its container, the ultrasound regions and whether the view is Windows Forms. Measurements
 * take a copy when they are made.
 */
using System.Collections.Generic;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    public class MeasurementCommonInfo
    {
        public ImageManipulator iImageManipulator;
        public IGraphicHandler GraphicHandler;
        public IContainer iContainer;
        public bool IsWinForms;
        public List<USRegionView> iUSRegions;

        public MeasurementCommonInfo(ImageManipulator pImageManipulator, IGraphicHandler pGraphicHandler, bool pIsWinForms)
        {
            iImageManipulator = pImageManipulator;
            GraphicHandler = pGraphicHandler;
            iContainer = pGraphicHandler.iContainer;
            IsWinForms = pIsWinForms;
            iUSRegions = new List<USRegionView>();
        }

        public MeasurementCommonInfo(MeasurementCommonInfo other)
        {
            iImageManipulator = other.iImageManipulator;
            GraphicHandler = other.GraphicHandler;
            iContainer = other.iContainer;
            IsWinForms = other.IsWinForms;
            iUSRegions = other.iUSRegions;
        }
    }

    /// <summary>
    /// The analysis function of a tool and the identity of the image it draws on, stamped on each
    /// new measurement.
    /// </summary>
    public class ToolCurrentData
    {
        public DICOMViewerDAL.AnalysisFunction myAnalysisFunction;
        public string currentFilePath;
        public string currentPatientID;
        public string currentStudyUID;
        public string currentSeriesUID;
        public string currentSOPInstanceUID;
        public string currentSOPClassUID;
        public int currentFrameNo;

        public ToolCurrentData(DICOMViewerDAL.AnalysisFunction pAnalysisFunction)
        {
            myAnalysisFunction = pAnalysisFunction;
        }
    }

    public static class StaticRepository
    {
        public static int LineWidth = 1;
        public static int CatchingLineWidth = 8;
        public static int CatchingRectangleSize = 12;
        public static int NewMeasurementId;
    }
}
