/*
 * Makes MvvmCross load its Json plugin during app setup.
 */
using MvvmCross.Platform.Plugins;

namespace PubgCompanion.Droid.Bootstrap
{
	public class JsonPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Json.PluginLoader>
	{
	}
}
