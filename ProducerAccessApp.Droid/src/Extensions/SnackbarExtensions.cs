/*
 * Recolours a snackbar's background from a colour resource and hands the same snackbar back, so
 * the calls can be chained.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;

namespace ProducerAccessApp.Droid.Extensions
{
    public static class SnackbarExtensions
    {
        public static Snackbar SetWarningTheme(this Snackbar snackbar, Context context)
        {
            return SetBackground(snackbar, context, Resource.Color.snackbar_warning_background);
        }

        public static Snackbar SetDefaultTheme(this Snackbar snackbar, Context context)
        {
            return SetBackground(snackbar, context, Resource.Color.snackbar_default_background);
        }

        private static Snackbar SetBackground(Snackbar snackbar, Context context, int colorId)
        {
            // ContextCompat resolves the resource id to a packed ARGB value for the given context,
            // which Color wraps for SetBackgroundColor.
            snackbar.View.SetBackgroundColor(new Color(ContextCompat.GetColor(context, colorId)));
            return snackbar;
        }
    }
}
