/*
 * Declares the presenter contract, a variant typed to its view, and a menu state that enables
 * commands by CommandNames.
 */
namespace Evvador.Presenters.Interfaces
{
	public interface IPresenter
	{
		void ConfigureMenu(IMenuState state);

		void Initialize();

		IView View { get; }

		void Dispose();
	}

	public interface IPresenterBase<T> : IPresenter
		where T : IView
	{
		void Initialize();
		T View { get; }
	}

	public interface IMenuState
	{
		void Enable(params CommandNames[] names);
		bool IsEnabled(CommandNames name);
	}
}
