/*
 * Presents a chat with one contact: InitializeChat stores the contact and shows its name as the
 * screen caption, and each message-received chat event appends that message's info to the screen.
 */
using System;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;

namespace Evvador.Presenters
{
	public class ChatScreenPresenter : PresenterBase<IChatScreen>, IChatObserver, IChatScreenObserver, IDisposable
	{
		#region Fields
		private IPerson m_contact;
		#endregion

		#region Constructors
		public ChatScreenPresenter( IChatScreen screen ) : base( screen )
		{
		}
		#endregion

		#region Public methods
		public void InitializeChat( IPerson person )
		{
			m_contact = person;
			// Dereferences person, so InitializeChat needs a non-null contact.
			m_screen.Caption = m_contact.Name;
		}
		#endregion

		#region Observer methods
		public new void Dispose()
		{
		}

		public void Send()
		{
			if ( m_screen.Message.Length > 0 )
			{
			}
		}

		public void MessageReceived( object sender, ChatEventArgs e )
		{
			m_screen.Add( e.MessageInfo );
		}

		public void PresenceChanged( object sender, ChatEventArgs e )
		{
			//reserved for future use
		}

		public void RosterItemChanged( object sender, ChatEventArgs e )
		{
			//reserved for future use
		}
		#endregion
	}
}
