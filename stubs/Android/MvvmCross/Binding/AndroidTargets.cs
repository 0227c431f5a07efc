// Replacement for MvvmCross 5's Android target bindings (stand-in, see README): Text (two-way on EditText),
// Click (a command; CanExecute respected and shown as Enabled), Checked (two-way), Visible/Hidden, Enabled,
// DrawableId. List views bind ItemsSource, ItemClick and SelectedItem through their own properties.
using System;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform.Core;

namespace MvvmCross.Binding.Droid.Target
{
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        public MvxTextViewTextTargetBinding(TextView target) : base(target) { }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var textView = (TextView)target;
            var text = (string)value ?? "";
            if (textView.Text != text) textView.Text = text;
        }

        public override void SubscribeToEvents()
        {
            if (Target is TextView textView) textView.AfterTextChanged += OnAfterTextChanged;
        }

        void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e) => FireValueChanged(((TextView)sender).Text);

        protected override void Dispose(bool isDisposing)
        {
            if (Target is TextView textView) textView.AfterTextChanged -= OnAfterTextChanged;
        }
    }

    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target) : base(target) { }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value) => ((CompoundButton)target).Checked = (bool)value;

        public override void SubscribeToEvents()
        {
            if (Target is CompoundButton button) button.CheckedChange += OnCheckedChange;
        }

        void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(e.IsChecked);

        protected override void Dispose(bool isDisposing)
        {
            if (Target is CompoundButton button) button.CheckedChange -= OnCheckedChange;
        }
    }

    /// <summary>Runs the bound command on a tap when it can execute; the view is enabled as CanExecute says.</summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        ICommand _command;

        public MvxViewClickBinding(View view) : base(view)
        {
            view.Click += OnClick;
        }

        public override Type TargetType => typeof(ICommand);

        void OnClick(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null)) command.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value as ICommand;
            if (_command != null) _command.CanExecuteChanged += OnCanExecuteChanged;
            RefreshEnabled();
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => RefreshEnabled();

        void RefreshEnabled()
        {
            if (Target is View view) view.Enabled = _command != null && _command.CanExecute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            if (Target is View view) view.Click -= OnClick;
        }
    }

    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        readonly bool _hidden;

        public MvxViewVisibleBinding(View view, bool hidden) : base(view) { _hidden = hidden; }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
            => ((View)target).Visibility = (bool)value != _hidden ? ViewStates.Visible : ViewStates.Gone;
    }

    public class MvxViewEnabledBinding : MvxAndroidTargetBinding
    {
        public MvxViewEnabledBinding(View view) : base(view) { }
        public override Type TargetType => typeof(bool);
        protected override void SetValueImpl(object target, object value) => ((View)target).Enabled = (bool)value;
    }

    /// <summary>An image from a drawable resource id; 0 clears it.</summary>
    public class MvxImageViewDrawableIdTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableIdTargetBinding(ImageView view) : base(view) { }
        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            var id = (int)value;
            if (id == 0) ((ImageView)target).SetImageDrawable(null);
            else ((ImageView)target).SetImageResource(id);
        }
    }

    public static class MvxAndroidTargetFactories
    {
        /// <summary>The built-in Android targets (the setup's FillTargetFactories adds them).</summary>
        public static void Register(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Text", v => new MvxTextViewTextTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<CompoundButton>("Checked", v => new MvxCompoundButtonCheckedTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Click", v => new MvxViewClickBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visible", v => new MvxViewVisibleBinding(v, false)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Hidden", v => new MvxViewVisibleBinding(v, true)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Enabled", v => new MvxViewEnabledBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("DrawableId", v => new MvxImageViewDrawableIdTargetBinding(v)));
        }
    }
}
