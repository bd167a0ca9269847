using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using LanvoTo.API;
using System;

namespace com.lanvoto.app
{

	public class ResultBinder : Java.Lang.Object
	{
		private TextView txtPosition;
		private TextView txtTypeLocationSalary;
		private TextView txtPosted;
		private TextView txtSummary;

		private Color defaultTextColor;
		private Color defaultMinorTextColor;
		private Color fadedTextColor;

		private bool binding = false;
		private JobModel lastJob;

		public ResultBinder(Context context, View view)
		{
			view.FindViewById(out txtPosition, Resource.Id.position);
			view.FindViewById(out txtTypeLocationSalary, Resource.Id.job_detail_type_location_salary);
			view.FindViewById(out txtPosted, Resource.Id.posted);
			view.FindViewById(out txtSummary, Resource.Id.job_summary);
			defaultTextColor = new Color(txtPosition.CurrentTextColor);
			defaultMinorTextColor = new Color(txtPosted.CurrentTextColor);
			fadedTextColor = new Color((int)defaultTextColor.R, (int)defaultTextColor.G, (int)defaultTextColor.B, defaultTextColor.A / 2);
		}
	}
}
