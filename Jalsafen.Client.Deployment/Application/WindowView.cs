using System.Threading;
using System.Windows.Controls;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Base of every user interface piece that the Shell shows as its current view.
    /// </summary>
    public class WindowView : UserControl
    {
    }

    /// <summary>
    /// A view that reports a choice: it stores the result, then sets the modal event that the
    /// non-UI part waits on.
    /// </summary>
    public class ModalView : WindowView
    {
        #region Member Variables
        protected UserInterfaceModalResult _modalResult;
        protected ManualResetEvent _modalEvent;
        #endregion Member Variables

        #region Properties
        /// <summary>
        /// The result that the view stored before it set the modal event.
        /// </summary>
        public UserInterfaceModalResult ModalResult
        {
            get { return _modalResult; }
        }
        #endregion Properties
    }
}
