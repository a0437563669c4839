/*
 * Shows a splash panel inside the parent Shell window while the deployment checks run, and uses a
 * Windows Forms timer to drive the pieceReady wait handle in the shared SplashInfo. In wait mode
 * the timer first runs for initialDelay, then ShowSplash resets pieceReady and re-arms for
 * showDelay, and the next tick sets pieceReady; otherwise ShowSplash runs at once. Closing the
 * parent form also sets pieceReady, so waiters are released either way. The view is its own
 * DataContext, and its bound properties let the constructor move and recolour controls for one
 * white-label value.
 */
namespace Jalsafen.Client.Deployment.Application
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using Jalsafen.Client.Deployment.ClickOnce;
    using System.Windows.Media;


    public partial class SplashView : WindowView, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with the code that created the view; its initializedAsWait flag picks the timer
        /// path, and its pieceReady handle is reset and set here.
        /// </summary>
        SplashInfo info;
        /// <summary>
        /// Milliseconds before the splash phase starts when the view was created in wait mode.
        /// </summary>
        private const int  initialDelay = 2500;
        /// <summary>
        /// Milliseconds from ShowSplash until pieceReady is set, so in wait mode the handle is set
        /// about 2500 + 1000 = 3500 ms after construction.
        /// </summary>
        private const int  showDelay = 1000;
        /// <summary>
        /// A Windows Forms timer raises Tick through the UI thread's message loop. Its Tag marks
        /// the phase: null means the initial wait, and this view means the splash phase.
        /// </summary>
        private System.Windows.Forms.Timer splashTimer;
        
        private string m_VerficationText;
        private string m_Description;
        private string m_whiteLabel;
        /// <summary>
        /// Grid positions keep these defaults unless the white-label branch changes them through
        /// the layout properties below, which raise PropertyChanged on every set.
        /// </summary>
        private int m_txtMainGridRow;
        private int m_progressGridRow = 2;
        private int m_txtSubGridRow = 1;
        private int m_txtSubGridColumn;
        private int m_txtSubGridColumnSpan = 2;
        private Shell m_parentForm;
        private LoginUIConfiguration m_loginUIConfig;
               
        
        internal SplashView(Shell parentForm, SplashInfo info, string whiteLabel)
        {
            m_parentForm = parentForm;

            this.info = info;
            InitializeComponent();

            InitializeContent();

            // Assigned before DataContext is set below, so bindings read this value once the
            // context is assigned.
            UIConfiguration = LoginUIConfigurationManager.Instance.LoginConfiguration;
            m_parentForm.Closed += new EventHandler(ParentForm_Closed);

            parentForm.Title = Jalsafen.Client.Deployment.Application.Resources.GetString("UI_SplashTitle");
            parentForm.ResizeMode = ResizeMode.NoResize;

            splashTimer = new System.Windows.Forms.Timer();
            splashTimer.Tick += new EventHandler(SplashTimer_Tick);

            // Wait mode arms the longer interval with a null Tag, so the first tick calls
            // ShowSplash instead of setting pieceReady.
            if (info.initializedAsWait)
            {
                splashTimer.Interval = initialDelay;
                splashTimer.Tag = null;
                splashTimer.Enabled = true;
            }
            else
            {
                // Without wait mode the splash phase starts at once, and pieceReady is set after
                // showDelay.
                ShowSplash(parentForm);
            }
            
            this.DataContext = this;
            m_whiteLabel = whiteLabel;
            // ToUpper makes the match ignore case, so a lower-case value still takes this branch;
            // a null or empty value skips it.
            if (!string.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                if(m_parentForm != null)
                {
                    ImageSource imgSrc = Utilities.Bitmap2BitmapImage(WhiteLabelResources.GetImage("BgZenmebex") as System.Drawing.Bitmap);
                    if (imgSrc != null)
                    {
                        m_parentForm.Background = new ImageBrush(imgSrc);
                    }
                    
                    if(m_parentForm.imgLogo != null)
                    {
                        m_parentForm.imgLogo.Margin = new Thickness(5, 35, 5, 35);
                    }
                }

                if (splashViewGrid != null)
                {
                    if (progress != null)
                    {
                        // Going through the property rather than the field raises PropertyChanged,
                        // so bound rows move: the progress bar goes to row 0 and the main text to
                        // row 1.
                        ProgressGridRow = 0;
                        progress.VerticalAlignment = VerticalAlignment.Bottom;
                    }
                    if (txtMain != null)
                    {
                        TxtMainGridRow = 1;
                        txtMain.Foreground = new SolidColorBrush(Colors.White);
                    }
                    if (txtSub != null)
                    {
                        // Moves the sub text to row 3, column 0, spanning one column, instead of
                        // the defaults of row 1 spanning two columns.
                        TxtSubGridRow = 3;
                        TxtSubGridColumn = 0;
                        TxtSubGridColumnSpan = 1;
                        // Keeps the existing left, top and right margins and changes only the
                        // bottom to 1.
                        txtSub.Margin = new Thickness(txtSub.Margin.Left, txtSub.Margin.Top, txtSub.Margin.Right, 1);
                        txtSub.Foreground = new SolidColorBrush(Colors.White);
                    }
                    if (btnCancel != null)
                    {
                        btnCancel.Margin = new Thickness(btnCancel.Margin.Left, 1, btnCancel.Margin.Right, btnCancel.Margin.Bottom);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Releases anything waiting on pieceReady when the window closes before the timer has
        /// signalled, and disposes the timer so it neither shows the splash again nor resets the
        /// signal.
        /// </summary>
        void ParentForm_Closed(object sender, EventArgs e)
        {
            splashTimer.Dispose();
            info.pieceReady.Set(); 
        }

        private void InitializeContent()
        {

            VerficationText = "Verifying application requirements";
              Description = "This may take a few moments.";
        }

        void ShowSplash(Shell parentForm)
        {
            // Cleared so the info no longer reports wait mode once the splash phase has started.
            info.initializedAsWait = false;
            splashTimer.Interval = showDelay;
            // A non-null Tag tells the next tick to set pieceReady rather than call ShowSplash
            // again.
            splashTimer.Tag = this;
            splashTimer.Enabled = true;

            // Reset after arming, so waiters block until the showDelay tick or the parent form
            // closing sets it again.
            info.pieceReady.Reset();
        }
        
        void SplashTimer_Tick(object sender, EventArgs e)
        {
            // Disabling first makes each arming fire once; ShowSplash enables the timer again for
            // the second phase.
            if (splashTimer.Enabled == true)
            {
                splashTimer.Enabled = false;

                if (splashTimer.Tag != null)
                {
                    info.pieceReady.Set();
                }
                else
                {
                    ShowSplash(m_parentForm);
                }
            }
        }

        public string VerficationText
        {
            get { return m_VerficationText; }
            set
            {
                if (m_VerficationText != value)
                {
                    m_VerficationText = value;
                }

                // Raised even when the value is unchanged, unlike UIConfiguration below, which
                // raises only on a change.
                OnPropertyChanged("VerficationText");
            }
        }
        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                }

                OnPropertyChanged("Description");
            }
        }

        public LoginUIConfiguration UIConfiguration
        {
            get { return m_loginUIConfig; }
            set
            {
                if (m_loginUIConfig != value)
                {
                    m_loginUIConfig = value;
                    OnPropertyChanged("UIConfiguration");
                }
            }
        }

        #region Dynamic Layout Properties
        public int ProgressGridRow
        {
            get { return m_progressGridRow; }
            set { m_progressGridRow = value; OnPropertyChanged("ProgressGridRow"); }
        }
        public int TxtSubGridRow
        {
            get { return m_txtSubGridRow; }
            set { m_txtSubGridRow = value; OnPropertyChanged("TxtSubGridRow"); }
        }
        public int TxtSubGridColumn
        {
            get { return m_txtSubGridColumn; }
            set { m_txtSubGridColumn = value; OnPropertyChanged("TxtSubGridColumn"); }
        }
        public int TxtSubGridColumnSpan
        {
            get { return m_txtSubGridColumnSpan; }
            set { m_txtSubGridColumnSpan = value; OnPropertyChanged("TxtSubGridColumnSpan"); }
        }
        public int TxtMainGridRow
        {
            get { return m_txtMainGridRow; }
            set { m_txtMainGridRow = value; OnPropertyChanged("TxtMainGridRow"); }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));                
            }
        }
    }
}
