/*
 * Defines the view contracts that presenters drive. Each screen interface extends IView, adding
 * write-only properties the presenter pushes data through and readable properties it pulls the
 * user's choices from. Screens that can report input problems also extend IValidationView. The
 * file also declares the delegates and command enum passed between the friend-finder view and its
 * presenter.
 */
using System.Collections.Generic;
using System.IO;
using Evvador.Interfaces;

namespace Evvador.Presenters.Interfaces
{
	//view interfaces
	public interface IView
	{
		IPresenter Presenter { get; set; }
		string Title { get; set; }

		void Close();
		event ClosingHandler Closing;
		void Show();
		void ShowDialog();

		void ExceptionThrown(System.Exception ex);

		bool Visible { get; set; }
	}

	public interface IValidationView : IView
	{
		/// <summary>
		/// Write-only: the presenter assigns the whole list of messages for the view to show.
		/// </summary>
		List<string> ValidationErrors { set; }
	}

	public interface IPreferencesScreen : IView
	{
		IDictionary<string, string> MappingProviders { set; }
		string SelectedMappingProvider { get; }
	}

	/// <summary>
	/// ShowStep switches the displayed step using WizardSteps. The property groups below belong to
	/// the Gps, Services and Sms steps.
	/// </summary>
	public interface IWizardScreen : IValidationView, IView
	{
		IDictionary<string, string> MappingProviders { set; }
		string SelectedMappingProvider { get; set; }

		void ShowStep(WizardSteps step);

		//gps
		bool GpsEnabled { get; set; }
		string GpsSettings { set; }

		//services
		IEnumerable<IWebService> Services { set; }
		IWebService SelectedService { get; }
		IList<IWebService> CheckedServices { get; }

		//sms
		string Terms { set; }
		bool AcceptTerms { get; set; }
		bool EnableSmsInterceptor { get; set; }
		string SmsInterceptorPassphase { get; set; }
	}

	public interface IServiceConfigScreen : IValidationView, IView
	{
		IAuthenticationInfo AuthenticationInfo { get; set; }
		bool IsEnabled { get; set; }
		bool IsMandatory { set; } //mandatory services cannot be deactivated
		void SetAuthorizationStatus(bool authorized, string message);
		IEnumerable<IWebServiceCommandInfo> Commands { set; }
		IList<IWebServiceCommandInfo> CheckedCommands { get; }
		IWebServiceCommandInfo SelectedCommand { get; }
	}

	public interface IGpsConfigScreen : IValidationView, IView
	{
		void ClearDevices();
		void AddDevice(string name);
		void ChangeConfigMode(GpsMode mode);

		Dictionary<string, string> ComPorts { set; }
		Dictionary<string, string> BaudRates { set; }

		GpsMode Mode { get; set; }
		string SelectedDevice { get; set; }
		string ComPort { get; set; }
		string BaudRate { get; set; }
	}

	public interface IChatScreen : IView
	{
		void InitializeChat(IPerson contact);

		string Caption { set; }

		string Message { get; set; }

		void Add(IXmppMessageInfo message);
	}

	public interface IFriendFinderScreen : IView
	{
		IEnumerable<IPerson> Contacts { set; }
		event FriendSelectedHandler FriendSelected;

		IPerson SelectedContact { get; }
		string NameSearchText { get; set; }
	}

	public interface IAboutScreen : IView
	{
		string Version { set; }
		string About { set; }
	}

	public interface ICommandConfigScreen : IView
	{
		string CommandTitle { set; }
		string Uri { get; set; }
		System.TimeSpan ScheduleInterval { get; set; }
	}

	public interface IMapScreen : IView
	{
		void SetLocation(ILocation location);
		void AddNotification(string message, System.TimeSpan duration);
		void EnsureMapControls();
		bool MapInMapVisible { get; set; }
		IMapControlObserver MapPresenter { get; }
		int CurrentZoom { get; set; }
		IGpsSettings GpsSettings { set; }
	}

	public interface IMapControl : IView
	{
		void Initialize(int tileSize);

		int Width { get; set; }
		int Height { get; set; }

		string Copyright { set; }

		/// <summary>
		/// Tiles are identified by an int array of tile coordinates, the same form that
		/// IMapControlObserver.GetPositionOfCoordinateOnTile takes.
		/// </summary>
		void PrepareTile(int[] tileXY);
		void AddTile(MemoryStream imageStream, int[] tileXY);

		void AddOverlay(IOverlay overlay, int x, int y);

		void ZoomChanging(int level, double factor);
		void MapMoving(int x, int y);

		void OverlaysStarted();
		void OverlaysFinished();
	}

	/// <summary>
	/// Identifies the chosen friend by a string key rather than by an IPerson object.
	/// </summary>
	public delegate void FriendSelectedHandler(string key);

	/// <summary>
	/// None is the first member, so it is the default value of any FriendFinderCommands field that
	/// has not been set.
	/// </summary>
	public enum FriendFinderCommands
	{
		None,
		Track,
		Chat,
		Profile
	}

	/// <summary>
	/// Carries both the command and the person it targets. IFriendFinderScreenObserver.OnCommand
	/// uses this type.
	/// </summary>
	public delegate void FriendCommandHandler(FriendFinderCommands cmd, IPerson person);
}
