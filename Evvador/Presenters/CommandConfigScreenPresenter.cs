/*
 * Edits the URI and schedule interval of one web service command: setting CommandInfo copies the
 * command's values into the screen, Save writes the edited values back and closes the screen, and
 * Cancel closes without writing anything.
 */
using System;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;

namespace Evvador.Presenters
{
	public class CommandConfigScreenPresenter : PresenterBase<ICommandConfigScreen>, ICommandConfigScreenObserver
	{
		private IWebServiceCommandInfo m_commandInfo;

		public CommandConfigScreenPresenter( ICommandConfigScreen screen ) : base( screen ){}

		public IWebServiceCommandInfo CommandInfo
		{
			get { return m_commandInfo; }
			// Must be set before Save, which writes through m_commandInfo.
			set
			{
				m_commandInfo = value;
				// A service named A with type description B gives the title "A - B".
				m_screen.CommandTitle = string.Format("{0} - {1}", value.WebService.Name, value.TypeDescription);
				m_screen.Uri = value.Uri.ToString();
				m_screen.ScheduleInterval = value.ScheduleInterval;
			}
		}

		public void Save()
		{
			// An invalid URI text is shown to the user, nothing is written, and the screen stays
			// open.
			try
			{
				m_commandInfo.Uri = new Uri( m_screen.Uri );
			}
			catch( UriFormatException ex )
			{
				CatchException( ex );
				return;
			}
			m_commandInfo.ScheduleInterval = m_screen.ScheduleInterval;
			m_screen.Close();
		}

		public void Cancel()
		{
			m_screen.Close();
		}
	}
}
