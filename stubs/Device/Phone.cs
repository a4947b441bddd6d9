// Start program standing in for the phone: boots the app as Android does and runs the user's commands (also used by the tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace StandIn
{
    public class Phone
    {
        readonly List<string> _Toasts = new List<string>();
        List<object> _Items = new List<object>();
        object _OpenPicker;
        int _IntentsSeen;

        public void Start(string dataFolder, IDictionary<string, string> extras)
        {
            DeviceHost.DataRoot = Path.GetFullPath(dataFolder);
            DeviceHost.ToastShown += t => { lock (_Toasts) _Toasts.Add(t); };
            DeviceHost.Boot(Assembly.Load("zenteNix.Droid"), extras ?? new Dictionary<string, string>());
            DeviceHost.WaitIdle(TimeSpan.FromSeconds(30));
        }

        public string Screen()
        {
            if (DeviceHost.Ended)
                return "(the app has ended)";
            var _Screen = new ScreenText();
            var _Text = new List<string> { DeviceHost.Invoke(() => _Screen.Render(DeviceHost.Application?.MainPage, _OpenPicker)) };
            _Items = _Screen.Items;
            foreach (DeviceDialog d in DeviceHost.Dialogs)
            {
                _Text.Add("--- dialog: " + d.Title + " ---");
                if (!string.IsNullOrEmpty(d.Message))
                    _Text.Add(d.Message);
                _Text.Add("choose: " + string.Join("  ", d.Choices.Select(c => "[" + c + "]")) + (d.TakesText ? "  or a text" : "") + (d.TakesDate ? "  a date yyyy-MM-dd" : ""));
            }
            if (DeviceHost.CameraPending)
                _Text.Add("--- camera is open: `camera FILE` (or `camera` to cancel)");
            if (DeviceHost.GalleryPending)
                _Text.Add("--- gallery is open: `gallery FILE…` (or `gallery` to cancel)");
            lock (_Toasts)
            {
                _Text.AddRange(_Toasts.Select(t => "toast: " + t));
                _Toasts.Clear();
            }
            var _Intents = DeviceHost.OutsideIntents;
            for (; _IntentsSeen < _Intents.Count; _IntentsSeen++)
                _Text.Add("opened outside the app: " + _Intents[_IntentsSeen].Action + " " + _Intents[_IntentsSeen].Data + " " + _Intents[_IntentsSeen].Type);
            if (DeviceHost.Notifications.Count > 0)
                _Text.Add("(" + DeviceHost.Notifications.Count + " notification(s): `notifications`)");
            return string.Join("\n", _Text);
        }

        public string Run(string command)
        {
            try
            {
                string _Note = Do(command.Trim());
                if (!DeviceHost.Ended)
                    DeviceHost.WaitIdle(TimeSpan.FromSeconds(10));
                return (_Note != null ? _Note + "\n" : "") + Screen();
            }
            catch (Exception e)
            {
                return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
            }
        }

        string Do(string command)
        {
            string[] _Words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string _Rest = _Words.Length > 1 ? _Words[1].Trim() : "";
            DeviceDialog _Dialog = DeviceHost.Dialogs.LastOrDefault();
            if (_Dialog != null && new[] { "tap", "type", "menu", "draw" }.Contains(_Words.FirstOrDefault()))
                return "(a dialog is open: choose TEXT, or back)";
            switch (_Words.FirstOrDefault())
            {
                case "screen":
                    return null;
                case "wait":
                    return DeviceHost.WaitIdle(TimeSpan.FromSeconds(_Rest == "" ? 120 : int.Parse(_Rest))) ? null : "(still busy)";
                case "tap":
                    // "tap N N …": quick taps one after the other, as a finger does them.
                    return DeviceHost.Invoke(() => _Rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => Tap(Item(n))).ToList().LastOrDefault());
                case "type":
                    string[] _Args = _Rest.Split(' ', 2);
                    return DeviceHost.Invoke(() => Type(Item(_Args[0]), _Args.Length > 1 ? _Args[1] : ""));
                case "choose":
                    return Choose(_Rest);
                case "back":
                    if (_Dialog?.Choices.Count > 0)
                        _Dialog.Choose(_Dialog.Choices.Last());
                    else
                        Back();
                    return null;
                case "menu":
                    return DeviceHost.Invoke(() =>
                    {
                        if (!(DeviceHost.Application?.MainPage is FlyoutPage _Flyout))
                            return "(no menu on this screen)";
                        _Flyout.IsPresented = !_Flyout.IsPresented;
                        return null;
                    });
                case "draw":
                    string[] _Stroke = _Rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var _Points = _Stroke.Skip(1).Select(p => p.Split(',')).Select(xy => new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture))).ToList();
                    return DeviceHost.Invoke(() =>
                    {
                        if (!(Item(_Stroke.FirstOrDefault()) is zenteNix.Components.PhotoEditor _Editor))
                            return "(cannot draw on that)";
                        if (!_Editor.IsEnabled)
                            return "(disabled)";
                        _Editor.AddStroke(_Points);
                        return null;
                    });
                case "network":
                    Xamarin.Essentials.Connectivity.NetworkAccess = _Rest == "off" ? Xamarin.Essentials.NetworkAccess.None : Xamarin.Essentials.NetworkAccess.Internet;
                    return null;
                case "location":
                    string[] _Position = _Rest.Split(',');
                    Xamarin.Essentials.Geolocation.Current = _Rest == "off" ? null : new Xamarin.Essentials.Location(double.Parse(_Position[0], CultureInfo.InvariantCulture), double.Parse(_Position[1], CultureInfo.InvariantCulture));
                    return null;
                case "notifications":
                    var _Shown = DeviceHost.Notifications;
                    return _Shown.Count == 0 ? "(no notifications)" : string.Join("\n", _Shown.Select((n, i) => "[" + (i + 1) + "] " + n.Title + " — " + n.Text + " (" + n.Channel + ", id " + n.Id + ")"));
                case "open-notification":
                    DeviceHost.OpenNotification(DeviceHost.Notifications[int.Parse(_Rest) - 1]);
                    return null;
                case "camera":
                    if (!DeviceHost.CameraPending)
                        return "(the camera is not open)";
                    DeviceHost.AnswerCamera(_Rest == "" ? null : Path.GetFullPath(_Rest));
                    return null;
                case "gallery":
                    if (!DeviceHost.GalleryPending)
                        return "(the gallery is not open)";
                    DeviceHost.AnswerGallery(_Rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToList());
                    return null;
                default:
                    return "commands: screen | tap N [N…] | type N TEXT | choose TEXT | back | menu | draw N x,y x,y… | network on|off | location LAT,LON|off | notifications | open-notification N | camera [FILE] | gallery [FILE…] | wait [SECONDS] | quit";
            }
        }

        object Item(string number)
        {
            if (!int.TryParse(number, out int n) || n < 1 || n > _Items.Count)
                throw new ArgumentException("no [" + number + "] on the screen");
            return _Items[n - 1];
        }

        string Tap(object item)
        {
            if (item is VisualElement _Visual && !ScreenText.Enabled(_Visual) || item is MenuItem _Menu && !_Menu.IsEnabled || item is ScreenText.Row _Disabled && (!_Disabled.Cell.IsEnabled || !ScreenText.Enabled(_Disabled.List)) || item is ScreenText.Tap _Off && !ScreenText.Enabled(_Off.Sender))
                return "(disabled)";
            switch (item)
            {
                case ToolbarItem ti:
                    ((IMenuItemController)ti).Activate();
                    break;
                case Button b:
                    ((IButtonController)b).SendClicked();
                    break;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    break;
                case CheckBox cb:
                    cb.IsChecked = !cb.IsChecked;
                    break;
                case Picker _:
                case DatePicker _:
                    // Unlike on a device, tapping a picker opens no dialog window. The picker is
                    // only remembered here, Screen lists its items, and then `choose` sets it or
                    // `back` drops it.
                    _OpenPicker = item;
                    break;
                case ScreenText.Tap t:
                    foreach (TapGestureRecognizer r in t.Recognizers)
                        r.SendTapped(t.Sender);
                    break;
                case ScreenText.Row r:
                    if (r.List.IsGroupingEnabled)
                        r.List.NotifyRowTapped(r.Group, r.Index, r.Cell);
                    else
                        r.List.NotifyRowTapped(r.Index, r.Cell);
                    break;
                case ScreenText.Tab t:
                    t.Pages.CurrentPage = t.Page;
                    break;
                default:
                    return "(to write into it: type N TEXT)";
            }
            return null;
        }

        string Type(object item, string text)
        {
            switch (item)
            {
                case InputView iv when ScreenText.Enabled(iv) && !iv.IsReadOnly:
                    DeviceHost.TypeInto(iv, text);
                    return null;
                // Unlike on a device, where a picker changes only through its opened list, typing
                // into a picker or date picker sets its value at once without opening it.
                case Picker _:
                case DatePicker _:
                    return Pick(item, text);
                default:
                    return "(cannot type into that)";
            }
        }

        string Choose(string text)
        {
            DeviceDialog _Dialog = DeviceHost.Dialogs.LastOrDefault();
            if (_Dialog == null)
                return _OpenPicker == null ? "(nothing to choose from)" : DeviceHost.Invoke(() => Pick(_OpenPicker, text));
            string _Choice = _Dialog.Choices.FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase));
            if (_Choice != null)
                _Dialog.Choose(_Choice);
            else if (_Dialog.TakesText || _Dialog.TakesDate)
                _Dialog.Enter(text);
            else
                return "(no such choice)";
            return null;
        }

        string Pick(object picker, string text)
        {
            if (picker is DatePicker _Date)
                _Date.Date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            else
            {
                var _Picker = (Picker)picker;
                int _Index = _Picker.Items.IndexOf(_Picker.Items.FirstOrDefault(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase)));
                if (_Index < 0)
                    return "(no such item)";
                _Picker.SelectedIndex = _Index;
            }
            _OpenPicker = null;
            return null;
        }

        /// The Android back button: cancels an open dialog (its last choice) or picker, closes the open drawer (the flyout, as
        /// DrawerLayout does before the activity sees the key), else the activity handles it.
        void Back()
        {
            if (_OpenPicker != null)
                _OpenPicker = null;
            else if (!DeviceHost.Invoke(CloseFlyout))
                DeviceHost.PressBack();
        }

        static bool CloseFlyout()
        {
            if (!(DeviceHost.Application?.MainPage is FlyoutPage _Flyout) || !_Flyout.IsPresented)
                return false;
            _Flyout.IsPresented = false;
            return true;
        }
    }
}
