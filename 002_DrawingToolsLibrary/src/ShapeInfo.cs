/*
 * Data put in the Tag of each line or rectangle: the owning tool, a description that
 * AngleMeasurement.MouseDownHandler matches to pick the dragged part, a colour, and a flag set
 * true.
 */
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class ShapeInfo
    {
        public UIToolInterface Tool;
        public string Description;
        public Color EnteredColor;
        public bool ShowHand;

        public ShapeInfo(string pDescription, UIToolInterface pTool, Color pEnteredColor)
        {
            Description = pDescription;
            EnteredColor = pEnteredColor;
            Tool = pTool;
            ShowHand = true;
        }
    }
}
