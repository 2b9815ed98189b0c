/*
 * Android renderer for the custom date picker. It strips the native control's background, resets
 * the shown date to today whenever the element changes, and replaces the stock date dialog with
 * one whose OK and Cancel buttons record on the element whether a date was chosen. The element
 * captured in OnElementChanged is the one the dialog callbacks later write to, so the dialog
 * relies on an element having been attached first.
 */
using System;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using SyvoLio.Utility.CustomControl;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(CustomDatePicker), typeof(SyvoLio.Droid.CustomRenderers.CustomDatePickerRenderer))]
namespace SyvoLio.Droid.CustomRenderers
{
    using App = Android.App;

    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Holds the last non-null new element and is only ever assigned, never cleared.
        /// </summary>
        protected DatePicker _element;

        public CustomDatePickerRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gradientDrawable);
            }
            if (e.NewElement != null)
            {
                _element = e.NewElement;
            }
            var elementRef = Element as CustomDatePicker;
            if(Control != null)
            {
                // Shows today as month/day/four-digit year and overwrites any date already on the
                // element. elementRef is null if the element is not a CustomDatePicker.
                Control.Text = DateTime.Now.ToString("MM") + "/" + DateTime.Now.ToString("dd") + "/" + DateTime.Now.ToString("yyyy");
                elementRef.Date = DateTime.Now;
            }

        }

        protected override App.DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            // Choosing a date writes it to the element and clears IsFocused from the renderer
            // side.
            App.DatePickerDialog dlg = new App.DatePickerDialog(Context, (o, e) =>
            {
                _element.Date = e.Date;
                ((IElementController)_element).SetValueFromRenderer(DatePicker.IsFocusedPropertyKey, false);

            }, year, month, day);
            dlg.SetButton((int)DialogButtonType.Negative, Context.Resources.GetString(Android.Resource.String.Cancel), OnCancel);
            dlg.SetButton((int)DialogButtonType.Positive, Context.Resources.GetString(Android.Resource.String.Ok), OnOk);
            return dlg;
        }

        void OnCancel(object sender, DialogClickEventArgs e)
        {
            (Element as CustomDatePicker).IsDateSet = false;
            _element.Unfocus();
        }

        void OnOk(object sender, DialogClickEventArgs e)
        {
            (Element as CustomDatePicker).IsDateSet = true;
            // The date is read from the dialog's own picker, so the text and the element date both
            // match what the user scrolled to rather than the initial year, month and day.
            DateTime fetchedDate = (sender as App.DatePickerDialog).DatePicker.DateTime;
            string finalDate = fetchedDate.ToString("MM") + "/" + fetchedDate.ToString("dd") + "/" + fetchedDate.ToString("yyyy");
            _element.Date = (sender as App.DatePickerDialog).DatePicker.DateTime;
            Control.Text = finalDate;
            _element.Unfocus();
        }
    }
}
