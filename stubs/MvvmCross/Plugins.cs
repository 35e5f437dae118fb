// Stand-in for MvvmCross 5's plugin loading, bootstrap actions and trace: only the members this app calls.
using System;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.Platform
{
    // The Setup runs every bootstrap class found in the app's assemblies.
    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public enum MvxTraceLevel { Error }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);
        void Trace(MvxTraceLevel level, string tag, string message);
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    // Loads the plugin (registers its services in Mvx) when the Setup runs the bootstrap.
    public class MvxPluginBootstrapAction<TPluginLoader> : IMvxBootstrapAction where TPluginLoader : IMvxPluginLoader, new()
    {
        public virtual void Run() => new TPluginLoader().EnsureLoaded();
    }
}
