/*
 * Base for graphic handlers: the constructor calls the virtual CreateContainer, which does nothing
 * here, so _container stays unset unless a derived handler assigns it before ClearAll is used.
 */
namespace DrawingToolsLibrary
{
    public class BaseGraphicHandler
    {
        protected IContainer _container;
        public IContainer iContainer
        {
            get { return _container; }
        }

        public BaseGraphicHandler(object ContainerSource)
        {
            CreateContainer(ContainerSource);
        }

        protected virtual void CreateContainer(object ContainerSource) { }


        public void ClearAll()
        {
            _container.ClearAll();
        }
    }
}
