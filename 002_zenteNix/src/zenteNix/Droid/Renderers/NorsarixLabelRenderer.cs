/*
 * Android renderer for NorsarixLabel that maps its monospace, maximum-lines and underline
 * properties onto the native TextView. A dictionary ties each property name to an action. All of
 * the actions run when a new element is attached. After that, the element's own PropertyChanged
 * event runs the action that matches the changed property. On each element change the handler
 * moves from the old element to the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using zenteNix;
using zenteNix.Components;
using zenteNix.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

namespace zenteNix.Droid.Renderers
{
    public class NorsarixLabelRenderer : LabelRenderer
    {
        Dictionary<string, Action> _ActionsByProperty = new Dictionary<string, Action>();

        public NorsarixLabelRenderer(Context context) : base(context)
        {
            _ActionsByProperty.Add(NorsarixLabel.FontMonospaceProperty.PropertyName, SetMonospace);
            _ActionsByProperty.Add(NorsarixLabel.MaxLinesProperty.PropertyName, SetMaxLines);
            _ActionsByProperty.Add(NorsarixLabel.UnderlineProperty.PropertyName, SetUnderline);
        }

        #region Overrides

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The old element's handler is removed; a detached renderer has nothing more to map.
            if (e.OldElement != null)
                e.OldElement.PropertyChanged -= xamarinLabel_PropertyChanged;
            if (e.NewElement == null)
                return;

            var xamarinLabel = (NorsarixLabel)Element;
            // Right alignment is read only when an element is attached. A later change to
            // HorizontalOptions does not update the gravity.
            if(xamarinLabel.HorizontalOptions.Alignment == Xamarin.Forms.LayoutAlignment.End)
            {
                Control.Gravity = Android.Views.GravityFlags.Right;
            }

            // The handler follows the current element.
            xamarinLabel.PropertyChanged += xamarinLabel_PropertyChanged;

            foreach (var handlePropertyAction in _ActionsByProperty.Values)
                handlePropertyAction();
        }
        void xamarinLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ActionsByProperty.ContainsKey(e.PropertyName))
                _ActionsByProperty[e.PropertyName]();
        }

        #endregion

        #region Properties mapping

        private void SetMonospace()
        {
            var xLabel = (NorsarixLabel)Element;
            // This is one-way. True sets the monospace typeface, and false leaves whatever
            // typeface the control already has.
            if (xLabel.FontMonospace)
                this.Control.Typeface = Typeface.Monospace;
        }

        private void SetMaxLines()
        {
            var xLabel = (NorsarixLabel)Element;
            // The value is passed to the native control unchanged.
            Control.SetMaxLines(xLabel.MaxLines);
        }

        public void SetUnderline()
        {
            var xLabel = (NorsarixLabel)Element;
            var nativeLabel = Control;
            if (xLabel != null && nativeLabel != null)
            {
                // Only the underline bit is set or cleared. OR and AND-NOT leave the other paint
                // flags as they were.
                if (xLabel.Underline)
                {
                    nativeLabel.PaintFlags |= PaintFlags.UnderlineText;
                }
                else
                {
                    nativeLabel.PaintFlags &= ~PaintFlags.UnderlineText;
                }
            }
        }

        #endregion
    }
}
