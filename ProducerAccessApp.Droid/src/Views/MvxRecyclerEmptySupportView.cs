/*
 * A recycler view that swaps itself with a separate empty view, crossfading between them, whenever
 * its adapter reports zero items. SetAdapter moves one observer from the old adapter to the new
 * one. On inserts, removals or a full change, the observer checks ItemCount, cancels any fade
 * still running and starts a new one. SetAdapter does not evaluate by itself; the views update on
 * the next such notification or when EmptyView is assigned.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace ProducerAccessApp.Droid.Views
{
    [Register("ProducerAccessApp.Droid.views.MvxRecyclerEmptySupportView")]
    public class MvxRecyclerEmptySupportView
        : MvxRecyclerView
    {
        public MvxRecyclerEmptySupportView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MvxRecyclerEmptySupportView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MvxRecyclerEmptySupportView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs,
            defStyle)
        {
        }

        public MvxRecyclerEmptySupportView(Context context, IAttributeSet attrs, int defStyle,
            IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle, adapter)
        {
        }

        MvxRecyclerEmptySupportView.EmptyAdapterDataObserver _emptyObserver;
        View _emptyView;

        /// <summary>
        /// The platform's short animation time in milliseconds, used for each crossfade.
        /// </summary>
        protected int TransitionDuration => Context.Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);

        public View EmptyView
        {
            get => _emptyView;
            set
            {
                _emptyView = value;
                // Re-evaluates at once with the new empty view; before the first SetAdapter the
                // observer is null and nothing happens.
                _emptyObserver?.OnChanged();
            }
        }

        public override void SetAdapter(Android.Support.V7.Widget.RecyclerView.Adapter adapter)
        {
            // The observer leaves the old adapter before it joins the new one.
            if (_emptyObserver != null) GetAdapter()?.UnregisterAdapterDataObserver(_emptyObserver);
            base.SetAdapter(adapter);
            // Created on first use and reused for every later adapter.
            _emptyObserver = _emptyObserver ?? new EmptyAdapterDataObserver(this);
            // With a null adapter the observer stays unregistered until an adapter is set.
            adapter?.RegisterAdapterDataObserver(_emptyObserver);
        }

        class EmptyAdapterDataObserver
            : Android.Support.V7.Widget.RecyclerView.AdapterDataObserver
        {
            public EmptyAdapterDataObserver(MvxRecyclerEmptySupportView parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Animators still running are disposed with the observer, and the array is cleared
            /// whether or not disposing is true.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    if (_currentAnimations != null)
                    {
                        foreach (var animation in _currentAnimations)
                        {
                            animation.Dispose();
                        }
                    }
                }

                _currentAnimations = null;
            }

            MvxRecyclerEmptySupportView _parent;
            ViewPropertyAnimator[] _currentAnimations;

            public override void OnItemRangeInserted(int positionStart, int itemCount)
            {
                ProcessChange();
            }

            public override void OnItemRangeRemoved(int positionStart, int itemCount)
            {
                ProcessChange();
            }

            public override void OnChanged()
            {
                ProcessChange();
            }

            void ProcessChange()
            {
                var adapter = _parent.GetAdapter();
                var emptyView = _parent.EmptyView;
                // Without both an adapter and an empty view there is nothing to swap, so the call
                // does nothing.
                if (adapter != null && emptyView != null)
                {
                    // Running fades are cancelled first so two crossfades never drive the same
                    // views' alpha at once.
                    if (_currentAnimations != null)
                    {
                        foreach (var animation in _currentAnimations)
                        {
                            animation.Cancel();
                            animation.Dispose();
                        }

                        _currentAnimations = null;
                    }

                    // With 0 items the list fades out and the empty view fades in; with 3 items
                    // the empty view fades out and the list fades in.
                    if (adapter.ItemCount == 0)
                    {
                        _currentAnimations = Crossfade(_parent, emptyView, _parent.TransitionDuration);
                    }
                    else
                    {
                        _currentAnimations = Crossfade(emptyView, _parent, _parent.TransitionDuration);
                    }
                }
            }

            /// <summary>
            /// Starts the target at alpha 0 and visible, then fades it to 1 while fading the source
            /// to 0; the source is set to Gone when its fade ends. Returns both animators so a
            /// later change can cancel them.
            /// </summary>
            static ViewPropertyAnimator[] Crossfade(View from, View to, long duration)
            {
                to.Alpha = 0;
                to.Visibility = ViewStates.Visible;

                // Animate() returns the same animator object for a view each time, so clearing its
                // listener stops an earlier fade-out listener from hiding the view that is now
                // fading in.
                var toAnimator = to.Animate().Alpha(1).SetDuration(duration).SetListener(null);
                var fromAnimator = from.Animate().Alpha(0).SetDuration(duration)
                    .SetListener(new CrossfadeAnimationListenerAdapter(from));

                return new[] {toAnimator, fromAnimator};
            }

            class CrossfadeAnimationListenerAdapter
                : Android.Animation.AnimatorListenerAdapter
            {
                readonly View _from;

                public CrossfadeAnimationListenerAdapter(View from)
                {
                    _from = from;
                }

                /// <summary>
                /// Gone also removes the faded view from layout, not only from sight.
                /// </summary>
                public override void OnAnimationEnd(Android.Animation.Animator animation)
                {
                    _from.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
