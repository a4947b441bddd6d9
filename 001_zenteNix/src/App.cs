/*
 * Builds the application's shared resources and starts its interface. The constructor registers
 * the value converters and adds three named styles, for labels and for the entry. It then creates
 * the MainController singleton, hands it this App, builds the menu and shows the FlyoutPage as
 * MainPage. The first screen is built asynchronously by CreateMainPage. The constructor does not
 * wait for it and only attaches a handler that shows its failure as a toast.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Converters;
using zenteNix.ViewModels;

namespace zenteNix
{
    /// <summary>
    /// The application: holds the converters and styles the screens name, starts the
    /// controllers, and shows the menu and the first screen in a FlyoutPage.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            // Converters go into the application resources before any page exists, so bindings
            // that look them up there can find them once screens are built.
            Resources.AddOrGetConverters<OppositeConverter>();
            Resources.AddOrGetConverters<DateTimeFormatConverter>();
            Resources.AddOrGetConverters<IsNotNullConverter>();
            Resources.AddOrGetConverters<IsNotEmptyConverter>();
            Resources.AddOrGetConverters<ToUpperConverter>();
            Resources.AddOrGetConverters<ToStringConverter>();
            Resources.AddOrGetConverters<ValueConverter>();
            Resources.AddOrGetConverters<TimeConverter>();
            // Styles are stored under these keys and looked up by name, so a key renamed here no
            // longer matches the name it is fetched by.
            Resources.Add("TitleLabelBaseStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = 18.0 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                }
            });
            Resources.Add("DetailLabelBaseStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 16.0 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray }
                }
            });
            Resources.Add("NorsarixEntryBaseStyle", new Style(typeof(NorsarixEntry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = Entry.TextColorProperty, Value = Color.Black }
                }
            });

            // CreateInstance must run before Instance is read. The controller gets this App, and
            // FlyoutPage is set, before InitializeMenu and CreateMainPage run.
            MainController.CreateInstance();
            MainController.Instance.AppKept = this;
            FlyoutPage = new FlyoutPage();
            MainController.Instance.InitializeMenu();
            MainPage = FlyoutPage;
            MainPageCreated = MainController.Instance.CreateMainPage();
            // With OnlyOnFaulted the handler runs only when the task failed, so Exception is set.
            // It is an AggregateException, and InnerException is the first error it wraps.
            MainPageCreated.ContinueWith(task => task.Exception.InnerException.ShowToast(true), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Casts the running application to App; this is null before an application exists.
        /// </summary>
        public static new App Current => (App)Application.Current;

        /// <summary>
        /// The device's setup (connection data, settings); loaded or created by MainController.
        /// </summary>
        public static SetupViewModel Setup { get; set; }

        public FlyoutPage FlyoutPage { get; set; }

        /// <summary>The start page being shown; a page asked for at launch opens once it is done.</summary>
        public Task MainPageCreated { get; private set; }
    }
}
