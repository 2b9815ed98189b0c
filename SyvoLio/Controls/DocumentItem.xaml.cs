/*
 * A reusable view that exposes three command-and-parameter pairs as bindable properties: a main
 * one, a cancel one and a refresh one. A page binds actions to these pairs. Each of the three
 * event handlers reads its own pair and runs the command only when one is set and its CanExecute
 * accepts the parameter. Property-changed callbacks for every pair write the incoming value back
 * onto the same property, but they skip values that are null or are not commands.
 */
using SyvoLio.Utility;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentItem : ContentView
    {
        public DocumentItem()
        {
            // Builds the compiled XAML layout for the view. The event handlers below can only be
            // raised by elements created here.
            InitializeComponent();
        }

        /// <summary>
        /// The default is null and the binding is OneWay, so the view reads the command from its
        /// binding but never pushes one back. CommandUpdated runs after each change.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
       nameof(Command),
       typeof(ICommand),
       typeof(DocumentItem),
       null,
       BindingMode.OneWay, null, CommandUpdated);

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// The parameter is typed object, so any value can be passed to Command. It defaults to
        /// null, and CanExecute and Execute then receive null.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
          nameof(CommandParameter),
          typeof(object),
          typeof(DocumentItem),
          null,
          BindingMode.OneWay, null, CommandParameterUpdated);

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the main pair. Only btnCancel_Clicked reads this command.
        /// </summary>
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(
       nameof(CancelCommand),
       typeof(ICommand),
       typeof(DocumentItem),
       null,
       BindingMode.OneWay, null, CancelCommandUpdated);

        public ICommand CancelCommand
        {
            get
            {
                return (ICommand)GetValue(CancelCommandProperty);
            }
            set
            {
                SetValue(CancelCommandProperty, value);
            }
        }

        public static readonly BindableProperty CancelCommandParameterProperty = BindableProperty.Create(
          nameof(CancelCommandParameter),
          typeof(object),
          typeof(DocumentItem),
          null,
          BindingMode.OneWay, null, CancelCommandParameterUpdated);

        public object CancelCommandParameter
        {
            get
            {
                return GetValue(CancelCommandParameterProperty);
            }
            set
            {
                SetValue(CancelCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the main pair. Only RefreshTapped reads this command.
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(
       nameof(RefreshCommand),
       typeof(ICommand),
       typeof(DocumentItem),
       null,
       BindingMode.OneWay, null, RefreshCommandUpdated);

        public ICommand RefreshCommand
        {
            get
            {
                return (ICommand)GetValue(RefreshCommandProperty);
            }
            set
            {
                SetValue(RefreshCommandProperty, value);
            }
        }

        public static readonly BindableProperty RefreshCommandParameterProperty = BindableProperty.Create(
          nameof(RefreshCommandParameter),
          typeof(object),
          typeof(DocumentItem),
          null,
          BindingMode.OneWay, null, RefreshCommandParameterUpdated);

        public object RefreshCommandParameter
        {
            get
            {
                return GetValue(RefreshCommandParameterProperty);
            }
            set
            {
                SetValue(RefreshCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Runs CancelCommand with its parameter only when a command is bound and its CanExecute
        /// returns true for that parameter. If nothing is bound, the click does nothing.
        /// </summary>
        void btnCancel_Clicked(object sender, System.EventArgs e)
        {
            if (CancelCommand != null && CancelCommand.CanExecute(CancelCommandParameter))
            {
                CancelCommand.Execute(CancelCommandParameter);
            }
        }

        /// <summary>
        /// Applies the same gate as the cancel handler, using the main pair. A tap while Command is
        /// null, or while CanExecute is false, is ignored.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command?.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Applies the same gate, using the refresh pair.
        /// </summary>
        void RefreshTapped(object sender, System.EventArgs e)
        {
            if (RefreshCommand != null && RefreshCommand.CanExecute(RefreshCommandParameter))
            {
                RefreshCommand.Execute(RefreshCommandParameter);
            }
        }

        /// <summary>
        /// The binding system calls this after Command has already changed, and sender is the view
        /// that owns the property. Setting a bindable property to the value it already holds raises
        /// no further change, so this write-back does not call itself again.
        /// </summary>
        static void CommandUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue is ICommand)
            {
                control.Command = newValue as ICommand; ;
            }
        }

        /// <summary>
        /// Null new values are skipped. The property already holds the new value when this runs, so
        /// clearing a parameter still leaves it null.
        /// </summary>
        static void CommandParameterUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue != null)
            {
                control.CommandParameter = newValue;
            }
        }

        /// <summary>
        /// Same pattern as CommandUpdated, for the cancel command.
        /// </summary>
        static void CancelCommandUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue is ICommand)
            {
                control.CancelCommand = newValue as ICommand; ;
            }
        }

        /// <summary>
        /// Same pattern as CommandParameterUpdated, for the cancel parameter.
        /// </summary>
        static void CancelCommandParameterUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue != null)
            {
                control.CancelCommandParameter = newValue;
            }
        }

        /// <summary>
        /// Same pattern as CommandUpdated, for the refresh command.
        /// </summary>
        static void RefreshCommandUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue is ICommand)
            {
                control.RefreshCommand = newValue as ICommand; ;
            }
        }

        /// <summary>
        /// Same pattern as CommandParameterUpdated, for the refresh parameter.
        /// </summary>
        static void RefreshCommandParameterUpdated(object sender, object oldValue, object newValue)
        {
            var control = sender as DocumentItem;
            if (control is DocumentItem && newValue != null)
            {
                control.RefreshCommandParameter = newValue;
            }
        }
    }
}
