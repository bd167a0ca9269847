/*
 * Logs the lifecycle of API requests and holds two small Android models. HttpRequestLog numbers
 * each request and stamps it with a creation time in the request's Properties bag. LogResponse and
 * LogException read those stamps back to report elapsed time, so LogRequest must have run on the
 * same request first. FrequencyModel pairs a label with an hour count. JobAdditional wraps a job
 * and loads, from the local SQLite store, when the user last viewed it and when they applied,
 * raising property changes as those values are set.
 */
using System;
using LanvoTo.API;
using System.Collections.Generic;
using Android.Content;
using System.Threading.Tasks;
using com.lanvoto.app;
using System.ComponentModel;
using Android.Runtime;
using Android.Util;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using Android.App;
using LanvoTo.Shared;
using LanvoTo.Shared.API;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Runtime.CompilerServices;

namespace com.lanvoto.app
{
	public class HttpRequestLog : IHttpRequestLog
	{
		int _requestCount;
		readonly object _locker = new object();

		/// <summary>
		/// The lock gives concurrent requests distinct, increasing IDs, starting at 1 for the first
		/// request.
		/// </summary>
		int NextRequestID()
		{
			int result;
			lock (_locker)
			{
				result = ++_requestCount;
			}
			return result;
		}

		public void LogRequest(HttpRequestMessage request)
		{
			if (request != null)
			{
				int id = NextRequestID();
				// These two keys are the only link between a request and its later response or
				// exception log lines.
				request.Properties["!LOGID!"] = id;
				request.Properties["!CreatedUTC!"] = DateTime.UtcNow;
				Logger.LogInfo("(Req #{0}, {1:T}) -> {2} to {3}", 
					id, DateTime.UtcNow,
					request.Method, request.RequestUri);
			}
		}

		public void LogResponse(HttpResponseMessage response)
		{
			if (response != null) 
			{
				// Both casts throw if the request never went through LogRequest, because the keys
				// would be missing.
				int id = (int)response.RequestMessage.Properties["!LOGID!"];
				DateTime createdUTC = (DateTime)response.RequestMessage.Properties["!CreatedUTC!"];
				DateTime now = DateTime.UtcNow;
				TimeSpan duration = (now - createdUTC);
				string serverReqID = response.GetRequestID();

				// Any status outside the 2xx range is logged at error priority.
				LogPriority traceLevel = response.IsSuccessStatusCode ? LogPriority.Info : LogPriority.Error;

				// The duration prints with six decimals; for example, 1.5 seconds shows as
				// 1.500000s.
				Logger.Log(traceLevel, "(Resp #{0}, {1:T}, {2:n6}s) -> HTTP {3}, Server ID: {4}",
					id, now, duration.TotalSeconds,
					response.StatusCode, serverReqID);

				// Handle all commom validation issues
				if (response.StatusCode == HttpStatusCode.BadRequest)
				{
					try
					{
						Task<DeserializationResult<ObjectValidationErrors>> errorsTask = response.DeserializeAs<ObjectValidationErrors>();
						// Blocks the calling thread until the body is parsed. Any failure here,
						// including a body that isn't a validation-error object, lands in the
						// empty catch below, so logging doesn't disturb the response.
						errorsTask.Wait();

						if (errorsTask.IsCompleted && errorsTask.Result.Success)
						{
							var errors = errorsTask.Result.Result;

							Logger.LogError("ObjectValidationErrors returned:");

							if (errors.Errors != null)
							{
								foreach (string error in errorsTask.Result.Result.Errors)
								{
									Logger.LogError(error);
								}
							}

							if (errors.MemberErrors != null && errors.MemberErrors.Count > 0)
							{
								foreach (KeyValuePair<string, string> kvp in errors.MemberErrors)
								{
									Logger.LogError("Member: {0}; Error: {1}", kvp.Key, kvp.Value);
								}
							}
						}
					}
					catch (Exception)
					{ // We don't care about this. If we fail to do this, the code will throw an exception later which will 
					  // be more visible. This is mainly here for our tracking purposes
					}
				}
			}
		}

		public void LogException(APIRequestFailedException exception)
		{
			if (exception != null && exception.Request != null)
			{
				// Requests attached to exceptions must also have gone through LogRequest, or these
				// casts throw.
				int id = (int)exception.Request.Properties["!LOGID!"];
				DateTime createdUTC = (DateTime)exception.Request.Properties["!CreatedUTC!"];
				DateTime now = DateTime.UtcNow;
				TimeSpan duration = (now - createdUTC);
				Logger.LogError("(EXCEPTION #{0}, {1:T}, {2:n6}s) -> : {3}",
					id, now, duration.TotalSeconds,
					exception.Message);
				Logger.LogException(exception);
			}
		}
	}

