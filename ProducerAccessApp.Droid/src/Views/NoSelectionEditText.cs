/*
 * An EditText that moves the cursor to the end of its text whenever the selection changes, so
 * neither a range nor a cursor position inside the text can stay selected.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ProducerAccessApp.Droid.Views
{
    [Register("memberaccess.droid.views.NoSelectionEditText")]
    [System.ComponentModel.DesignTimeVisible(true)]
    public class NoSelectionEditText : EditText
    {
        public NoSelectionEditText(Context context) : base(context)
        {
        }

        public NoSelectionEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NoSelectionEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public NoSelectionEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public NoSelectionEditText(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            // Length() is the text length, so both selection ends collapse after the last
            // character; with "abc" and a tap at index 1, the selection becomes 3..3.
            SetSelection(this.Length());
        }
    }
}
