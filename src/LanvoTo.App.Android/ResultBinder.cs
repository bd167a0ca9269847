/*
 * Holds the text views of one search-result row, fills them from a JobModel and rebinds when the
 * bound job's extra data changes. It is a Java object so it can be stored in the row view's Tag.
 * Bind moves the PropertyChanged subscription from the previous job to the new one, so a recycled
 * row listens only to the job it shows.
 */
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

		/// <summary>
		/// Set while Bind runs, so a nested call returns at once.
		/// </summary>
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
			// The faded color is the default position color at half its alpha, so alpha 255
			// becomes 127.
			fadedTextColor = new Color(defaultTextColor.R, defaultTextColor.G, defaultTextColor.B, defaultTextColor.A / 2);
		}

		/// <summary>
		/// Shows the job; a job already viewed or applied for is faded and says so. Call on the UI thread.
		/// </summary>
		public void Bind(JobModel job)
		{
			if (binding)
				return;
			binding = true;
			try
			{
				if (!object.ReferenceEquals(lastJob, job))
				{
					if (lastJob != null)
						lastJob.JobAdditional.PropertyChanged -= JobAdditional_PropertyChanged;
					lastJob = job;
					if (job != null)
						job.JobAdditional.PropertyChanged += JobAdditional_PropertyChanged;
				}
				if (job == null)
					return;

				txtPosition.Text = job.Position;
				txtTypeLocationSalary.Text = job.DetailsLine;
				txtSummary.Text = job.ShortDescriptionTruncated;

				var posted = job.PostedDateString;
				// Applied takes precedence over viewed: with both set, only the applied time is
				// shown.
				if (job.AppliedString.Length > 0)
					posted += " - Applied " + job.AppliedString;
				else if (job.LastViewedString.Length > 0)
					posted += " - Viewed " + job.LastViewedString;
				txtPosted.Text = posted;

				var seen = job.AppliedString.Length > 0 || job.LastViewedString.Length > 0;
				txtPosition.SetTextColor(seen ? fadedTextColor : defaultTextColor);
				txtTypeLocationSalary.SetTextColor(seen ? fadedTextColor : defaultMinorTextColor);
			}
			finally
			{
				binding = false;
			}
		}

		void JobAdditional_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var job = lastJob;
			// Events from a job no longer shown are ignored; the rebind is posted through the view
			// with the job captured when the event fired.
			if (job != null && object.ReferenceEquals(sender, job.JobAdditional))
				txtPosition.Post(() => Bind(job));
		}
	}
}
