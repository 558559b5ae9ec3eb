// Stand-in for the vendor application framework's host (AppService.TSApplication, ITSApplication):
// before Startup it asks the program for its configuration (ITSApplication.InitConfig), keeps it in
// appConfig, hands unhandled UI exceptions to OnExceptionExitMessage, and builds the MEF container
// over the program's assembly and this one, from which IoC.Get<T>() answers.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;
using AppService.Core;

namespace AppService
{
    public interface ITSApplication
    {
        AppConfig InitConfig();
        void OnExceptionExitMessage(Exception ex);
    }

    public class TSApplication : Application
    {
        public static AppConfig appConfig
        {
            get { return AppConfig.Current; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ITSApplication host = this as ITSApplication;
            if (host != null)
            {
                AppConfig.Current = host.InitConfig();
                this.DispatcherUnhandledException += (sender, args) => host.OnExceptionExitMessage(args.Exception);
            }
            IoC.Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(Assembly.GetEntryAssembly()),
                new AssemblyCatalog(typeof(TSApplication).Assembly)));
            base.OnStartup(e);
        }
    }
}
