/*
 * Returns the tool for a MeasurementTools value: Line, Density and Angle each build their own tool
 * from the shared info and the analysis function, and any other value gives null.
 */
using DICOMViewerDAL;


namespace DrawingToolsLibrary 
{
    public static class UIToolFactory 
    {
     

        public static UIToolInterface CreateUITool(MeasurementTools toolID, MeasurementCommonInfo MCI, AnalysisFunction pAnalysisFunction)
        {
            UIToolInterface ret = null;
            switch (toolID)
            {
                case MeasurementTools.Line:
                    ret = new LineTool(MCI, pAnalysisFunction);
                    break;

                case MeasurementTools.Density:
                    ret = new DensityTool(MCI, pAnalysisFunction ); 
                    break;

                case MeasurementTools.Angle:
                    ret = new AngleTool(MCI, pAnalysisFunction); 
                    break;

               
            }
            return ret;
        }
    }
}
