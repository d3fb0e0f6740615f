/*
 * Declares the observer interfaces that presenters implement. Views call these methods when the
 * user acts, for example Save, Cancel or moving between wizard steps. Every one extends
 * IPresenter. IPresentationChooser maps presenter types to view types and hands out views by their
 * interface type.
 */
using Evvador.Interfaces;

namespace Evvador.Presenters.Interfaces
{
	public interface IServiceConfigScreenObserver : IPresenter
	{
		/// <summary>
		/// Read-write, so the service this presenter configures can be assigned from outside.
		/// </summary>
		IWebService WebService { get; set; }

		void Save();
		void Cancel();

		void Register();
		void ConfigureCommand();
		void CommandEnabledStateBeforeChange();
		void AuthorizeService();
	}

	public interface ICommandConfigScreenObserver : IPresenter
	{
		IWebServiceCommandInfo CommandInfo { get; set; }

		void Save();
		void Cancel();
	}

	public interface IPreferencesScreenObserver : IPresenter
	{
		void Save();
		void Cancel();
	}

	public interface IWizardScreenObserver : IPresenter
	{
		void MoveNext();
		void MovePrevious();
		void ServiceEnabledStateBeforeChange();
		void ConfigureGps();
		void ConfigureService();
	}

	public interface IGpsConfigScreenObserver : IPresenter
	{
		void DetectGpsDevices();
		void ConfigModeChanged();

		void Save();
		void Cancel();
	}

	public interface IMapScreenObserver : IPresenter
	{
		void ShowPreferences();
		void ShowAbout();
		void ShowContacts();
		void Exit();

		void EndTracking();
		void Track(ITrackable subject);

		void EnableGps(bool value);
	}

	public interface IChatScreenObserver : IPresenter
	{
		void InitializeChat(IPerson contact);
		void Send();
	}

	public interface IFriendFinderScreenObserver : IPresenter
	{
		event FriendCommandHandler OnCommand;

		void Execute(FriendFinderCommands cmd);
		void SelectedContactChanged();
		void NameSearchChanged();
	}

	public interface IMapControlObserver : IPresenter
	{
		event MapChangedEventHandler MapChanged;

		void Resize();
		/// <summary>
		/// Moves the map by a bearing and a distance in pixels rather than by x and y offsets.
		/// </summary>
		void Shift(int bearing, int pixelDistance);
		void SetZoom(int level);
		void EndTracking();
		void Track(ITrackable subject, int initialZoom);

		/// <summary>
		/// Tile coordinates use the int array form that IMapControl also uses.
		/// </summary>
		IPosition GetPositionOfCoordinateOnTile(int[] tileXY);
		int[] GetOffsetOfCoordinateFromOrigin(ICoordinate coordinate);

		void EnsureOverlays();

		int ScrollSize { set; }
	}

	public interface IPresentationChooser
	{
		void RegisterPresenter(System.Type presenterType, System.Type viewType);
		/// <summary>
		/// T must be a reference type that implements IView.
		/// </summary>
		T GetView<T>() where T : class, IView;
	}
}
