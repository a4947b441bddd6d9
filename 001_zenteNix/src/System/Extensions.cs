/*
 * Extension methods used across the app: reflection helpers that resolve dotted property paths and
 * then read, convert or write the values they reach; exception toasts with optional reporting;
 * UI-thread helpers for toolbar items and task continuations; runtime LINQ ordering and SQL
 * join-fragment builders; and a tab switcher that shows a waiting view before the chosen view.
 * TryGetRuntimeSubProperties underlies the path helpers. TryGetSubPropertyValue,
 * TryGetSubPropertyConvertedValue and TrySetSubPropertyValue first resolve the whole path with it,
 * then walk the resulting PropertyInfo list against a live object. The setter finishes through
 * SetPropertyValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;
using zenteNix.ViewModels;
using zenteNix.Views;
using Xamarin.Forms;
using solbeRel.iMobInsights;
using System.Reflection;
using solbeRel.DependencyServices;
using System.Xml.Linq;
using static zenteNix.Helpers.ToolsUI;
using System.Collections;
using Plugin.Toasts;

namespace System
{
    public static class Extensions
    {
        /// <summary>
        /// Resolves a dotted path such as "Order.Client.Name" one segment at a time, searching each
        /// segment on the type of the property found for the previous one. On a type derived from
        /// BaseListViewModel, a segment that is missing is looked up again on the first generic
        /// argument of its direct base type. Any segment still unresolved returns false with a null
        /// result. On success, result holds one PropertyInfo per segment, in path order.
        /// </summary>
        public static bool TryGetRuntimeSubProperties(this Type t, string propertyName, out List<PropertyInfo> result)
        {
            List<PropertyInfo> list = new List<PropertyInfo>();
            string[] segments = propertyName.Split('.');
            PropertyInfo propertyInfo = null;
            foreach (string segment in segments)
            {
                // From the second segment on, the type searched is the type of the property just
                // resolved, not the starting type.
                if (propertyInfo != null)
                {
                    t = propertyInfo.PropertyType;
                }
                propertyInfo = t.GetRuntimeProperty(segment);
                if (propertyInfo == null && t.GetTypeInfo().IsSubclassOf(typeof(BaseListViewModel)))
                {
                    t = t.GetTypeInfo().BaseType.GenericTypeArguments[0];
                    propertyInfo = t.GetRuntimeProperty(segment);
                }
                if (propertyInfo == null)
                {
                    result = null;
                    return false;
                }
                list.Add(propertyInfo);
            }
            result = list;
            return true;
        }

        /// <summary>
        /// Creates a new TViewModel and runs InitModel on it. It then gives its BaseModel a new
        /// dictionary built from the source model's GetInitValues entries, so the two models do not
        /// share one dictionary instance.
        /// </summary>
        public static TViewModel GetOrigin<TViewModel>(this TViewModel viewModel) where TViewModel : BaseViewModel, new()
        {
            TViewModel origin = new TViewModel();
            origin.InitModel();
            origin.BaseModel.SetInitValues(viewModel.BaseModel.GetInitValues().ToDictionary(item => item.Key, item => item.Value));
            return origin;
        }

        /// <summary>
        /// The message is written to the device debug log on the calling thread. The toast is built
        /// and shown on the UI thread for four seconds.
        /// </summary>
        public static void ShowToast(this Exception ex, bool sendToHockeyApp = true)
        {
            PlatformServices.Get<IDS_Tools>().DebugDeviceLogging(ex.Message);
            RunOnUiThread(delegate
            {
                IToastNotificator toastNotificator = PlatformServices.Get<IToastNotificator>();
                ToastNotificationType type;
                string description;
                // NorsarixException is shown as an info toast and never reported; every other
                // exception is an error and is reported unless sendToHockeyApp is false.
                if (ex is NorsarixException)
                {
                    type = ToastNotificationType.Info;
                    description = ex.Message;
                }
                else
                {
                    type = ToastNotificationType.Error;
                    if (sendToHockeyApp)
                    {
                        iMobInsightsClient.Report(ex);
                    }
                    description = ex.Message;
                }
                // An ObjectDisposedException is still logged and may be reported, but it gets no
                // toast.
                if (!(ex is ObjectDisposedException))
                {
                    toastNotificator.Notify(type, description, TimeSpan.FromSeconds(4.0));
                }
            });
        }

        /// <summary>
        /// Does nothing when the item is null, has no parent, or is not in its parent page's
        /// toolbar list. Otherwise the removal is awaited on the UI thread. The parent must be a
        /// Page, or the cast throws.
        /// </summary>
        public static async Task RemoveToolbarItem(this ToolbarItem t)
        {
            if (t?.Parent != null && ((Page)t.Parent).ToolbarItems.Contains(t))
            {
                await ToolsUI.RunOnUiThreadAsync(delegate
                {
                    ((Page)t.Parent).ToolbarItems.Remove(t);
                });
            }
        }

        /// <summary>
        /// Adds the item to the toolbar of the page already set as its Parent, without checking
        /// whether it is already listed there.
        /// </summary>
        public static async Task AddToolbarItem(this ToolbarItem t)
        {
            if (t != null && t.Parent != null)
            {
                await ToolsUI.RunOnUiThreadAsync(delegate
                {
                    ((Page)t.Parent).ToolbarItems.Add(t);
                });
            }
        }

        /// <summary>
        /// Returns the first length characters. A null input, or one no longer than length, comes
        /// back unchanged: "abcdef".Left(3) gives "abc" and "ab".Left(3) gives "ab". A negative
        /// length on a non-null input makes Substring throw.
        /// </summary>
        public static string Left(this string input, int length)
        {
            string result = input;
            if (input != null && input.Length > length)
            {
                result = input.Substring(0, length);
            }
            return result;
        }

        /// <summary>
        /// Same as AddRange but takes the items as params, e.g. list.AddParams(a, b, c) adds a,
        /// then b, then c.
        /// </summary>
        public static void AddParams<T>(this ICollection<T> list, params T[] items)
        {
            foreach (T item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Each of the four overloads schedules action on the ToolsUI.UIContext scheduler, whatever
        /// way t finished, faulted or cancelled included. The action receives the finished task and
        /// must inspect its status or result itself.
        /// </summary>
        public static Task<TResult2> ContinueWithUIContext<TResult1, TResult2>(this Task<TResult1> t, Func<Task<TResult1>, TResult2> action)
        {
            return t.ContinueWith((Task<TResult1> t2) => action(t2), ToolsUI.UIContext);
        }

        public static Task ContinueWithUIContext<TResult1>(this Task<TResult1> t, Action<Task<TResult1>> action)
        {
            return t.ContinueWith(delegate (Task<TResult1> t2)
            {
                action(t2);
            }, ToolsUI.UIContext);
        }

        /// <summary>
        /// These overloads take a non-generic Task. The first one passes the action's return value
        /// on as the continuation's result.
        /// </summary>
        public static Task<TResult2> ContinueWithUIContext<TResult2>(this Task t, Func<Task, TResult2> action)
        {
            return t.ContinueWith((Task t2) => action(t2), ToolsUI.UIContext);
        }

        public static Task ContinueWithUIContext(this Task t, Action<Task> action)
        {
            return t.ContinueWith(delegate (Task t2)
            {
                action(t2);
            }, ToolsUI.UIContext);
        }

        /// <summary>
        /// Merges groups by Key. A group whose key already exists gets the incoming items appended,
        /// while a new key adds the incoming group instance itself. Example: {A:[1]} merged with
        /// {A:[2], B:[3]} gives {A:[1,2], B:[3]}. Keys are compared with string ==, so the match is
        /// case-sensitive.
        /// </summary>
        public static void Merge<T>(this ObservableCollection<Group<string, T>> collection, IEnumerable<Group<string, T>> collection2)
        {
            foreach (Group<string, T> groupToAdd in collection2)
            {
                Group<string, T> group = collection.FirstOrDefault((Group<string, T> item) => item.Key == groupToAdd.Key);
                if (group == null)
                {
                    collection.Add(groupToAdd);
                    continue;
                }
                foreach (T i in groupToAdd)
                {
                    group.Add(i);
                }
            }
        }

        /// <summary>
        /// Reads one property by name, not a dotted path. An unknown name makes GetRuntimeProperty
        /// return null, and the GetValue call then throws.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            return obj.GetType().GetRuntimeProperty(propertyName).GetValue(obj);
        }

        public static bool TryGetSubPropertyValue<T>(this object obj, string propertyName, out T result)
        {
            bool found = TryGetSubPropertyValue(obj, propertyName, out object value);
            // A null value cast to a non-nullable value type T throws here, so this overload suits
            // reference or Nullable types when nulls can occur.
            result = (T)value;
            return found;
        }

        /// <summary>
        /// Walks the resolved path, replacing obj by each property's value. A null along the way
        /// stops the walk and returns true with a null result, e.g. "A.B" on an object whose A is
        /// null. A null obj also returns true with null, without resolving the path. Only an
        /// unresolvable path returns false.
        /// </summary>
        public static bool TryGetSubPropertyValue(this object obj, string propertyName, out object result)
        {
            if (obj != null)
            {
                if (obj.GetType().TryGetRuntimeSubProperties(propertyName, out List<PropertyInfo> properties))
                {
                    foreach (PropertyInfo item in properties)
                    {
                        obj = item.GetValue(obj);
                        if (obj == null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    result = null;
                    return false;
                }
            }
            result = obj;
            return true;
        }

        /// <summary>
        /// Walks the path like TryGetSubPropertyValue, but also remembers the InputAttribute and
        /// declared type of the last property read. When the walk ends on a non-null value whose
        /// property has an InputAttribute with a ConverterType, that converter is applied with the
        /// current culture.
        /// </summary>
        public static bool TryGetSubPropertyConvertedValue(this object obj, string propertyName, out object result)
        {
            InputAttribute inputAttribute = null;
            Type targetType = null;
            if (obj != null)
            {
                if (!obj.GetType().TryGetRuntimeSubProperties(propertyName, out List<PropertyInfo> properties))
                {
                    result = null;
                    return false;
                }
                foreach (PropertyInfo item in properties)
                {
                    obj = item.GetValue(obj);
                    inputAttribute = item.GetCustomAttribute<InputAttribute>();
                    targetType = item.PropertyType;
                    if (obj == null)
                    {
                        break;
                    }
                }
            }
            if (obj != null && inputAttribute != null && inputAttribute.ConverterType != null)
            {
                // ConverterType is used as the key into the application resources. The entry must
                // exist and implement IValueConverter, or the lookup or the cast throws.
                IValueConverter converter = (IValueConverter)Application.Current.Resources[inputAttribute.ConverterType];
                obj = converter.Convert(obj, targetType, inputAttribute.ConverterParameter, CultureInfo.CurrentCulture);
            }
            result = obj;
            return true;
        }

        /// <summary>
        /// Sets the value at the end of a dotted path. For several segments it reads down to the
        /// object that owns the last property, then sets that property by name. A one-segment path
        /// is set directly on obj. Returns false when the path does not resolve, an intermediate
        /// value is null, or the set throws. Any other exception gets context in its Data and is
        /// reported before false is returned.
        /// </summary>
        public static bool TrySetSubPropertyValue(this object obj, string propertyName, object value)
        {
            try
            {
                if (obj.GetType().TryGetRuntimeSubProperties(propertyName, out List<PropertyInfo> result))
                {
                    if (result.Count > 1)
                    {
                        // The walk stops at the second-to-last property: for "A.B.C" the loop
                        // reads A, then B, and breaks, leaving obj as the B instance that owns C.
                        PropertyInfo propertyInfo = result[result.Count() - 2];
                        foreach (PropertyInfo item in result)
                        {
                            obj = item.GetValue(obj);
                            if (obj == null)
                            {
                                return false;
                            }
                            if (item == propertyInfo)
                            {
                                break;
                            }
                        }
                        PropertyInfo property = result.LastOrDefault();
                        try
                        {
                            obj.SetPropertyValue(property.Name, value);
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        try
                        {
                            obj.SetPropertyValue(propertyName, value);
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Data.Add throws when a key is already present, so adding context is guarded on
                // its own. A failure there is reported separately, and the original exception is
                // still reported.
                try
                {
                    // By now obj may be an intermediate object of the path rather than the object
                    // the method was called on.
                    if (obj is CheckViewModel checkViewModel)
                    {
                        e.Data.Add("checkViewModel.GUID", checkViewModel.GUID);
                    }
                    else if (obj != null)
                    {
                        e.Data.Add("obj.GetType()", obj.GetType().Name);
                    }
                    else
                    {
                        e.Data.Add("obj", "NULL");
                    }
                    e.Data.Add("propertyName", propertyName);
                    if (value != null)
                    {
                        e.Data.Add("value", value.ToString());
                    }
                    else
                    {
                        e.Data.Add("value", "NULL");
                    }
                }
                catch (Exception e2)
                {
                    iMobInsightsClient.Report(e2);
                }
                iMobInsightsClient.Report(e);
                return false;
            }
        }

        public static T GetPropertyValue<T>(this object obj, string propertyName)
        {
            return (T)obj.GetType().GetRuntimeProperty(propertyName).GetValue(obj);
        }

        /// <summary>
        /// Throws when the named property does not exist. A value whose type cannot be assigned to
        /// the property type is first converted with Tools.ChangeType.
        /// </summary>
        public static void SetPropertyValue(this object obj, string propertyName, object value)
        {
            PropertyInfo runtimeProperty = obj.GetType().GetRuntimeProperty(propertyName);
            if (runtimeProperty == null)
            {
                throw new Exception("Update : Property " + propertyName + "  not found for model " + obj.GetType().Name);
            }
            if (value != null && !runtimeProperty.PropertyType.GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo()))
            {
                object convertedValue = Tools.ChangeType(value, runtimeProperty.PropertyType);
                runtimeProperty.SetValue(obj, convertedValue);
                return;
            }
            // A null is written only to reference-type or Nullable<T> properties. For a plain
            // value-type property a null is ignored and the property keeps its current value.
            bool isNullable = !runtimeProperty.PropertyType.GetTypeInfo().IsValueType || Nullable.GetUnderlyingType(runtimeProperty.PropertyType) != null;
            if (value != null || (value == null && isNullable))
            {
                runtimeProperty.SetValue(obj, value);
            }
        }

        /// <summary>
        /// Both overloads pass the page, view type and binding context to the main controller's
        /// view controller. This generic one casts the returned BaseView to TContentView.
        /// </summary>
        public static TContentView SetMasterView<TContentView>(this ContentPage p, object bindingContext) where TContentView : BaseView, new()
        {
            return (TContentView)MainController.Instance.ViewController.SetMasterView(p, typeof(TContentView), bindingContext);
        }

        public static BaseView SetMasterView(this ContentPage p, Type viewType, object bindingContext)
        {
            return MainController.Instance.ViewController.SetMasterView(p, viewType, bindingContext);
        }

        /// <summary>
        /// Builds Queryable.OrderBy or OrderByDescending(source, p =&gt; p.orderByProperty) as an
        /// expression tree and lets the source's provider create the query, so the sort key is
        /// chosen at runtime. orderByProperty must name a single property of TEntity. A dotted path
        /// or unknown name leaves runtimeProperty null, and building the expression then fails.
        /// </summary>
        public static IQueryable<TEntity> OrderBy<TEntity>(this IQueryable<TEntity> source, string orderByProperty, bool desc)
        {
            string methodName = desc ? "OrderByDescending" : "OrderBy";
            Type entityType = typeof(TEntity);
            PropertyInfo runtimeProperty = entityType.GetRuntimeProperty(orderByProperty);
            System.Linq.Expressions.ParameterExpression parameterExpression = System.Linq.Expressions.Expression.Parameter(entityType, "p");
            System.Linq.Expressions.LambdaExpression keySelector = System.Linq.Expressions.Expression.Lambda(System.Linq.Expressions.Expression.MakeMemberAccess(parameterExpression, runtimeProperty), parameterExpression);
            // The two type arguments fill OrderBy<TSource, TKey>, with the key type taken from the
            // property so value-type keys are not boxed. The key selector is quoted because
            // Queryable methods take it as an expression.
            System.Linq.Expressions.MethodCallExpression orderByCall = System.Linq.Expressions.Expression.Call(typeof(Queryable), methodName, new Type[2]
            {
                entityType,
                runtimeProperty.PropertyType
            }, source.Expression, System.Linq.Expressions.Expression.Quote(keySelector));
            return source.Provider.CreateQuery<TEntity>(orderByCall);
        }

        /// <summary>
        /// Builds x =&gt; (object)x.propertyName for T. The Convert boxes value-type properties so
        /// any property fits Func&lt;T, object&gt;.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<T, object>> ToLambda<T>(string propertyName)
        {
            System.Linq.Expressions.ParameterExpression parameterExpression = System.Linq.Expressions.Expression.Parameter(typeof(T));
            return System.Linq.Expressions.Expression.Lambda<Func<T, object>>(System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.Property(parameterExpression, propertyName), typeof(object)), parameterExpression);
        }

        /// <summary>
        /// Adds a LEFT JOIN on agr_tab aliased checkingTableName, matching atab_code to
        /// modelName.fieldName, with atab_nom left as a ? parameter for the caller to bind. E.g.
        /// ("t1", "cli", "cat") adds " LEFT JOIN agr_tab t1 ON t1.atab_nom = ? AND cli.cat =
        /// t1.atab_code". Returns false when that exact fragment is already in the set.
        /// </summary>
        public static bool AddLeftJoinAgrTab(this HashSet<string> fromJoinList, string checkingTableName, string modelName, string fieldName)
        {
            return fromJoinList.Add($" LEFT JOIN agr_tab {checkingTableName} ON {checkingTableName}.atab_nom = ? AND {modelName}.{fieldName} = {checkingTableName}.atab_code");
        }

        /// <summary>
        /// The ON clause uses each alias when given and falls back to the table name when it is
        /// null. The table part always writes aliasLeft, which is empty when null. E.g. ("ord",
        /// "o", "cli_id", "cli", null, "id") adds " LEFT JOIN ord o ON o.cli_id  = cli.id".
        /// </summary>
        public static bool AddLeftJoin(this HashSet<string> fromJoinList, string modelNameLeft, string aliasLeft, string fieldNameLeft, string modelNameRight, string aliasRight, string fieldNameRight)
        {
            return fromJoinList.Add($" LEFT JOIN {modelNameLeft} {aliasLeft} ON {aliasLeft ?? modelNameLeft}.{fieldNameLeft}  = {aliasRight ?? modelNameRight}.{fieldNameRight}");
        }

        /// <summary>
        /// Switches the content of display to viewToDisplay in two steps. Right away it pops the
        /// first BaseView child, puts a full-size WaitingView in row 0 and recolors the tab
        /// buttons. A thread-pool task then queues the swap from the waiting view to viewToDisplay
        /// on the UI thread. A tap whose view is already shown does nothing.
        /// </summary>
        public static void ClickOnTabbedButton(this StackLayout tabbedPage, Grid display, StackLayout clickedStackLayout, BaseView viewToDisplay)
        {
            if (!display.Children.Contains(viewToDisplay))
            {
                if (display.Children.FirstOrDefault((View c) => c is BaseView) is BaseView baseView)
                {
                    baseView.RaisePopping();
                    display.Children.Remove(baseView);
                    baseView.RaisePopped();
                }
                WaitingView waitingView = new WaitingView
                {
                    BindingContext = new DefaultViewModel()
                };
                waitingView.HorizontalOptions = LayoutOptions.FillAndExpand;
                waitingView.VerticalOptions = LayoutOptions.FillAndExpand;
                waitingView.RaisePushing();
                display.Children.Add(waitingView);
                Grid.SetRow(waitingView, 0);
                waitingView.RaisePushed();
                // Enabled buttons get the selected background when they were tapped and the normal
                // one otherwise. Disabled ones turn grey, and children that are not StackLayouts
                // are left as they are.
                foreach (View child in tabbedPage.Children)
                {
                    if (child is StackLayout stackLayout)
                    {
                        if (stackLayout.IsEnabled)
                        {
                            if (stackLayout == clickedStackLayout)
                            {
                                stackLayout.BackgroundColor = Colors.Instance.Button_Background_Selected;
                            }
                            else
                            {
                                stackLayout.BackgroundColor = Colors.Instance.Button_Background;
                            }
                        }
                        else
                        {
                            stackLayout.BackgroundColor = Color.Gray;
                        }
                    }
                }
                // The swap runs after this method has returned and the waiting view is in place.
                // The UI-thread task is not awaited.
                Task.Run(delegate
                {
                    ToolsUI.RunOnUiThreadAsync(delegate
                    {
                        // A later tap removed this waiting view and queued its own swap.
                        if (!display.Children.Contains(waitingView))
                        {
                            return;
                        }
                        if (waitingView != null)
                        {
                            waitingView.RaisePopping();
                            display.Children.Remove(waitingView);
                            waitingView.RaisePopped();
                        }
                        viewToDisplay.HorizontalOptions = LayoutOptions.FillAndExpand;
                        viewToDisplay.VerticalOptions = LayoutOptions.FillAndExpand;
                        viewToDisplay.RaisePushing();
                        display.Children.Add(viewToDisplay);
                        Grid.SetRow(viewToDisplay, 0);
                        viewToDisplay.IsVisible = true;
                        viewToDisplay.RaisePushed();
                    });
                });
            }
        }

        /// <summary>
        /// A MemoryStream returns its whole buffer contents whatever its Position. Any other stream
        /// is copied from its current position to the end.
        /// </summary>
        public static byte[] ToArray(this Stream stream)
        {
            byte[] result;
            if (stream is MemoryStream)
            {
                result = ((MemoryStream)stream).ToArray();
            }
            else
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    result = memoryStream.ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt; first, so int? counts as numeric. The match is on the simple
        /// name of eleven built-in numeric types, so char, bool and enums return false.
        /// </summary>
        public static bool IsNumeric(this Type o)
        {
            Type baseOrActualType = o;
            if (o.GetTypeInfo().IsGenericType && o.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                baseOrActualType = Nullable.GetUnderlyingType(o);
            }
            switch (baseOrActualType.Name)
            {
                case "Byte":
                case "SByte":
                case "Int16":
                case "Int32":
                case "Int64":
                case "UInt16":
                case "UInt32":
                case "UInt64":
                case "Double":
                case "Single":
                case "Decimal":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Keeps one converter per type, keyed by the type's simple name. The first call creates
        /// and stores it, and later calls return the stored instance. An existing entry under that
        /// name that is not a TConverter makes the cast throw.
        /// </summary>
        public static TConverter AddOrGetConverters<TConverter>(this ResourceDictionary resourceDico) where TConverter : IValueConverter, new()
        {
            string name = typeof(TConverter).Name;
            if (resourceDico.TryGetValue(name, out object value))
            {
                return (TConverter)value;
            }
            value = new TConverter();
            resourceDico.Add(name, value);
            return (TConverter)value;
        }

        /// <summary>
        /// Packs the 0..1 channels into ARGB with alpha in the top byte, each scaled by 255 and
        /// truncated. E.g. opaque red gives 255&lt;&lt;24 | 255&lt;&lt;16, a negative int that the
        /// uint cast turns into 0xFFFF0000.
        /// </summary>
        public static uint ToUInt(this Color color)
        {
            return (uint)((int)(color.A * 255.0) << 24 | (int)(color.R * 255.0) << 16 | (int)(color.G * 255.0) << 8 | (int)(color.B * 255.0));
        }
    }
}