	public class FrequencyModel
	{
		public string Description
		{
			get;
			private set;
		}

		public int Hours
		{
			get;
			private set;
		}

		public FrequencyModel(string description, int hours)
		{
			Description = description;
			Hours = hours;
		}

		#region Object

		/// <summary>
		/// Returning Description means anything that displays this object through ToString shows
		/// the label rather than the type name.
		/// </summary>
		public override string ToString()
		{
			return Description;
		}

		#endregion	
	}

	public class JobAdditional : BindableBase
	{
        /// <summary>
        /// Holds the pair of SQLite lookups. LoadTask exposes its current run, and Refresh resets
        /// it.
        /// </summary>
        private ReusableLazyTask _loadTask;

        public bool IsDummy
        {
            get
            {
                return JobAdditional.IsDummyJob(this);
            }
        }
        
        public static bool IsDummyJob(JobAdditional jobAdditional)
        {
            // Uses reference equality, so only the shared Dummy instance counts, not any other
            // instance.
            return object.ReferenceEquals(Dummy, jobAdditional);
        }

		#region Job

		LanvoTo.API.Job _job;

		LanvoTo.API.Job Job
		{
			// Falls back to DeletedJob when no job was set, which is always the case for Dummy.
			get { return _job ?? LanvoTo.API.Job.DeletedJob; }
			set { _job = value; }
		}

		#endregion

		#region LastViewedUTC

		DateTime? _lastViewedUTC;

		public DateTime? LastViewedUTC
		{
			get { return _lastViewedUTC; }
			set { SetProperty(ref _lastViewedUTC, value); }
		}

		#endregion

		#region AppliedUTC

		DateTime? _appliedUTC;

		public DateTime? AppliedUTC
		{
			get { return _appliedUTC; }
			set { SetProperty(ref _appliedUTC, value); }
		}

		#endregion

		#region Basket

		public bool InBasket
		{
			// Reads basket membership from AppModel on every access. Nothing here caches it or
			// raises a change notification for it.
			get { return AppModel.Instance.IsInJobBasket(this.Job.PermanentID); }
		}

		#endregion

        private JobAdditional()
        {
			// The loader reads Job when it runs, not when it is built, so the public constructor
			// has already assigned the job by then. Each lookup is waited on in turn, so both
			// properties are set before the completed task is returned.
			_loadTask = new ReusableLazyTask(() => 
            {
                SQLiteData.Instance.GetJobView(Job.PermanentID).ContinueWith(
                    jv => 
                    {
                        if (jv.Result != null)
                        {
                            // The stored value is a tick count. SpecifyKind marks it as UTC
                            // without shifting the time.
                            LastViewedUTC = DateTime.SpecifyKind(new DateTime(jv.Result.LastViewedUTC), DateTimeKind.Utc);
                        }
                        else
                        {
                            // A missing row clears the value, so a refresh after the record is
                            // gone resets it to null.
                            LastViewedUTC = null;
                        }
                    }).Wait(true, true);
                    
                SQLiteData.Instance.GetJobApplication(Job.PermanentID).ContinueWith(
                    ja =>
                    {
                        if (ja.Result != null)
                        {
                            AppliedUTC = DateTime.SpecifyKind(new DateTime(ja.Result.ApplicationDate), DateTimeKind.Utc);
                        }
                        else
                        {
                            AppliedUTC = null;
                        }
                    }).Wait(true, true);

                return TaskHelpers.CompletedTask;
            });            
        }

        public JobAdditional(LanvoTo.API.Job job, bool loadImmediately = false) : this()
        {
            job.ThrowIfNull("job");
            Job = job;
			
			if (loadImmediately)
			{
				_loadTask.EnsureHasRun();
			}
        }

        /// <summary>
        /// Built with the private constructor, so it has no job and Job resolves to DeletedJob.
        /// </summary>
        static public readonly JobAdditional Dummy = new JobAdditional();

        public Task LoadTask
        {
            get { return _loadTask.Task; }
        }

        public Task Refresh()
        {
            // Discards the previous run so the next load rereads both values, then returns the
            // task for that new run.
            _loadTask.Reset(true);

            return _loadTask.Task;
        }
    }
}
