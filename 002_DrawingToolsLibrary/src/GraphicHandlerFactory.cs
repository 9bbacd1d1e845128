/*
 * Picks the WinForms handler when the flag is true and the WPF handler otherwise, passing the
 * container source to it unchanged.
 */
namespace DrawingToolsLibrary
{
    public static class GraphicHandlerFactory
    {
        public static IGraphicHandler CreateGraphicHandler(bool IsWinForms, object ContainerSource)
        {            
            if (IsWinForms)
            {
                return new WinFormsGraphicHandler(ContainerSource);
            }
            else
            {
                return new WPFGraphicHandler(ContainerSource);
            }
        }
    }
}
