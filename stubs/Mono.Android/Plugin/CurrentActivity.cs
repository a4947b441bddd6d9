// Stands in for Plugin.CurrentActivity: the activity on screen and the application context, as the device knows them.
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;

namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Activity Activity { get; }
		Context AppContext { get; }
		void Init(Activity activity, Bundle bundle);
	}

	public static class CrossCurrentActivity
	{
		public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

		class CurrentActivityImplementation : ICurrentActivity
		{
			bool _Initialized;

			/// <summary>
			/// After Init, the activity the device shows last (the plugin follows the activity lifecycle).
			/// </summary>
			public Activity Activity => _Initialized ? DeviceHost.CurrentActivity : null;
			public Context AppContext => Application.Context;

			public void Init(Activity activity, Bundle bundle)
			{
				_Initialized = true;
			}
		}
	}
}
