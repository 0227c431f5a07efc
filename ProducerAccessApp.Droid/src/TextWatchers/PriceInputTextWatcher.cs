/*
 * Text watcher that rewrites the whole edited text with Format.FormatInputPrice after every user
 * edit.
 */
using Android.Text;
using Java.Lang;
using ProducerAccessApp.Core.Util;

namespace ProducerAccessApp.Droid.TextWatchers
{
    public class PriceInputTextWatcher : Object, ITextWatcher
    {
        private bool _formatted;

        public void AfterTextChanged(IEditable s)
        {
            // Replacing the text below fires this callback again. The flag makes that nested call
            // return and resets itself, so formatting does not loop.
            if (_formatted)
            {
                _formatted = false;
                return;
            }

            string formatted = Format.FormatInputPrice(s.ToString());

            _formatted = true;

            s.Replace(0, s.Length(), formatted);
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
        }
    }
}
