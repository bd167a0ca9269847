/*
 * Wraps a Job and its JobAdditional extra data for display, and the static LoadJob methods await
 * the extra data before building the model. Most text properties are computed on first read and
 * cached in a field, with null meaning not yet computed. A missing source value is cached as an
 * empty string so it is not recomputed. The update methods write the viewed or applied time to
 * local SQLite storage, then clear the matching cached string so it is rebuilt from the new time.
 */
using LanvoTo.API;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public class JobModel
	{
		private string _shortDescriptionTruncated;
		private string _detailsLine;
		private string _locationAndSalary;

		private string _locationText;
		private string _salaryText;
		private string _jobType;
		private string _postedDateString;
		private string _lastViewedString;
		private string _appliedString;

		private string _htmlDescription;
		private string[] _industries;
		private string _industryText;

		public static async Task<JobModel> LoadJob(string id)
		{
			var job = await APIClient.JobService.GetJob(id);
			var additional = new JobAdditional(job, true);
			await additional.LoadTask;
			return new JobModel(job, additional);
		}
        public static async Task<JobModel> LoadJob(Job job)
        {
            var additional = new JobAdditional(job, true);
            await additional.LoadTask;
            return new JobModel(job, additional);
        }

		public JobModel(Job job, JobAdditional additional)
		{
			// Null arguments become Job.DeletedJob and JobAdditional.Dummy, so the properties can
			// read Job and JobAdditional without null checks; the update methods check for these
			// and write nothing.
			Job = job ?? Job.DeletedJob;
			JobAdditional = additional ?? JobAdditional.Dummy;
		}

		public Job Job
		{
			get;
			private set;
		}
		public JobAdditional JobAdditional
		{
			get;
			private set;
		}

		public string Position
		{
			get
			{
				return Job.Position;
			}
		}
		public string JobType
		{
			get
			{
				if (_jobType == null)
					_jobType = Job.JobType ?? String.Empty;
				return _jobType;
			}
		}
		public string LocationText
		{
			get
			{
				if (_locationText == null)
				{
					var location = Job.AdvertisedLocation;
					// Empty when the job has no advertised location or the location has no entity.
					_locationText = (location != null && location.Entity != null ? location.Entity.Name : null) ?? String.Empty;
				}
				return _locationText;
			}
		}
		public string SalaryText
		{
			get
			{
				if (_salaryText == null)
					_salaryText = Job.Salary ?? String.Empty;
				return _salaryText;
			}
		}
		public string LocationAndSalary
		{
			get
			{
				if (_locationAndSalary == null)
					_locationAndSalary = String.Join(" - ", new[] { LocationText, SalaryText }.Where(s => s.Length > 0));
				return _locationAndSalary;
			}
		}
		/// <summary>
		/// The job type, location and salary on one line
		/// </summary>
		public string DetailsLine
		{
			get
			{
				if (_detailsLine == null)
					_detailsLine = String.Join(" - ", new[] { JobType, LocationAndSalary }.Where(s => s.Length > 0));
				return _detailsLine;
			}
		}
		public string HtmlDescription
		{
			get
			{
				if (_htmlDescription == null)
					_htmlDescription = Job.Description ?? String.Empty;
				return _htmlDescription;
			}
		}
		/// <summary>
		/// The description as plain text, cut to about two lines
		/// </summary>
		public string ShortDescriptionTruncated
		{
			get
			{
				if (_shortDescriptionTruncated == null)
				{
					// The HTML is turned into plain text and trimmed first. Text over 140
					// characters keeps its first 140, has trailing space removed and gets "...",
					// so a 200-character text becomes at most 143 characters.
					var text = Android.Text.Html.FromHtml(HtmlDescription).ToString().Trim();
					_shortDescriptionTruncated = text.Length > 140 ? text.Substring(0, 140).TrimEnd() + "..." : text;
				}
				return _shortDescriptionTruncated;
			}
		}
		public bool InBasket
		{
			get
			{
				// Read live from JobAdditional rather than cached, so it follows basket changes.
				return JobAdditional.InBasket;
			}
		}
		public string PostedDateString
		{
			get
			{
				if (_postedDateString == null)
				{
					if (Job.DatePosted.HasValue)
						_postedDateString = Job.DatePosted.Value.ToRelativeTimeStringShort();
					else
						_postedDateString = String.Empty;
				}
				return _postedDateString;
			}
		}
		public string LastViewedString
		{
			get
			{
				if (_lastViewedString == null)
				{
					if (JobAdditional.LastViewedUTC.HasValue)
						_lastViewedString = JobAdditional.LastViewedUTC.Value.ToRelativeTimeString();
					else
						_lastViewedString = String.Empty;
				}
				return _lastViewedString;
			}
		}
		public string AppliedString
		{
			get
			{
				if (_appliedString == null)
				{
					if (JobAdditional.AppliedUTC.HasValue)
						_appliedString = JobAdditional.AppliedUTC.Value.ToRelativeTimeString();
					else
						_appliedString = String.Empty;
				}
				return _appliedString;
			}
		}
		public string[] Industries
		{
			get
			{
				if (_industries == null)
				{
					if (Job.Industries == null || Job.Industries.Count == 0)
						_industries = new string[0];
					else
						_industries = APIClient.IndustryService.GetIndustries(Job.Industries).WaitForResult().Select(i => i.DisplayName).ToArray();
				}
				return _industries;
			}
		}
		public string IndustryText
		{
			get
			{
				if (_industryText == null)
				{
					_industryText = String.Join(", ", Industries);
				}
				return _industryText;
			}
		}
		public Uri Permalink
		{
			get
			{
				return Job.Permalink;
			}
		}
		public string PermanentID
		{
			get
			{
				return Job.PermanentID;
			}
		}
		public string AdvertiserReference
		{
			get
			{
				return Job.AdvertiserReference;
			}
		}
		public string Email
		{
			get
			{
				return Job.Email;
			}
		}

        /// <summary>
        /// newValue is set before the write finishes so the caller can show the time at once; it
        /// stays null for a deleted or dummy job. The cache is cleared and the in-memory time set
        /// only in the continuation after the SQLite write.
        /// </summary>
        public Task UpdateLastViewedToNow(out DateTime? newValue)
        {
            newValue = null;
            if (Job.IsDeleted() || JobAdditional.IsDummy)
                return TaskHelpers.CompletedTask;
            newValue = DateTime.UtcNow;
            DateTime newValueLocal = newValue.Value;
            return SQLiteData.Instance.SetJobViewedNow(Job.PermanentID, newValueLocal).Then(() => {
                _lastViewedString = null;
                JobAdditional.LastViewedUTC = newValueLocal;
            });
        }

        /// <summary>
        /// Same pattern as UpdateLastViewedToNow, for the application time.
        /// </summary>
        public Task UpdateAppliedToNow(out DateTime? newValue)
        {
            newValue = null;
            if (Job.IsDeleted() || JobAdditional.IsDummy)
                return TaskHelpers.CompletedTask;
            newValue = DateTime.UtcNow;
            DateTime newValueLocal = newValue.Value;
            return SQLiteData.Instance.InsertOrUpdateJobApplication(Job.PermanentID, newValueLocal).Then(() => {
                _appliedString = null;
                JobAdditional.AppliedUTC = newValueLocal;
            });
        }

        public Task ResetAdditional()
        {
            if (Job.IsDeleted() || JobAdditional.IsDummy)
                return TaskHelpers.CompletedTask;
            // Both cached time strings are cleared so they are rebuilt from the refreshed values
            // on their next read.
            _appliedString = null;
            _lastViewedString = null;
            return JobAdditional.Refresh();
        }

		public string Telephone
		{
			get
			{
				return Job.Telephone;
			}
		}
		public string Contact
		{
			get
			{
				return Job.ContactName;
			}
		}
		public string AdvertisedBy
		{
			get
			{
				return Job.RecruiterName;
			}
		}
		public string AdvertisedFor
		{
			get
			{
				// The advertiser is returned only when it differs, ignoring case, from the
				// recruiter name in AdvertisedBy; otherwise null.
				if (Job.AdvertiserName != null && !Job.AdvertiserName.Equals(AdvertisedBy, StringComparison.OrdinalIgnoreCase))
					return Job.AdvertiserName;
				return null;
			}
		}
		public string Duration
		{
			get
			{
				return Job.Duration;
			}
		}
		public string StartDate
		{
			get
			{
				return Job.Start;
			}
		}
	}
}
