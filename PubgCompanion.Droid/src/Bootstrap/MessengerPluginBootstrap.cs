/*
 * Makes MvvmCross load its Messenger plugin during app setup.
 */
using MvvmCross.Platform.Plugins;

namespace PubgCompanion.Droid.Bootstrap
{
	public class MessengerPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>
	{
	}
}
