using System;
using Evvador.Presenters.Interfaces;
using Evvador.Interfaces;
using Evvador.Managers;

namespace Evvador.Presenters
{
    /// <exclude/>
    public abstract class PresenterBase<T> : IDisposable, IPresenterBase<T> where T : IView
    {
        #region Protected fields
        /// <summary>
        /// Logger instance for the entire presenter layer
        /// </summary>
        protected static ILogger m_logger = IoC.Resolve<ILogger>();
        /// <summary>
        /// View References
        /// </summary>
        protected readonly T m_screen;
        /// <summary>
        /// Config object refernce
        /// </summary>
        protected static IConfig Config;
        /// <summary>
        /// Application Configuration Publisher object reference
        /// </summary>
        protected IConfigEventPublisher m_configPublisher = IoC.Resolve<IConfigEventPublisher>();
        protected IPresentationChooser m_presentationChooser = IoC.Resolve<IPresentationChooser>();
        protected ILocationEngine m_locationEngine = IoC.Resolve<ILocationEngine>();
        protected ContactManager m_contactManager = IoC.Resolve<ContactManager>();
        protected GeoTagManager m_tagManager = IoC.Resolve<GeoTagManager>();
        protected IPublisher<IWebServiceScheduleObserver> m_webServicePublisher = IoC.Resolve<IPublisher<IWebServiceScheduleObserver>>();
        #endregion

        #region Constructors/Initialization
        /// <summary>
        /// Field initialisers run before this body, so the resolved services are ready here. Config
        /// is static, so each new presenter overwrites it for every presenter with its publisher's
        /// current config.
        /// </summary>
        public PresenterBase( T screen )
        {
            m_screen = screen;
            // The view gets its presenter before Config is refreshed, so view code run by this
            // assignment sees the previous Config value.
            m_screen.Presenter = this;
            Config = m_configPublisher.Config;
        }
        #endregion

        #region IPresenter implementation
        /// <summary>
        /// The explicit implementation hands back the typed view. The public View below returns the
        /// same instance as IView.
        /// </summary>
        T IPresenterBase<T>.View
        {
            get { return m_screen; }
        }

        public IView View
        {
            get { return m_screen; }
        }

        /// <summary>
        /// Initialize object
        /// </summary>
        public virtual void Initialize()
        {
            //reserved for future use
        }

        /// <summary>
        /// Clean up
        /// </summary>
        public virtual void Dispose()
        {
            //reserved for future use
        }
        #endregion

        /// <summary>
        /// Shows the view.
        /// </summary>
        /// <typeparam name="V">The type of view to retrieve and show.</typeparam>
        /// <returns>The view instance of the given type.</returns>
        /// <exception cref="ViewNotFoundException"><c>ViewNotFoundException</c> is thrown View could not be found.</exception>
        protected V ShowView<V>() where V : class, IView
        {
            // GetView throws ViewNotFoundException when no view of type V exists, so Show is never
            // reached on a null view.
            V retView = m_presentationChooser.GetView<V>();
            retView.Show();

            return retView;
        }

        /// <summary>
        /// Displays the exception to the view
        /// </summary>
        /// <param name="ex"></param>
        protected void CatchException( Exception ex )
        {
            // Errors go to this presenter's own view, not to any view opened through ShowView.
            m_screen.ExceptionThrown( ex );
        }

        /// <summary>
        /// virtual method left for the implmenting presenter to configure to the corresponding menu state
        /// </summary>
        /// <param name="state"></param>
        public virtual void ConfigureMenu( IMenuState state )
        {
            //reserved for future use
        }
    }
}
