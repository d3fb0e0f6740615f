using System;
using System.Windows.Forms;
using Evvador.Presenters.Interfaces;

namespace Evvador.Windows.Controls
{
    /// <summary>
    /// A base user control that all user controls of the project derive from.
    /// </summary>
    /// <typeparam name="T">
    /// The type parameter of the class.  
    /// This indicates that the Base user control class is <see langword="abstract"/>.
    /// </typeparam>
    public abstract class BaseControl<T> : UserControl, IDisposable, IView where T : class, IPresenter
    {
        #region Fields

        /// <summary>
        /// A protected presenter object that will be accessible by derived classes.
        /// </summary>
        protected T m_presenter;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="IPresenter"/> for this view.
        /// </summary>
        /// <value>An <see cref="IPresenter"/> object.</value>
        public IPresenter Presenter
        {
            get
            {
                return m_presenter;
            }
            set
            {
                // A value that is not a T leaves m_presenter null, and InitializePresenter still
                // runs.
                m_presenter = value as T;
                // Runs on every set, including repeated sets and null, so overrides must tolerate
                // both.
                this.InitializePresenter();
            }
        }

        #endregion

        #region Methods

        #region IDisposable Members

        /// <summary>
        /// Reached only through an IDisposable reference: disposes the presenter, if one is set,
        /// and then the control itself.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (m_presenter != null)
                m_presenter.Dispose();
            this.Dispose();
        }

        #endregion //IDisposable Members

        #region IView Members

        // Closing event handler
        public event ClosingHandler Closing;

        /// <summary>
        /// Initialize the presenter with the view and any other initialization.
        /// </summary>
        public virtual void InitializePresenter()
        {
        }

        /// <summary>
        /// Explicit IView members forward to the inherited Control members.
        /// </summary>
        void IView.Show() { this.Show(); }

        bool IView.Visible { get { return this.Visible; } set { this.Visible = value; } }

        private string m_title = "Evvador";
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// A control has no window of its own: closing hides it and tells the Closing subscribers.
        /// </summary>
        public void Close()
        {
            this.Hide();
            if (Closing != null)
            {
                Closing();
            }
        }

        public void ShowDialog()
        {
            this.Show();
        }

        public void ExceptionThrown(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        #endregion //IView Members

        #endregion //Methods
    }
}
