// The int[] fields that Resource.Designer.cs's static constructor fills; the const ids come from aapt
// (resource-ids.sh writes them into obj/ at build time).
namespace ProducerAccessApp.Droid
{
	public partial class Resource
	{
		public partial class Styleable
		{
			/// <summary>
			/// Each field is a public, mutable static array with no initializer, so it stays null
			/// until something assigns it, and its elements can be changed by any code that holds
			/// it, affecting every later reader. Styleable is partial, so its other members can be
			/// declared elsewhere, but a name listed here that is also declared in another part of
			/// the class would not compile.
			/// </summary>
			public static int[]
				ActionBar, ActionBarLayout, ActionMenuItemView, ActionMode, ActivityChooserView, AlertDialog,
				AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView, AppCompatSeekBar,
				AppCompatTextHelper, AppCompatTextView, AppCompatTheme, BottomNavigationView,
				BottomSheetBehavior_Layout, ButtonBarLayout, CardView, CollapsingToolbarLayout,
				CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton, CoordinatorLayout,
				CoordinatorLayout_Layout, DesignTheme, DrawerArrowToggle, FloatingActionButton,
				FloatingActionButton_Behavior_Layout, ForegroundLinearLayout, LinearLayoutCompat,
				LinearLayoutCompat_Layout, ListPopupWindow, LoadingImageView, MenuGroup, MenuItem, MenuView,
				MvxBinding, MvxControl, MvxExpandableListView, MvxImageView, MvxListView, MvxRecyclerView,
				NavigationView, PopupWindow, PopupWindowBackgroundState, ProgressWheel, RecycleListView,
				RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, SearchView, SignInButton,
				SnackbarLayout, Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout,
				Toolbar, View, ViewBackgroundHelper, ViewStubCompat;
		}
	}
}
