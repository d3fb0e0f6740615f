/*
 * Sets up the Windows Mobile 6 Standard build: registering dependencies starts a cell event
 * manager and registers a hash provider and a presentation chooser that pairs each presenter type
 * with the form it shows. Exit disposes that manager before the base shell exits.
 */
using System;

using Evvador.AppShell;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;
using OpenNETCF;
using OpenNETCF.Reflection;
using Evvador.WindowsMobile6.Professional;

namespace Evvador.WindowsMobile6.Standard
{
	public class Shell : ApplicationShell
	{
		/// <summary>
		/// Set only in RegisterPlatformDependencies, so Exit expects that method to have run first;
		/// Exit disposes this field without checking for null.
		/// </summary>
		private CellEventManager m_cellEventManager = null;

		public override void RegisterPlatformDependencies(SimpleDependencyResolver resolver)
		{
			m_cellEventManager = new CellEventManager();
			m_cellEventManager.Initialize();
			resolver.Register<Interfaces.IHashProvider>(new Evvador.WindowsMobile.HashProvider());
			resolver.Register<IPresentationChooser>(GetPresentationChooser());
		}
		
		public override Interfaces.ICryptoProvider GetCryptoProvider()
		{
			return new WindowsMobile.CryptoProvider();
		}

		private static IPresentationChooser GetPresentationChooser()
		{
			IPresentationChooser ipc = new PresentationChooser();
			ipc.RegisterPresenter(typeof(MapScreenPresenter), typeof(MapScreen));
			ipc.RegisterPresenter(typeof(WizardScreenPresenter), typeof(WizardScreen));
			ipc.RegisterPresenter(typeof(GpsConfigScreenPresenter), typeof(GpsConfigScreen));
			ipc.RegisterPresenter(typeof(ServiceConfigScreenPresenter), typeof(ServiceConfigScreen));
			ipc.RegisterPresenter(typeof(FriendFinderScreenPresenter), typeof(FriendFinderScreen));
            ipc.RegisterPresenter(typeof(CommandConfigScreenPresenter), typeof(CommandConfigScreen));
			ipc.RegisterPresenter(typeof(AboutScreenPresenter), typeof(AboutScreen));
			return ipc;
		}

		protected override void Exit()
		{
			m_cellEventManager.Dispose();

			base.Exit();
		}

		public override VersionInfo GetAppVersion()
		{
			// The entry assembly's version is copied part by part into VersionInfo, in the order
			// Major, Minor, Build, Revision.
			System.Version version = Assembly2.GetEntryAssembly().GetName().Version;
			return new VersionInfo(version.Major, version.Minor, version.Build, version.Revision);
		}
	}
}
