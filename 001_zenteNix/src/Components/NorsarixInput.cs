/*
 * Builds, for one property path on its binding context, a row of a bold title, an editor chosen
 * from the property's type and [Input] attribute, and an optional image. Any change of a bindable
 * property, of the binding context, or of the owning view model's IsEditable calls Build, which
 * reads the attribute, resolves the type, clears the row and creates new views. Editors bind to
 * Property on the binding context directly, while read-only labels go through this class's own
 * IValueConverter, whose Convert turns a value into display text. Tapping a list or date label
 * opens NorsarixInputListView or the platform date picker, and picked values are written back
 * through the same path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using solbeRel.DependencyServices;
using Xamarin.Forms;
using zenteNix.Controllers;
using zenteNix.Converters;
using zenteNix.Helpers;
using zenteNix.ViewModels;

namespace zenteNix.Components
{
    /// <summary>
    /// Labelled input of the property named by Property (a path) on its binding context. The
    /// editor follows the property's type and [Input] attribute: text, multi-line text, number,
    /// date (date picker), switch, or a value picked from a list (NorsarixInputListView). It
    /// shows the value as text when it cannot be edited.
    /// </summary>
    public class NorsarixInput : ContentView, IValueConverter
    {
        #region Properties

        /// <summary>
        /// Every property below rebuilds the whole row through Rebuild when its value changes, so
        /// setting several of them one after another builds several times.
        /// </summary>
        public static readonly BindableProperty PropertyProperty =
                BindableProperty.Create("Property", typeof(string), typeof(NorsarixInput), null, propertyChanged: Rebuild);

        public static readonly BindableProperty TitleProperty =
                BindableProperty.Create("Title", typeof(string), typeof(NorsarixInput), null, propertyChanged: Rebuild);

        public static readonly BindableProperty ImageSourceProperty =
                BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(NorsarixInput), null, propertyChanged: Rebuild);

        public static readonly BindableProperty IsRequiredProperty =
                BindableProperty.Create("IsRequired", typeof(bool), typeof(NorsarixInput), false, propertyChanged: Rebuild);

        public static readonly BindableProperty IsDeletableProperty =
                BindableProperty.Create("IsDeletable", typeof(bool), typeof(NorsarixInput), true, propertyChanged: Rebuild);

        public static readonly BindableProperty IsEditableProperty =
                BindableProperty.Create("IsEditable", typeof(bool), typeof(NorsarixInput), true, propertyChanged: Rebuild);

        public static readonly BindableProperty IsReadOnlyProperty =
                BindableProperty.Create("IsReadOnly", typeof(bool), typeof(NorsarixInput), false, propertyChanged: Rebuild);

        public static readonly BindableProperty KeyboardProperty =
                BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(NorsarixInput), Keyboard.Default, propertyChanged: Rebuild);

        /// <summary>
        /// Passed to NorsarixNumBox for numeric properties only; MaxDecimalNumber also sets its
        /// MaxLength.
        /// </summary>
        public static readonly BindableProperty MaxDecimalDigitsNumberProperty =
                BindableProperty.Create("MaxDecimalDigitsNumber", typeof(int), typeof(NorsarixInput), 0, propertyChanged: Rebuild);

        public static readonly BindableProperty MaxDecimalNumberProperty =
                BindableProperty.Create("MaxDecimalNumber", typeof(int), typeof(NorsarixInput), 0, propertyChanged: Rebuild);

        /// <summary>
        /// Used only by Convert for read-only and picked values, not by the text or number editors.
        /// </summary>
        public static readonly BindableProperty StringFormatProperty =
                BindableProperty.Create("StringFormat", typeof(string), typeof(NorsarixInput), null, propertyChanged: Rebuild);

        public string Property
        {
            set { SetValue(PropertyProperty, value); }
            get { return (string)GetValue(PropertyProperty); }
        }

        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        public ImageSource ImageSource
        {
            set { SetValue(ImageSourceProperty, value); }
            get { return (ImageSource)GetValue(ImageSourceProperty); }
        }

        public bool IsRequired
        {
            set { SetValue(IsRequiredProperty, value); }
            get { return (bool)GetValue(IsRequiredProperty); }
        }

        /// <summary>
        /// Whether a picked value or date can be cleared.
        /// </summary>
        public bool IsDeletable
        {
            set { SetValue(IsDeletableProperty, value); }
            get { return (bool)GetValue(IsDeletableProperty); }
        }

        public bool IsEditable
        {
            set { SetValue(IsEditableProperty, value); }
            get { return (bool)GetValue(IsEditableProperty); }
        }

        public bool IsReadOnly
        {
            set { SetValue(IsReadOnlyProperty, value); }
            get { return (bool)GetValue(IsReadOnlyProperty); }
        }

        public Keyboard Keyboard
        {
            set { SetValue(KeyboardProperty, value); }
            get { return (Keyboard)GetValue(KeyboardProperty); }
        }

        public int MaxDecimalDigitsNumber
        {
            set { SetValue(MaxDecimalDigitsNumberProperty, value); }
            get { return (int)GetValue(MaxDecimalDigitsNumberProperty); }
        }

        public int MaxDecimalNumber
        {
            set { SetValue(MaxDecimalNumberProperty, value); }
            get { return (int)GetValue(MaxDecimalNumberProperty); }
        }

        /// <summary>
        /// Display format without braces, e.g. "0:d".
        /// </summary>
        public string StringFormat
        {
            set { SetValue(StringFormatProperty, value); }
            get { return (string)GetValue(StringFormatProperty); }
        }

        /// <summary>
        /// Falls back to the attribute's title and then to the raw path, so a title shows whenever
        /// Property is set.
        /// </summary>
        internal string DisplayTitle => Title ?? _InputAtt?.Title ?? Property;

        /// <summary>
        /// Also true when the path cannot be read, since ReadValue then gives null.
        /// </summary>
        internal bool IsEmpty => string.IsNullOrWhiteSpace(ReadValue()?.ToString());

        #endregion

        /// <summary>
        /// Created once; Build clears and refills its children, and only its orientation changes
        /// between builds.
        /// </summary>
        private readonly StackLayout _Layout = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White, Padding = 5 };
        private InputAttribute _InputAtt;
        /// <summary>
        /// Declared type of the last property on the path, possibly Nullable&lt;T&gt;; whether a
        /// date can be cleared depends on it.
        /// </summary>
        private Type _PropertyType;
        /// <summary>
        /// Type the editor is chosen by: unwrapped from Nullable, overridden by the attribute, or
        /// taken from the current value.
        /// </summary>
        private Type _Type;
        /// <summary>
        /// Last built editor, or null when no type could be resolved; SetFocusToEntryOrOpenComboBox
        /// inspects it.
        /// </summary>
        private View _Editor;
        /// <summary>
        /// View model subscribed to for IsEditable changes, kept so the handler can be removed when
        /// the binding context changes.
        /// </summary>
        private BaseViewModel _Owner;

        public NorsarixInput()
        {
            Content = _Layout;
        }

        #region Building

        /// <summary>
        /// Shared propertyChanged callback of all bindable properties.
        /// </summary>
        private static void Rebuild(BindableObject bindable, object oldValue, object newValue)
        {
            ((NorsarixInput)bindable).Build();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handler comes off the old view model first, so an old context no longer triggers
            // rebuilds of this input.
            if (_Owner != null)
            {
                _Owner.PropertyChanged -= Owner_PropertyChanged;
            }
            // EditedViewModel is virtual, so a subclass may watch a different view model than the
            // binding context.
            _Owner = EditedViewModel;
            if (_Owner != null)
            {
                _Owner.PropertyChanged += Owner_PropertyChanged;
            }
            Build();
        }

        /// <summary>
        /// Only IsEditable matters here, since it changes CanEdit and so which editor Build
        /// creates.
        /// </summary>
        private void Owner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BaseViewModel.IsEditable))
            {
                Build();
            }
        }

        /// <summary>
        /// The [Input] attribute and the type of the edited property.
        /// </summary>
        protected virtual InputAttribute GetInputAttribute(out Type propertyType)
        {
            propertyType = null;
            // No attribute and no type when the context or path is missing or the path does not
            // resolve; Build then shows only the title.
            if (BindingContext == null || Property == null || !BindingContext.GetType().TryGetRuntimeSubProperties(Property, out List<PropertyInfo> properties))
            {
                return null;
            }
            // The last entry of the resolved list is the property edited, e.g. Branch for the path
            // "Contract.Branch".
            propertyType = properties.Last().PropertyType;
            return properties.Last().GetCustomAttribute<InputAttribute>();
        }

        /// <summary>
        /// The view model whose IsEditable allows editing.
        /// </summary>
        protected virtual BaseViewModel EditedViewModel => BindingContext as BaseViewModel;

        /// <summary>
        /// A null view model counts as editable; a false IsEditable on it or on this input, or
        /// IsReadOnly, locks the input.
        /// </summary>
        private bool CanEdit => IsEditable && !IsReadOnly && _Owner?.IsEditable != false;

        /// <summary>
        /// Reads _Type, so it is only evaluated after Build has set a type; a view model type
        /// counts as a list even without CheckingTableID or ListProperty.
        /// </summary>
        private bool IsList => _InputAtt?.CheckingTableID != null || _InputAtt?.ListProperty != null || typeof(BaseViewModel).GetTypeInfo().IsAssignableFrom(_Type.GetTypeInfo());

        private void Build()
        {
            _InputAtt = GetInputAttribute(out _PropertyType);
            // int? becomes int here, while _PropertyType keeps int? for the clear-button check.
            _Type = _PropertyType == null ? null : Nullable.GetUnderlyingType(_PropertyType) ?? _PropertyType;
            if (_InputAtt?.PropertyTypeName != null)
            {
                // E.g. PropertyTypeName "Decimal" gives System.Decimal; a name that does not
                // resolve leaves the previous type.
                _Type = Type.GetType("System." + _InputAtt.PropertyTypeName) ?? _Type;
            }
            // An object property takes the type of its current value, or string when there is
            // none, so the editor chosen can differ from one build to the next.
            if (_Type == typeof(object))
            {
                _Type = ReadValue()?.GetType() ?? typeof(string);
            }

            // ShowLabel or IsComment puts the editor under the title and makes text use a
            // multi-line editor.
            bool multiLine = _InputAtt != null && (_InputAtt.ShowLabel || _InputAtt.IsComment);
            _Layout.Orientation = multiLine ? StackOrientation.Vertical : StackOrientation.Horizontal;
            // Every build starts from an empty row, dropping the views of the previous build.
            _Layout.Children.Clear();
            // IsRequired only adds " *" to the title; nothing here blocks an empty value.
            var labelTitle = new Label { Text = IsRequired ? DisplayTitle + " *" : DisplayTitle, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, FontSize = 18, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            _Layout.Children.Add(labelTitle);
            _Editor = _Type == null ? null : CreateEditor(multiLine);
            if (_Editor != null)
            {
                _Layout.Children.Add(_Editor);
            }
            if (ImageSource != null)
            {
                _Layout.Children.Add(new Image { Source = ImageSource, HorizontalOptions = LayoutOptions.End, InputTransparent = true });
            }
        }

        private View CreateEditor(bool multiLine)
        {
            // Switches come first, so a bool always gets a switch, disabled rather than replaced
            // by text when editing is not allowed.
            if (_Type == typeof(bool))
            {
                var switchView = new Switch { IsEnabled = CanEdit, HorizontalOptions = LayoutOptions.End };
                switchView.SetBinding(Switch.IsToggledProperty, new Binding(Property, BindingMode.TwoWay));
                return switchView;
            }
            // A list without rows to pick from falls back to plain text, like any input that
            // cannot be edited.
            if (!CanEdit || (IsList && GetListViewModel() == null))
            {
                return CreateValueLabel(multiLine);
            }
            // Lists and dates are picked, not typed: the label shows "..." when empty and opens
            // the picker on tap.
            if (IsList || _Type == typeof(DateTime))
            {
                var value = CreateValueLabel(multiLine, "...");
                value.SetOnTappedAsync(IsList ? (Func<Task>)OpenList : OpenDatePicker);
                // A date whose declared type is not nullable cannot be cleared, since null could
                // not be written to it.
                if (!IsDeletable || (_Type == typeof(DateTime) && Nullable.GetUnderlyingType(_PropertyType) == null))
                {
                    return value;
                }
                var clear = new Label { Text = "✕", TextColor = Color.Gray, FontSize = 18, VerticalOptions = LayoutOptions.Center };
                // Writing null clears the value; the binding below hides the ✕ while the value is
                // null.
                clear.SetOnTapped(() => WriteValue(null));
                clear.SetBinding(IsVisibleProperty, new Binding(Property, BindingMode.OneWay, new IsNotNullConverter()));
                return new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { value, clear } };
            }
            if (_Type.IsNumeric())
            {
                // MaxLength counts the sign and the integer digits; the renderer adds the decimals.
                var numBox = new NorsarixNumBox { Keyboard = Keyboard.Numeric, MaxLength = MaxDecimalNumber > 0 ? MaxDecimalNumber + 1 : 20, MaxDecimalDigitsNumber = MaxDecimalDigitsNumber, MaxDecimalNumber = MaxDecimalNumber, XAlign = TextAlignment.End, TextColor = Color.FromHex("#3B5592"), HorizontalOptions = LayoutOptions.FillAndExpand };
                // The edited type is passed as the converter parameter of ValueConverter.
                numBox.SetBinding(Entry.TextProperty, new Binding(Property, BindingMode.TwoWay, new ValueConverter(), _Type));
                return numBox;
            }
            // Remaining types, strings among them, get a single-line entry, or an editor that
            // grows with its text when multi-line.
            InputView textView = multiLine ? new NorsarixEditor { AutoSize = EditorAutoSizeOption.TextChanges } : (InputView)new NorsarixEntry { XAlign = TextAlignment.End, HorizontalOptions = LayoutOptions.FillAndExpand };
            textView.Keyboard = Keyboard;
            textView.TextColor = Color.FromHex("#3B5592");
            textView.SetBinding(InputView.TextProperty, new Binding(Property, BindingMode.TwoWay));
            return textView;
        }

        /// <summary>
        /// The value as text; emptyText stands for no value.
        /// </summary>
        private Label CreateValueLabel(bool multiLine, string emptyText = "")
        {
            var label = new Label { TextColor = Color.FromHex("#3B5592"), FontSize = 18, VerticalOptions = LayoutOptions.Center, HorizontalOptions = multiLine ? LayoutOptions.Fill : LayoutOptions.End };
            // This input is the converter and emptyText its parameter, so Convert returns
            // emptyText for a null value or an unset DateTime.
            label.SetBinding(Label.TextProperty, new Binding(Property, BindingMode.OneWay, this, emptyText));
            return label;
        }

        #endregion

        #region Value

        private object ReadValue()
        {
            object value = null;
            // A null Property reads the empty path; a failed lookup leaves value null.
            BindingContext?.TryGetSubPropertyValue(Property ?? string.Empty, out value);
            return value;
        }

        private void WriteValue(object value)
        {
            // Used for picked rows and for clearing; editors write through their own two-way
            // bindings instead.
            BindingContext?.TrySetSubPropertyValue(Property, value);
        }

        /// <summary>
        /// Display text of a value: StringFormat, else the attribute's converter, else its
        /// DisplayMember, else its text; the parameter for no value.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // default(DateTime) counts as no value, so a non-nullable date that was never set
            // shows the empty text.
            if (value == null || (value is DateTime date && date == default(DateTime)))
            {
                return parameter;
            }
            if (StringFormat != null)
            {
                // StringFormat "0:d" becomes "{0:d}" and is applied with the binding's culture.
                return string.Format(culture, "{" + StringFormat + "}", value);
            }
            // ConverterType is the key of a converter in the application resources; a missing key
            // falls through to the next cases.
            if (_InputAtt?.ConverterType != null && Application.Current.Resources.TryGetValue(_InputAtt.ConverterType, out object converter))
            {
                return ((IValueConverter)converter).Convert(value, typeof(string), _InputAtt.ConverterParameter, culture);
            }
            // DisplayMember names the property of a picked view model to show, e.g. its Name.
            if (_InputAtt?.DisplayMember != null && value is BaseViewModel)
            {
                return value.GetPropertyValue(_InputAtt.DisplayMember)?.ToString();
            }
            if (value is DateTime dateTime)
            {
                // A date at midnight shows as a short date ("d"), any other time as a short date
                // and time ("g").
                return dateTime.ToString(dateTime.TimeOfDay == TimeSpan.Zero ? "d" : "g", culture);
            }
            // Other values use the invariant culture, e.g. 1.5 shows as "1.5" whatever the device
            // culture.
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every binding here that uses this converter is one-way, so text is never converted
            // back.
            throw new NotSupportedException();
        }

        #endregion

        #region Pickers

        /// <summary>
        /// The rows to pick from: the code table of the attribute, or the list view model its
        /// ListProperty names on the binding context.
        /// </summary>
        private BaseListViewModel GetListViewModel()
        {
            if (_InputAtt?.CheckingTableID != null)
            {
                // A CheckingTableID wins over ListProperty; the table is looked up by that id on
                // MainController.
                return MainController.Instance.CheckingTables[_InputAtt.CheckingTableID];
            }
            object list = null;
            if (_InputAtt?.ListProperty != null)
            {
                // ListProperty is a path on the binding context; anything found there that is not
                // a BaseListViewModel gives null.
                BindingContext?.TryGetSubPropertyValue(_InputAtt.ListProperty, out list);
            }
            return list as BaseListViewModel;
        }

        private async Task OpenList()
        {
            var listViewModel = GetListViewModel();
            // The input hands itself to the list view before it is shown.
            var listView = MainController.Instance.ViewController.PrepareContentView<NorsarixInputListView>(listViewModel);
            listView.NorsarixInput = this;
            // Picking an existing row pops the list (NorsarixInputListView.OnTapped); the value is
            // handed over here, before that.
            listView.ViewModelListView.ItemTapped += (sender, e) =>
            {
                // New rows are skipped, so only existing rows are written to the property.
                if (e.Item is BaseViewModel picked && !picked.IsNew)
                {
                    WriteValue(picked);
                }
            };
            await listView.Show();
        }

        private Task OpenDatePicker()
        {
            object owner = BindingContext;
            string name = Property;
            // For "Contract.OutDate" the owner becomes the Contract value and the name "OutDate",
            // so the dialog gets the object holding the date; a path without a dot keeps the
            // binding context as owner.
            int lastDot = Property.LastIndexOf('.');
            if (lastDot > 0)
            {
                BindingContext.TryGetSubPropertyValue(Property.Substring(0, lastDot), out owner);
                name = Property.Substring(lastDot + 1);
            }
            // Today is offered when no date is set; the returned task completes at once, not when
            // a date is picked.
            PlatformServices.Get<IDS_Tools>().ShowDatePickerDialog(ReadValue() as DateTime? ?? DateTime.Today, owner, name, DisplayTitle);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Puts the focus in a text editor, or opens the list or date picker of the input.
        /// </summary>
        public async Task SetFocusToEntryOrOpenComboBox()
        {
            // Text editors take the focus directly.
            if (_Editor is InputView inputView)
            {
                inputView.Focus();
            }
            else if (_Editor != null && _Type != typeof(bool) && CanEdit)
            {
                // Reached only for editable non-bool inputs with an editor, where IsList decides
                // between the list and the date picker; other types do nothing.
                if (IsList)
                {
                    await OpenList();
                }
                else if (_Type == typeof(DateTime))
                {
                    await OpenDatePicker();
                }
            }
        }

        #endregion
    }
}
