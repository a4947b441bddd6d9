// Stands in for the renderers of Xamarin.Forms.Platform.Android: each Forms element shown gets the renderer the app
// exports for it ([assembly: ExportRenderer]), with its native view (EditText filters, TextView, ListView, SearchView).
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	interface IVisualElementRenderer
	{
		void SetElement(VisualElement element);
		TextView InputControl { get; }
	}

	/// <summary>
	/// The renderers of the elements under the loaded application.
	/// </summary>
	static class RendererTree
	{
		static readonly ConditionalWeakTable<Element, IVisualElementRenderer> _Renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
		static Context _Context;

		internal static void Attach(Application application, Context context)
		{
			_Context = context;
			Follow(application, true);
			application.ModalPushed += OnModalPushed;
			application.ModalPopped += OnModalPopped;
		}

		internal static void Detach(Application application)
		{
			Follow(application, false);
			application.ModalPushed -= OnModalPushed;
			application.ModalPopped -= OnModalPopped;
		}

		static void OnModalPushed(object sender, ModalPushedEventArgs e) => Follow(e.Modal, true);
		static void OnModalPopped(object sender, ModalPoppedEventArgs e) => Follow(e.Modal, false);

		/// <summary>
		/// Shows (or stops showing) an element tree: its elements get their renderers and count as on the platform, so
		/// that their alerts are sent.
		/// </summary>
		static void Follow(Element root, bool shown)
		{
			root.DescendantAdded -= OnDescendantAdded;
			root.DescendantRemoved -= OnDescendantRemoved;
			if (shown)
			{
				root.DescendantAdded += OnDescendantAdded;
				root.DescendantRemoved += OnDescendantRemoved;
			}
			foreach (var element in new[] { root }.Concat(((IElementController)root).Descendants()))
				Show(element, shown);
		}

		static void OnDescendantAdded(object sender, ElementEventArgs e) => Show(e.Element, true);
		static void OnDescendantRemoved(object sender, ElementEventArgs e) => Show(e.Element, false);

		static void Show(Element element, bool shown)
		{
			if (element is VisualElement visual)
				visual.IsPlatformEnabled = shown;
			if (shown)
				GetRenderer(element);
			else if (_Renderers.TryGetValue(element, out var renderer))
			{
				_Renderers.Remove(element);
				((global::Android.Views.View)renderer).DetachFromWindow();
			}
		}

		/// <summary>
		/// The element's renderer, made on first need from the registered renderer type; null when none is registered.
		/// </summary>
		internal static IVisualElementRenderer GetRenderer(Element element)
		{
			if (!(element is VisualElement visual))
				return null;
			if (_Renderers.TryGetValue(element, out var renderer))
				return renderer;
			var type = Registrar.Registered.GetHandlerType(element.GetType());
			if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
				return null;
			renderer = (IVisualElementRenderer)Activator.CreateInstance(type, _Context ?? global::Android.App.Application.Context);
			_Renderers.Add(element, renderer);
			renderer.SetElement(visual);
			return renderer;
		}

		internal static void TypeInto(InputView view, string text)
		{
			var control = GetRenderer(view)?.InputControl;
			if (control == null)
			{
				view.Text = text != null && text.Length > view.MaxLength ? text.Substring(0, view.MaxLength) : text;
				return;
			}
			control.RaiseFocusChange(true);
			control.Type(text);
			view.Text = control.Text;
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		protected VisualElementRenderer(Context context) : base(context)
		{
		}

		public TElement Element { get; private set; }

		internal virtual TextView InputControl => null;
		TextView IVisualElementRenderer.InputControl => InputControl;

		void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

		public void SetElement(TElement element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = element;
			if (element != null)
				element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		}

		/// <summary>
		/// Empty here; in Xamarin.Forms this method also raises the renderer's ElementChanged
		/// event, and this stub has no such event.
		/// </summary>
		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer(Context context) : base(context)
		{
		}

		public TNativeView Control { get; private set; }

		internal override TextView InputControl => (Control as SearchView)?.QueryField ?? Control as TextView;

		protected virtual TNativeView CreateNativeControl() => default(TNativeView);

		/// <summary>
		/// The native view; what is typed into it goes back to the element's Text.
		/// </summary>
		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
			var input = InputControl;
			if (input != null && Element is InputView)
				input.TextChanged += () => ((InputView)(object)Element).Text = input.Text;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
			// Here the base ViewRenderer builds the native control itself and keeps its text in
			// step with the element, so a renderer only overrides CreateNativeControl. In
			// Xamarin.Forms, each derived renderer, such as EntryRenderer, calls SetNativeControl
			// from its own OnElementChanged.
			if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control)
				SetNativeControl(control);
			UpdateText();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Text")
				UpdateText();
		}

		void UpdateText()
		{
			var text = (Element as InputView)?.Text ?? (Element as Label)?.Text ?? "";
			if (InputControl != null && InputControl.Text != text)
				InputControl.Text = text;
		}
	}

	public class FormsEditText : EditText
	{
		public FormsEditText(Context context) : base(context)
		{
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
	{
		public EntryRenderer(Context context) : base(context)
		{
		}

		protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
	}

	public class LabelRenderer : ViewRenderer<Label, TextView>
	{
		public LabelRenderer(Context context) : base(context)
		{
		}

		protected override TextView CreateNativeControl() => new TextView(Context);
	}

	public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
	{
		public SearchBarRenderer(Context context) : base(context)
		{
		}

		protected override SearchView CreateNativeControl() => new SearchView(Context);
	}

	public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
	{
		public ListViewRenderer(Context context) : base(context)
		{
		}

		protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);
	}
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	/// <summary>
	/// Carries out the navigation page's pushes and pops; a pop whose task gives false is cancelled.
	/// </summary>
	public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
	{
		public NavigationPageRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			if (e.OldElement != null)
			{
				((INavigationPageController)e.OldElement).PushRequested -= OnPushRequested;
				((INavigationPageController)e.OldElement).PopRequested -= OnPopRequested;
			}
			if (e.NewElement != null)
			{
				((INavigationPageController)e.NewElement).PushRequested += OnPushRequested;
				((INavigationPageController)e.NewElement).PopRequested += OnPopRequested;
			}
		}

		void OnPushRequested(object sender, NavigationRequestedEventArgs e) => e.Task = OnPushAsync(e.Page, e.Animated);
		void OnPopRequested(object sender, NavigationRequestedEventArgs e) => e.Task = OnPopViewAsync(e.Page, e.Animated);

		/// <summary>
		/// Here a push or pop finishes at once with true and touches no native view. In
		/// Xamarin.Forms the AppCompat renderer runs a fragment transaction, and its task completes
		/// only after that transaction.
		/// </summary>
		protected virtual Task<bool> OnPushAsync(Page view, bool animated) => Task.FromResult(true);
		protected virtual Task<bool> OnPopViewAsync(Page page, bool animated) => Task.FromResult(true);

		protected override void OnDetachedFromWindow()
		{
			if (Element != null)
				SetElement(null);
		}
	}
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
	/// <summary>
	/// Only named by an import of the app.
	/// </summary>
	public class ImageRenderer
	{
	}
}
