using System;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;

namespace ProducerAccessApp.Droid.BindingTarget
{
    /// <summary>
    /// "TextColor" target: sets a TextView's text colour from a colour resource id (as the
    /// WarningTextColor converters give).
    /// </summary>
    public class MvxTextViewTextColorTargetBinding : MvxAndroidTargetBinding
    {
        public MvxTextViewTextColorTargetBinding(TextView target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            var textView = (TextView)target;
            textView.SetTextColor(new Color(ContextCompat.GetColor(textView.Context, (int)value)));
        }
    }
}
