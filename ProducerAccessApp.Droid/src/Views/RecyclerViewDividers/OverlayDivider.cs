/*
 * RecyclerView decoration that draws the theme's listDivider drawable over the items after they
 * are drawn. It draws one after every adapter item except the last. In vertical orientation the
 * divider lies inside each child's bottom edge, and in horizontal orientation inside its right
 * edge. Orientation can be changed after construction.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using System;
using Orientation = Android.Widget.Orientation;

namespace ProducerAccessApp.Droid.Views.RecyclerViewDividers
{
    public class OverlayDivider : RecyclerView.ItemDecoration
    {
        private static readonly int[] _attrs = new int[] { Android.Resource.Attribute.ListDivider };
        private Drawable _divider;

        public OverlayDivider(Context context) : this(context, Orientation.Vertical) { }

        public OverlayDivider(Context context, Orientation orientation)
        {
            // Reads the single android:listDivider attribute, so index 0 is that drawable; Recycle
            // returns the array to the system.
            TypedArray a = context.ObtainStyledAttributes(_attrs);
            _divider = a.GetDrawable(0);
            a.Recycle();
            Orientation = orientation;
        }

        public Orientation Orientation { get; set; }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Any other Orientation value draws nothing.
            switch (Orientation)
            {
                case Orientation.Vertical:
                    DrawVertical(c, parent);
                    break;
                case Orientation.Horizontal:
                    DrawHorizontal(c, parent);
                    break;
            }
        }

        protected void DrawVertical(Canvas c, RecyclerView parent)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;

            int childCount = parent.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                View child = parent.GetChildAt(i);
                // Compares the adapter position with the last index, so only the final adapter
                // item is skipped, whichever child holds it.
                if (parent.GetChildAdapterPosition(child) != parent.GetAdapter().ItemCount - 1)
                {
                    RecyclerView.LayoutParams @params = child.LayoutParameters as RecyclerView.LayoutParams;
                    // Example: Bottom 200, BottomMargin 0, TranslationY 0.4 and IntrinsicHeight 2
                    // give top 200 and bottom 198, so the drawable fills the child's last two
                    // pixels. Adding the translation keeps the divider with an animating item.
                    int top = child.Bottom + @params.BottomMargin + Convert.ToInt32(Math.Round(child.TranslationY));
                    int bottom = top - _divider.IntrinsicHeight;
                    _divider.SetBounds(left, bottom, right, top);
                    _divider.Draw(c);
                }
            }
        }

        protected void DrawHorizontal(Canvas c, RecyclerView parent)
        {
            int top = parent.PaddingTop;
            int bottom = parent.Height - parent.PaddingBottom;
            int childCount = parent.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                View child = parent.GetChildAt(i);
                if (parent.GetChildAdapterPosition(child) != parent.GetAdapter().ItemCount - 1)
                {
                    RecyclerView.LayoutParams @params = child.LayoutParameters as RecyclerView.LayoutParams;
                    // Same as the vertical case but along the right edge, with the drawable's
                    // IntrinsicHeight as the thickness.
                    int right = child.Right + @params.RightMargin + Convert.ToInt32(Math.Round(child.TranslationX));
                    int left = right - _divider.IntrinsicHeight;
                    _divider.SetBounds(left, top, right, bottom);
                    _divider.Draw(c);
                }
            }
        }
    }
}
