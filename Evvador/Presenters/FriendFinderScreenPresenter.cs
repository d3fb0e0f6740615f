using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Presenters.Interfaces;

namespace Evvador.Presenters
{
	/// <summary>
	/// Lists contacts filtered by name prefix and forwards commands, with the selected contact,
	/// through OnCommand.
	/// </summary>
	public class FriendFinderScreenPresenter : PresenterBase<IFriendFinderScreen>,
											   IFriendFinderScreenObserver, IContactObserver
	{
		#region Public events
		public event FriendCommandHandler OnCommand;
		#endregion

		#region Constructors
        public FriendFinderScreenPresenter( IFriendFinderScreen screen ) : base( screen )
		{
		}
		#endregion

		#region Public methods
        /// <summary>
        /// initializes the screen for binding.  MUST be called after constructor
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ContactFinder finder = new ContactFinder();
            // A finder with no criteria set lists all contacts.
            m_screen.Contacts = m_contactManager.FindContacts( finder );
        }
        #endregion

        #region FriendFinderScreenObserver methods
        public void Execute( FriendFinderCommands cmd )
		{
			// With no subscribers, commands are dropped.
			if ( OnCommand != null )
			{
                OnCommand( cmd, m_screen.SelectedContact );
			}
		}

		public void SelectedContactChanged()
		{
			//reserved for future use
		}

        /// <summary>
        /// fires when the name search criteria changes.  We hook into that criteria and populate our contacts accordingly.
        /// </summary>
        public void NameSearchChanged()
        {
            ContactFinder finder = new ContactFinder();
            // A fresh finder on every change means only the prefix filter applies.
            finder.NameStartsWith = m_screen.NameSearchText;
            m_screen.Contacts = m_contactManager.FindContacts( finder );
        }
        #endregion

        #region contact events
        public void ContactUpdated( object sender, ContactEventArgs e )
        {
        }
        #endregion
    }
}
