namespace Evvador.Presenters.Interfaces
{
	/// <summary>
	/// The about screen only shows texts, so its presenter takes no callbacks beyond IPresenter.
	/// </summary>
	public interface IAboutScreenObserver : IPresenter
	{
	}
}
