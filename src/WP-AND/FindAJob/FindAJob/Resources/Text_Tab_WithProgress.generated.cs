/*
 * Gives typed access to a text view and a progress bar under a RelativeLayout root. Each getter
 * looks up its view by id only while its field is null, RetrieveAndMapAll maps both
 * unconditionally, and Invalid is a shared instance with no root.
 */
#pragma warning disable 1591

using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Resources
{
	public class Text_Tab_WithProgressLayout : LayoutHelperBase
	{
		TextView _tab_text;
		ProgressBar _tab_progress;

		public RelativeLayout LayoutRoot { get { return (RelativeLayout)Root; } }
		public TextView tab_text
		{
			get
			{
				if (_tab_text == null) { RetrieveAndMap (ref _tab_text, Resource.Id.tab_text); }
				return _tab_text;
			}
		}
		public ProgressBar tab_progress
		{
			get
			{
				if (_tab_progress == null) { RetrieveAndMap (ref _tab_progress, Resource.Id.tab_progress); }
				return _tab_progress;
			}
		}

		public static readonly Text_Tab_WithProgressLayout Invalid = new Text_Tab_WithProgressLayout ();
		private Text_Tab_WithProgressLayout() {}
		public Text_Tab_WithProgressLayout(View root) : base(root) { }

		protected override void RetrieveAndMapAll()
		{
			RetrieveAndMap (ref _tab_text, Resource.Id.tab_text);
			RetrieveAndMap (ref _tab_progress, Resource.Id.tab_progress);
		}
	}
}

#pragma warning restore 1591
