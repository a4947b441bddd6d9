// Stands in for Xamarin.Forms.Platform.Android (Forms.Init, ExportRenderer, FormsAppCompatActivity): installs
// Xamarin.Forms' platform services on the stand-in's main thread and shows the application's dialogs on the device.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		static bool _Initialized;

		/// <summary>
		/// Installs the platform services (main thread, timers, named sizes, system resources) and registers the
		/// renderers the app exports.
		/// </summary>
		public static void Init(Context activity, Bundle bundle)
		{
			if (_Initialized)
				return;
			_Initialized = true;
			Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
			Device.Info = new Platform.Android.AndroidDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	using global::Android.App;

	class AndroidPlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => !DeviceHost.IsMainThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light, whatever theme the host uses.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);
		public Ticker CreateTicker() => new AndroidTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => GetMD5Hash(input);
		public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
		/// <summary>
		/// Every name gives Color.Default; no platform colour is looked up.
		/// </summary>
		public Color GetNamedColor(string name) => Color.Default;
		/// <summary>
		/// Throws NotSupportedException, where Xamarin.Forms on Android hands out an isolated
		/// storage store.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
		public void QuitApplication() => DeviceHost.Kill();

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			var response = await new HttpClient().GetAsync(uri, cancellationToken);
			return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
		}

		/// <summary>
		/// Font sizes in dp for the named sizes.
		/// </summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
			}
		}

		/// <summary>
		/// A native view measures its text: about half the font size per character, one line high.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text ?? "";
			// Made-up measure instead of the native view's: "Hello" asks 8 * 5 + 16 = 56 wide and
			// 40 high, each capped by its constraint.
			var size = new Size(Math.Min(widthConstraint, 8 * text.Length + 16), Math.Min(heightConstraint, 40));
			return new SizeRequest(size, size);
		}

		/// <summary>
		/// As a Handler's PostDelayed: the callback runs on the main thread, again while it returns true.
		/// </summary>
		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => DeviceHost.Post(() =>
			{
				if (callback())
					timer.Change(interval, Timeout.InfiniteTimeSpan);
				else
					timer.Dispose();
			}), null, interval, Timeout.InfiniteTimeSpan);
		}
	}

	class AndroidTicker : Ticker
	{
		Timer _Timer;

		/// <summary>
		/// Fires every 16 ms from a thread-pool timer posted to the main thread, not from the
		/// display's frame callback as on Android.
		/// </summary>
		protected override void EnableTimer() => _Timer = new Timer(_ => DeviceHost.Post(() => SendSignals()), null, 16, 16);
		protected override void DisableTimer() => _Timer?.Dispose();
	}

	class AndroidDeviceInfo : DeviceInfo
	{
		/// <summary>
		/// A fixed 1080 by 1920 screen at factor 2.625, so the scaled size is about 411 by 731,
		/// whatever the host window is.
		/// </summary>
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
		public override double ScalingFactor => 2.625;
	}

	class SystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	public class FormsAppCompatActivity : Activity
	{
		public static int ToolbarResource { get; set; }
		public static int TabLayoutResource { get; set; }

		Xamarin.Forms.Application _Application;

		/// <summary>
		/// Shows the application: its pages get their renderers, and its alerts, action sheets and prompts become
		/// dialogs on the device. Start follows, as after onCreate.
		/// </summary>
		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			_Application = application;
			Xamarin.Forms.Application.Current = application;
			DeviceHost.Application = application;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
				DeviceHost.ShowDialog(new DeviceDialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, c => a.SetResult(c == a.Accept))));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
				DeviceHost.ShowDialog(new DeviceDialog(a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }), c => a.SetResult(c))));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
				DeviceHost.ShowDialog(new DeviceDialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, c => a.SetResult(c == a.Accept ? a.InitialValue ?? "" : null), a.SetResult)));
			RendererTree.Attach(application, this);
			DeviceHost.Post(application.SendStart);
		}

		public override void OnBackPressed()
		{
			var modal = _Application?.MainPage?.Navigation.ModalStack.LastOrDefault();
			if (modal != null)
			{
				if (!modal.SendBackButtonPressed())
					_Application.MainPage.Navigation.PopModalAsync();
			}
			else if (_Application?.MainPage?.SendBackButtonPressed() != true)
				base.OnBackPressed();
		}

		protected internal override void OnDestroy()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			if (_Application != null)
				RendererTree.Detach(_Application);
			base.OnDestroy();
		}
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self)
		{
			return new global::Android.Graphics.Color(((int)(self.A * 255) << 24) | ((int)(self.R * 255) << 16) | ((int)(self.G * 255) << 8) | (int)(self.B * 255));
		}
	}
}
