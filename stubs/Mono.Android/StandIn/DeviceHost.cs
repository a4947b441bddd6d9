// Stands in for the Android device itself: what the phone's OS does around the app (main looper, activity and service
// lifecycles, notification shade, dialogs on screen, camera and picker apps), on the desktop. The start program drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace StandIn
{
	/// <summary>
	/// The device itself: what the phone's OS does around the app, on the desktop.
	/// </summary>
	public static class DeviceHost
	{
		internal const string PackageName = "com.ralrevio.check";

		static readonly BlockingCollection<(Action Action, bool Always)> _Queue = new BlockingCollection<(Action, bool)>();
		static readonly MainLooperContext _Context = new MainLooperContext();
		static Thread _MainThread;
		static int _Busy, _Operations, _PendingStarts;
		static readonly List<Activity> _Activities = new List<Activity>();
		static readonly List<DeviceDialog> _Dialogs = new List<DeviceDialog>();
		static readonly List<Intent> _OutsideIntents = new List<Intent>();
		static readonly List<DeviceNotification> _Notifications = new List<DeviceNotification>();
		static readonly Dictionary<Type, Service> _Services = new Dictionary<Type, Service>();
		static TaskCompletionSource<string> _Camera;
		static TaskCompletionSource<IList<string>> _Gallery;
		static string _DataRoot, _BootedRoot;

		static DeviceHost()
		{
			Plugin.Toasts.ToastNotification.Showing += (type, text, duration) => ShowToast(text);
			// Essentials' permission requests are the system's permission dialog.
			Xamarin.Essentials.Permissions.Requested = permission =>
			{
				var answer = new TaskCompletionSource<Xamarin.Essentials.PermissionStatus>();
				ShowDialog(new DeviceDialog("Allow zenteNix to use the " + permission.Name.ToLowerInvariant() + "?", null, new[] { "Allow", "Don't allow" },
					c => answer.SetResult(c == "Allow" ? Xamarin.Essentials.PermissionStatus.Granted : Xamarin.Essentials.PermissionStatus.Denied)));
				return answer.Task;
			};
		}

		/// <summary>
		/// App folders (files, external storage) live under it; MyDocuments points at its files folder.
		/// </summary>
		public static string DataRoot
		{
			get { return _DataRoot; }
			set
			{
				_DataRoot = Path.GetFullPath(value);
				// Android's /data/data/<package>/files is what Environment.SpecialFolder.MyDocuments gives there.
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(_DataRoot, "files")).FullName);
			}
		}

		public static Xamarin.Forms.Application Application { get; internal set; }
		public static bool Ended { get; private set; }
		public static event Action<string> LogWritten;
		public static event Action<string> ToastShown;

		internal static Assembly App { get; private set; }
		internal static Activity CurrentActivity { get { lock (_Activities) return _Activities.LastOrDefault(); } }

		#region Main thread

		internal static bool IsMainThread => Thread.CurrentThread == _MainThread;

		static void EnsureMainThread()
		{
			lock (_Queue)
			{
				if (_MainThread != null)
					return;
				_MainThread = new Thread(() =>
				{
					SynchronizationContext.SetSynchronizationContext(_Context);
					foreach (var item in _Queue.GetConsumingEnumerable())
					{
						try
						{
							// Once the process is killed only the start program's own calls still run.
							if (!Ended || item.Always)
								item.Action();
						}
						catch (Exception ex)
						{
							// An exception nobody catches on the main thread kills the app on Android.
							Log("E/AndroidRuntime: FATAL EXCEPTION: main " + ex);
							Ended = true;
						}
						finally
						{
							Interlocked.Decrement(ref _Busy);
						}
					}
				}) { IsBackground = true, Name = "main" };
				_MainThread.Start();
			}
		}

		public static void Post(Action action)
		{
			Post(action, false);
		}

		static void Post(Action action, bool always)
		{
			EnsureMainThread();
			Interlocked.Increment(ref _Busy);
			_Queue.Add((action, always));
		}

		public static void Invoke(Action action)
		{
			Invoke<object>(() => { action(); return null; });
		}

		public static T Invoke<T>(Func<T> func)
		{
			if (IsMainThread)
				return func();
			var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(() =>
			{
				try { done.SetResult(func()); }
				catch (Exception ex) { done.SetException(ex); }
			}, true);
			return done.Task.GetAwaiter().GetResult();
		}

		/// <summary>
		/// Waits until, for 300 ms, the main queue stays empty, no HTTP request is under way, the thread pool has no
		/// queued or finishing work, and no async void handler of the app is still running unless the app waits for the
		/// user (a dialog, a popup page, the camera or the picker).
		/// </summary>
		public static bool WaitIdle(TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			var quietSince = DateTime.UtcNow;
			long completed = ThreadPool.CompletedWorkItemCount;
			while (DateTime.UtcNow < end)
			{
				Thread.Sleep(20);
				long now = ThreadPool.CompletedWorkItemCount;
				if (Ended)
					return true;
				bool waitsForUser = Dialogs.Count > 0 || CameraPending || GalleryPending || Application?.MainPage?.Navigation.ModalStack.Count > 0;
				if (Volatile.Read(ref _Busy) > 0 || (Volatile.Read(ref _Operations) > 0 && !waitsForUser) || Xamarin.Android.Net.AndroidMessageHandler.Requests > 0
					|| ThreadPool.PendingWorkItemCount > 0 || now != completed)
					quietSince = DateTime.UtcNow;
				else if (DateTime.UtcNow - quietSince >= TimeSpan.FromMilliseconds(300))
					return true;
				completed = now;
			}
			return false;
		}

		class MainLooperContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => DeviceHost.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
			public override void OperationStarted() => Interlocked.Increment(ref _Operations);
			public override void OperationCompleted() => Interlocked.Decrement(ref _Operations);
			public override SynchronizationContext CreateCopy() => this;
		}

		#endregion

		#region Activities

		/// <summary>
		/// Boots like Android: starts the [Activity(MainLauncher = true)] type of the app with the extras, and returns once
		/// the main thread has run the start.
		/// </summary>
		public static void Boot(Assembly app, IDictionary<string, string> extras)
		{
			if (_DataRoot == null)
				throw new InvalidOperationException("DeviceHost.DataRoot must be set before Boot");
			App = app;
			// A new process: what an earlier run left is gone (its activities stop listening to the app); the
			// notifications stay on the same device.
			foreach (var activity in Activities)
				Invoke(activity.OnDestroy);
			lock (_Activities) _Activities.Clear();
			lock (_Services) _Services.Clear();
			lock (_Dialogs) _Dialogs.Clear();
			if (_DataRoot != _BootedRoot)
				lock (_Notifications) _Notifications.Clear();
			_BootedRoot = _DataRoot;
			_Camera = null;
			_Gallery = null;
			Application = null;
			Ended = false;
			var intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(PackageName);
			foreach (var extra in extras ?? new Dictionary<string, string>())
				intent.PutExtra(extra.Key, extra.Value);
			Android.App.Application.Context.StartActivity(intent);
			while (Volatile.Read(ref _Busy) > 0)
				Thread.Sleep(10);
		}

		internal static Type LauncherType => App?.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

		internal static void StartActivity(Intent intent)
		{
			if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
			{
				Log("I/ActivityTaskManager: START {act=" + intent.Action + " dat=" + intent.Data + " typ=" + intent.Type + "} (outside the app)");
				lock (_OutsideIntents) _OutsideIntents.Add(intent);
				return;
			}
			Interlocked.Increment(ref _PendingStarts);
			Post(() =>
			{
				if ((intent.Flags & ActivityFlags.ClearTask) != 0)
					foreach (var old in Activities)
						old.Finish();
				var activity = (Activity)Activator.CreateInstance(intent.Component);
				activity.Intent = intent;
				lock (_Activities) _Activities.Add(activity);
				Interlocked.Decrement(ref _PendingStarts);
				activity.OnCreate(null);
			});
		}

		internal static void ActivityFinished(Activity activity)
		{
			lock (_Activities)
				if (!_Activities.Remove(activity))
					return;
			activity.OnDestroy();
			if (Activities.Count == 0 && Volatile.Read(ref _PendingStarts) == 0)
				Ended = true;
		}

		static List<Activity> Activities { get { lock (_Activities) return _Activities.ToList(); } }

		/// <summary>
		/// The Back key: the current activity handles it (Forms pages first), else it finishes.
		/// </summary>
		public static void PressBack()
		{
			Post(() => CurrentActivity?.OnBackPressed());
		}

		/// <summary>
		/// Process.KillProcess: nothing of the app runs any more.
		/// </summary>
		internal static void Kill()
		{
			Log("I/ActivityManager: Killing " + PackageName);
			Ended = true;
			lock (_Services) _Services.Clear();
			lock (_Notifications) _Notifications.RemoveAll(n => n.Owner is Service);
		}

		public static IReadOnlyList<Intent> OutsideIntents { get { lock (_OutsideIntents) return _OutsideIntents.ToList(); } }

		#endregion

		#region Services

		internal static void StartService(Intent intent)
		{
			Service service;
			bool created;
			lock (_Services)
			{
				created = !_Services.TryGetValue(intent.Component, out service);
				if (created)
					_Services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
			}
			Post(() =>
			{
				if (created)
					service.OnCreate();
				service.OnStartCommand(intent, 0, ++service.StartId);
			});
		}

		internal static bool StopService(Intent intent)
		{
			Service service;
			lock (_Services)
				if (_Services.TryGetValue(intent.Component, out service))
					_Services.Remove(intent.Component);
			if (service == null)
				return false;
			Post(() =>
			{
				service.OnDestroy();
				lock (_Notifications) _Notifications.RemoveAll(n => n.Owner == service);
			});
			return true;
		}

		public static IReadOnlyList<string> RunningServices
		{
			get { lock (_Services) return _Services.Keys.Select(t => t.GetCustomAttribute<ServiceAttribute>()?.Name ?? t.FullName).ToList(); }
		}

		#endregion

		#region Notifications

		public static IReadOnlyList<DeviceNotification> Notifications { get { lock (_Notifications) return _Notifications.ToList(); } }

		internal static void Notify(int id, Notification notification, object owner)
		{
			if (!NotificationManager.Channels.Contains(notification.ChannelId))
			{
				Log("E/NotificationService: No Channel found for pkg=" + PackageName + ", channelId=" + notification.ChannelId + ", id=" + id);
				return;
			}
			var shown = new DeviceNotification(id, notification, owner);
			lock (_Notifications)
			{
				_Notifications.RemoveAll(n => n.Id == id);
				_Notifications.Add(shown);
			}
		}

		internal static void CancelNotification(int? id)
		{
			lock (_Notifications) _Notifications.RemoveAll(n => (id == null || n.Id == id) && !(n.Owner is Service));
		}

		/// <summary>
		/// Tap: sends its PendingIntent; an auto-cancel notification goes away.
		/// </summary>
		public static void OpenNotification(DeviceNotification n)
		{
			if (n.Notification.AutoCancel)
				lock (_Notifications) _Notifications.Remove(n);
			n.Notification.ContentIntent?.Send();
		}

		#endregion

		#region Dialogs, toasts, camera and gallery

		public static IReadOnlyList<DeviceDialog> Dialogs { get { lock (_Dialogs) return _Dialogs.ToList(); } }

		internal static void ShowDialog(DeviceDialog dialog)
		{
			lock (_Dialogs) _Dialogs.Add(dialog);
		}

		internal static void CloseDialog(DeviceDialog dialog)
		{
			lock (_Dialogs) _Dialogs.Remove(dialog);
		}

		internal static void ShowToast(string text)
		{
			Log("I/Toast: " + text);
			ToastShown?.Invoke(text);
		}

		public static bool CameraPending => _Camera != null;
		public static bool GalleryPending => _Gallery != null;

		/// <summary>
		/// The camera app asked for by the app's media service; answered by AnswerCamera (null = cancelled).
		/// </summary>
		public static Task<string> RequestCamera()
		{
			_Camera = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			return _Camera.Task;
		}

		public static Task<IList<string>> RequestGallery()
		{
			_Gallery = new TaskCompletionSource<IList<string>>(TaskCreationOptions.RunContinuationsAsynchronously);
			return _Gallery.Task;
		}

		public static void AnswerCamera(string path)
		{
			var pending = Interlocked.Exchange(ref _Camera, null);
			pending?.SetResult(path);
		}

		public static void AnswerGallery(IList<string> paths)
		{
			var pending = Interlocked.Exchange(ref _Gallery, null);
			pending?.SetResult(paths ?? new List<string>());
		}

		#endregion

		internal static void Log(string line)
		{
			Console.Error.WriteLine(line);
			LogWritten?.Invoke(line);
		}

		/// <summary>
		/// Types text into an input view as a user does: the field is cleared, then each character goes through the
		/// native view's input filters (if its renderer has one); the element gets the resulting text.
		/// </summary>
		public static void TypeInto(Xamarin.Forms.InputView view, string text)
		{
			Invoke(() => Xamarin.Forms.Platform.Android.RendererTree.TypeInto(view, text));
		}
	}

	/// <summary>
	/// A dialog on screen that the user must answer.
	/// </summary>
	public class DeviceDialog
	{
		readonly Action<string> _OnChoice;
		readonly Action<string> _OnText;

		internal DeviceDialog(string title, string message, IEnumerable<string> choices, Action<string> onChoice, Action<string> onText = null, bool takesDate = false)
		{
			Title = title;
			Message = message;
			Choices = choices.Where(c => c != null).ToList();
			_OnChoice = onChoice;
			_OnText = onText;
			TakesText = onText != null && !takesDate;
			TakesDate = takesDate;
		}

		public string Title { get; }
		public string Message { get; internal set; }
		public IReadOnlyList<string> Choices { get; }
		public bool TakesText { get; }
		public bool TakesDate { get; }

		/// <summary>
		/// Answers with one of the choices and closes; the app's continuation runs on the main thread.
		/// </summary>
		public void Choose(string choice)
		{
			if (!Choices.Contains(choice))
				throw new ArgumentException("No such choice: " + choice);
			Answer(() => _OnChoice?.Invoke(choice));
		}

		/// <summary>
		/// Answers a prompt with text, a date picker with "yyyy-MM-dd", a time picker with "HH:mm", and closes.
		/// </summary>
		public void Enter(string text)
		{
			if (_OnText == null)
				throw new InvalidOperationException("This dialog takes no text");
			Answer(() => _OnText(text));
		}

		void Answer(Action action)
		{
			DeviceHost.CloseDialog(this);
			DeviceHost.Post(action);
		}
	}

	public class DeviceNotification
	{
		internal DeviceNotification(int id, Notification notification, object owner)
		{
			Id = id;
			Notification = notification;
			Owner = owner;
		}

		internal Notification Notification { get; }
		internal object Owner { get; }
		public int Id { get; }
		public string Title => Notification.Title;
		public string Text => Notification.Text;
		public string Channel => Notification.ChannelId;
	}
}
