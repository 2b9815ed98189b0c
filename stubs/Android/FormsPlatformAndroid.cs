// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (loads the Forms application and maps the
// activity lifecycle and back button onto it), renderers for views that export one (created on request: nothing is
// drawn), and DatePickerRenderer with its date dialog; Xamarin.Forms.Forms.Init, which lives in the platform assembly.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only sets IsInitialized; the real Forms.Init also sets up the Forms device and platform
        /// services, and none of that happens in this stub.
        /// </summary>
        public static void Init(Context activity, global::Android.OS.Bundle bundle) => IsInitialized = true;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application application;
        bool started;

        /// <summary>
        /// Nothing in this stub reads these two; the real activity inflates the tab and toolbar
        /// layouts they name.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Only stores the application and makes it Current; the real activity also builds the
        /// platform and renders MainPage into the activity's view.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
        }

        // As Xamarin.Forms does it: start on the first OnStart, sleep on OnStop, resume on a later OnStart.
        protected override void OnStart()
        {
            base.OnStart();
            if (started) application?.SendResume();
            else application?.SendStart();
            started = application != null;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>The shown page handles the back button first (a navigation page pops); otherwise Android's default.</summary>
        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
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

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        /// <summary>The renderer an [assembly: ExportRenderer] names for the element's type (or a base type), set to
        /// the element; null when none is exported.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var exports = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributesData())
                .Where(a => a.AttributeType.Name == "ExportRendererAttribute" && a.ConstructorArguments.Count >= 2)
                .ToDictionary(a => (Type)a.ConstructorArguments[0].Value, a => (Type)a.ConstructorArguments[1].Value);
            for (var type = element.GetType(); type != null; type = type.BaseType)
            {
                if (!exports.TryGetValue(type, out var rendererType)) continue;
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, context);
                renderer.SetElement(element);
                return renderer;
            }
            // Xamarin.Forms falls back to a default renderer when no renderer is registered for
            // the type; this stub returns null instead.
            return null;
        }
    }

    /// <summary>
    /// A plain Android View: unlike the real renderer, it is not a layout, and SetNativeControl
    /// does not add the control as a child.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    /// <summary>The date field: an EditText showing Element.Date in Element.Format; a tap on it (Control.PerformClick())
    /// or focusing the element opens the date dialog (kept in DatePickerDialog.Shown).</summary>
    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        DatePickerDialog dialog;

        public DatePickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null)
            {
                var textField = new EditText(Context);
                textField.Click += (s, a) => ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                SetNativeControl(textField);
            }
            UpdateDate();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
                UpdateDate();
            else if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName)
            {
                if (Element.IsFocused && dialog?.IsShowing != true)
                {
                    var date = Element.Date;
                    dialog = CreateDatePickerDialog(date.Year, date.Month - 1, date.Day);
                    dialog.Show();
                }
                else if (!Element.IsFocused) dialog?.Dismiss();
            }
        }

        protected virtual DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            return new DatePickerDialog(Context, (o, e) =>
            {
                ((IElementController)Element).SetValueFromRenderer(DatePicker.DateProperty, e.Date);
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }, year, month, day);
        }

        void UpdateDate() => Control.Text = Element.Date.ToString(Element.Format);
    }
}
