/*
 * Switches the content shown in a Grid when a tab button is tapped. The previous BaseView is
 * popped, a WaitingView fills row 0 at once and the tab buttons are recolored. A thread-pool task
 * then queues the swap from the waiting view to the requested view on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;
using zenteNix.ViewModels;
using Xamarin.Forms;
using System.Xml.Linq;
using zenteNix.Views;

namespace System
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Nothing happens when viewToDisplay is already a child of display, so tapping the current
        /// tab again leaves everything as is.
        /// </summary>
        public static void ClickOnTabbedButton(this StackLayout tabbedPage, Grid display, StackLayout clickedStackLayout, BaseView viewToDisplay)
        {
            if (!display.Children.Contains(viewToDisplay))
            {
                // Only the first BaseView child is removed, with its popping and popped events
                // raised around the removal.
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
                // one otherwise; disabled ones turn grey.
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
                // The swap runs after this method returns; the task from RunOnUiThreadAsync is
                // neither awaited nor observed.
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
                        // viewToDisplay is stretched to fill row 0 and made visible before its
                        // pushed event is raised.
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
    }
}
