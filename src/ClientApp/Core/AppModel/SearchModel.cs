/*
 * Runs a job search and serves its results to the UI page by page. Run resets FirstPageTask, which
 * wraps GetFirstPage: that method fetches the matching job IDs, the jobs on the first page and
 * their local view and application records. Later pages are appended on demand by EnsurePageLoaded
 * as ResultsPageTask entries and chained through SetupPageContinuation. Callers then read jobs by
 * overall position through GetJob or GetJobFull. Most state is guarded by one lock, and
 * ResultsPageAdded is raised on the main thread after each page arrives, including an empty first
 * page.
 */
using LanvoTo.API;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Xml;
using System;
using Android.Content;

namespace com.lanvoto.app
{
    public class SearchModel : AsyncBindableBase
    {
        /// <summary>
        /// Raised with a 1-based page number; the results argument can be null when a later page
        /// failed to load.
        /// </summary>
        public event Action<SearchModel, JobSearchResults, int> ResultsPageAdded;

        /// <summary>
        /// Guards the page list, the counters and the loading flags; the property setters take it
        /// again while it is already held, which works because C# locks are re-entrant.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Set only by the id constructor; the Search getter blocks on it so that callers never see
        /// the default search half built.
        /// </summary>
        private Task _searchLoad;

        private JobSearch _search;
        private IndustrySelections _industries;

        /// <summary>
        /// Index i holds the page requested with Page = i + 1, so index 0 is the first page.
        /// </summary>
        private List<ResultsPageTask> _pageTasks;
        private ReusableLazyTask FirstPageTask;

        private JobSearchResults _firstPage;
        private Exception _searchException;
        /// <summary>
        /// Count of job IDs already fetched across all loaded pages; EnsurePageLoaded stops adding
        /// pages once it equals ResultCount.
        /// </summary>
        private int _availableResultCount;
        private bool _isLoadingFirstPage;
        private bool _isLoadingNextPage;

        public bool IsSavedSearch { get; private set; }

        public string ID { get; private set; }

        private SearchModel()
        {
            _pageTasks = new List<ResultsPageTask>();
            // Both construction paths share this setup, so every instance has an empty page list
            // and a first-page loader before Search is assigned.
            FirstPageTask = new ReusableLazyTask(GetFirstPage, false, "JobSearch", false);
        }

        public SearchModel(string id) : this()
        {
            ID = id;

            // The default search is created only after core data has loaded, so until then Search
            // blocks and then falls back to the placeholder.
            _searchLoad = AppModel.Instance.CoreDataTask.ContinueWith(t =>
            {
                Search = AppModel.Instance.CreateDefaultSearch();
            });
        }

        public SearchModel(SavedJobSearch savedSearch) : this()
        {
            IsSavedSearch = true;
            ID = savedSearch.ID;
            Search = savedSearch.Clone();
        }

        /// <summary>
        /// With cloneSearch false the caller's own object is kept, and the Search setter below
        /// overwrites its JobIDsOnly and PageSize.
        /// </summary>
        public SearchModel(JobSearch search, string id, bool cloneSearch=true) : this()
        {
            ID = id;

            if (cloneSearch)
            {
                this.Search = search.Clone();
            }
            else
            {
                this.Search = search;
            }
        }

        void OnResultsPageAdded(JobSearchResults results, int pageNo)
        {
            // Loading runs on background threads, so handlers are marshalled to the main thread
            // before they run.
            AppModel.RunOnMainThread(() =>
            {
                if (ResultsPageAdded != null)
                {
                    ResultsPageAdded(this, results, pageNo);
                }
            });
        }

        public bool IsLoadingSearch
        {
            // True while no real search has been assigned, because the Search getter substitutes
            // the shared placeholder for null.
            get { return Search is PlaceholderJobSearch; }
        }

        public JobSearch Search
        {
            get
            {
                if (_search == null && _searchLoad != null)
                {
                    _searchLoad.Wait();
                }

                // Never returns null, so callers can read PageSize and other members without
                // checking.
                return _search ?? PlaceholderJobSearch.Instance;
            }
            private set
            {
                if (SetProperty(ref _search, value))
                {
                    if (_search != null)
                    {
                        // The search asks only for IDs; job details are fetched separately by ID
                        // for each page.
                        if (!_search.JobIDsOnly)
                        {
                            _search.JobIDsOnly = true;
                        }
                        // Forcing the preferred page size keeps GetJobKey's position arithmetic in
                        // step with what the server actually returns per page.
                        var pageSize = AppModel.PreferredSearchPageSize;
                        if (_search.PageSize != pageSize || !_search.PageSize.HasValue)
                        {
                            _search.PageSize = pageSize;
                        }

                        // Industry selections need both the core industry list and this search, so
                        // they are built only after core data has loaded.
                        AppModel.Instance.CoreDataTask.ContinueWith(t => Industries = new IndustrySelections(AppModel.Instance.Industries, _search));
                    }
                    else
                    {
                        Industries = null;
                    }

                    // IsLoadingSearch is computed from Search, so its change is raised whenever
                    // Search changes.
                    OnPropertyChanged("IsLoadingSearch");
                }
            }
        }

        public IndustrySelections Industries {
            get { return _industries; }
            private set { SetProperty(ref _industries, value, "Industries"); }
        }

        public JobSearchResults FirstPage
        {
            get
            {
                lock (_locker)
                {
                    return _firstPage;
                }
            }
            private set
            {
                lock (_locker)
                {
                    SetProperty(ref _firstPage, value);
                }
            }
        }

        public Exception SearchException
        {
            get
            {
                lock (_locker)
                {
                    return _searchException;
                }
            }
            private set
            {
                lock (_locker)
                {
                    SetProperty(ref _searchException, value);
                }
            }
        }

        public int ResultCount
        {
            get
            {
                lock (_locker)
                {
                    // Total matches reported by the first page, not the number already fetched;
                    // zero before the first page arrives.
                    return FirstPage != null ? FirstPage.JobCount : 0;
                }
            }
        }

        public int AvailableResultCount
        {
            get
            {
                lock (_locker)
                {
                    return _availableResultCount;
                }
            }
        }

        public bool IsLoadingFirstPage {
            get
            {
                lock (_locker)
                {
                    return _isLoadingFirstPage;
                }
            }
            set
            {
                lock (_locker)
                {
                    SetProperty(ref _isLoadingFirstPage, value);
                }
            }
        }

        public bool IsLoadingNextPage
        {
            get
            {
                lock (_locker)
                {
                    return _isLoadingNextPage;
                }
            }
            set
            {
                lock (_locker)
                {
                    SetProperty(ref _isLoadingNextPage, value);
                }
            }
        }

        /// <summary>
        /// The state reset runs under the lock so readers never see an old FirstPage next to new
        /// loading flags.
        /// </summary>
        async Task GetFirstPage()
        {
            lock (_locker)
            {
                _availableResultCount = 0;
                FirstPage = null;
                SearchException = null;
                // Clearing the page list drops every earlier page, so positions are mapped again
                // against the new results.
                _pageTasks.Clear();
                IsLoadingFirstPage = true;
                // IsLoadingNextPage also stays set until the first page is done, which keeps more
                // pages from being requested too early.
                IsLoadingNextPage = true;
            }

            JobSearchResults results = null;

            try
            {
                // The page size is reapplied here in case the search object was changed after it
                // was assigned.
                Search.PageSize = AppModel.PreferredSearchPageSize;

                results = await APIClient.JobSearchService.Search(Search);
            }
            catch (Exception ex)
            {
                // On failure the exception is published and both flags cleared before rethrowing,
                // so the UI stops showing progress.
                SearchException = ex;

                lock (_locker)
                {
                    IsLoadingFirstPage = false;
                    IsLoadingNextPage = false;
                }

                throw ex;
            }

            // With no matches no job fetch or page entry is made; FirstPage is still set below so
            // observers get a result with a count of zero.
            if (results.JobCount != 0)
            {
                try
                {
                    results.Jobs = await APIClient.JobService.GetJobs(results.JobIDs);
                }
                catch (Exception ex)
                {
                    SearchException = ex;

                    lock (_locker)
                    {
                        IsLoadingFirstPage = false;
                        IsLoadingNextPage = false;
                    }

                    throw ex;
                }

                // The local view and application records are loaded before the page is stored, so
                // page 1 is complete as soon as it appears.
                var jobAdditional = await ResultsPageTask.GetJobAdditionalTask(results.Jobs);

                lock (_locker)
                {
                    // The prebuilt first page goes in at index 0 with its jobs already filled, so
                    // its Task getter does not search again.
                    _pageTasks.Add(new ResultsPageTask(this, 1, results, jobAdditional));

                    // Available count is taken from the IDs actually returned; if the ID list is
                    // null or empty the count stays at zero.
                    if (results.JobIDs != null && results.JobIDs.Count > 0)
                    {
                        _availableResultCount = results.JobIDs.Count;
                    }

                    Logger.LogVerbose("Setting IsLoadingFirstPage = false");
                    FirstPage = results;
                    OnResultsPageAdded(results, 1);
                    IsLoadingNextPage = false;
                    IsLoadingFirstPage = false;
                    Logger.LogVerbose("Set IsLoadingFirstPage = false complete");
                }
            }
            else
            {
                lock (_locker)
                {
                    Logger.LogVerbose("No results for search");
                    Logger.LogVerbose("Setting IsLoadingFirstPage to false");
                    FirstPage = results;
                    OnResultsPageAdded(results, 1);
                    IsLoadingFirstPage = false;
                    IsLoadingNextPage = false;
                    Logger.LogVerbose("CallingOnResultsPageAdded");
                }
            }
        }

        /// <summary>
        /// Maps a flat list position to a page index in _pageTasks and an offset within that page.
        /// </summary>
        class JobKey
        {
            public int OverallPosition;
            public int Page;
            public int PagePosition;
        }

        JobKey GetJobKey(int position)
        {
            // Assumes PageSize has a value, which the Search setter guarantees for any search it
            // has assigned.
            var pageSize = Search.PageSize.Value;

            if (position < pageSize)
            {
                return new JobKey
                {
                    Page = 0,
                    PagePosition = position,
                    OverallPosition = position,
                };
            }
            else
            {
                // Example with a page size of 20: position 45 gives offset 5 and page (45 - 5) /
                // 20 = 2, which is index 2 and the third page; position 19 takes the branch above
                // as page 0, offset 19.
                var pagePosition = position % pageSize;

                return new JobKey
                {
                    Page = (position - pagePosition) / pageSize,
                    PagePosition = pagePosition,
                    OverallPosition = position
                };
            }
        }

        /// <summary>
        /// Non-blocking read: returns the job if its page is loaded; otherwise it starts that
        /// page's load and returns null, and it also returns null for a page that has not been
        /// created yet.
        /// </summary>
        Job GetJob(JobKey key)
        {
            lock (_locker)
            {
                if (key.Page < _pageTasks.Count)
                {
                    var task = _pageTasks[key.Page];

                    if (task.Jobs != null)
                    {
                        return task.Jobs[key.PagePosition];
                    }
                    else
                    {
                        // Reading the page's Task starts its load as a side effect; EnsureRun
                        // exists only to make that read.
                        task.EnsureRun();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Waiting version of GetJob that also pairs the job with its local view and application
        /// record.
        /// </summary>
        async Task<JobModel> GetJobFull(JobKey key)
        {
            ResultsPageTask task = null;

            lock (_locker)
            {
                if (key.Page < _pageTasks.Count)
                {
                    task = _pageTasks[key.Page];

                    if (task.Jobs == null)
                    {
                        task.EnsureRun();
                    }
                }
                else
                {
                    // Pages that have not been created are not requested from here;
                    // EnsurePageLoaded is what appends them.
                    return null;
                }
            }

            await task.Task;

            // A failed page load completes without throwing and leaves Jobs null, so null is
            // returned instead.
            if (task.Jobs == null)
            {
                return null;
            }

            // JobAdditional entries line up with Jobs by index because GetJobAdditionalTask builds
            // them in the same order; it is null when extra data failed or the page was empty.
            return new JobModel(task.Jobs[key.PagePosition], task.JobAdditional == null ? null : task.JobAdditional[key.PagePosition]);
        }

        public Job GetJob(int position)
        {
            return GetJob(GetJobKey(position));
        }

        public Task<JobModel> GetJobFull(int position)
        {
            return GetJobFull(GetJobKey(position));
        }

        public void EnsurePageLoaded(int? forPosition)
        {
            // The work runs on the thread pool so the caller never blocks on the lock or on task
            // setup.
            Task.Run(() =>
            {
                lock (_locker)
                {
                    ResultsPageTask task = null;

                    if (forPosition != null)
                    {
                        JobKey key = GetJobKey(forPosition.Value);

                        // A position on a page that already exists never adds a page; only a page
                        // that failed is reset and loaded again.
                        if (key.Page < _pageTasks.Count)
                        {
                            var pageTask = _pageTasks[key.Page];

                            if (pageTask.SearchException != null)
                            {
                                IsLoadingNextPage = true;
                                pageTask.Reset();
                                SetupPageContinuation(key.Page, pageTask);
                            }

                            return;
                        }
                    }

                    // Example: 45 matches with 20 per page gives 20 fetched, then 40, then 45; at
                    // 45 the counts match and no further page is added. With zero matches both are
                    // zero, so nothing is added.
                    if (_availableResultCount == ResultCount)
                    {
                        return;
                    }

                    IsLoadingNextPage = true;
                    // The page number is 1-based while its list index is Count - 1, which is why
                    // the continuation receives that index.
                    _pageTasks.Add(task = new ResultsPageTask(this, _pageTasks.Count + 1));

                    SetupPageContinuation(_pageTasks.Count - 1, task);
                }
            });
        }

        Task SetupPageContinuation(int pageIndex, ResultsPageTask task)
        {
            if (task == null)
            {
                lock (_locker)
                {
                    task = _pageTasks[pageIndex];
                }
            }

            // Reading task.Task starts the load if it is not already running; the continuation
            // runs whether the page succeeded or failed.
            return task.Task.ContinueWith(t =>
            {
                lock (_locker)
                {
                    IsLoadingNextPage = false;
                    // The sum is taken over all pages each time, so a page that failed and is
                    // later retried is counted correctly.
                    _availableResultCount = _pageTasks.Sum(p => p.Results == null ? 0 : p.Results.JobIDs.Count);
                }

                // Raised outside the lock with the 1-based page number; Results is null when the
                // search for this page failed.
                OnResultsPageAdded(task.Results, pageIndex + 1);
            });
        }

        public void Run()
        {
            // FirstPageTask was built around GetFirstPage, and this is the only place the shown
            // code resets it.
            FirstPageTask.Reset(true);
        }

        public Task<string> Save(Context context, string name = null)
        {
            return null;
        }

        public class PlaceholderJobSearch : JobSearch
        {
            private PlaceholderJobSearch()
            {
            }


            private static PlaceholderJobSearch _instance = new PlaceholderJobSearch();

            public static PlaceholderJobSearch Instance
            {
                get { return _instance; }
            }
        }

        public class SaveResult
        {
            
        }

        /// <summary>
        /// One page of results: it keeps its own copy of the search set to its page number, loads
        /// lazily through the Task property, and records failures instead of throwing them.
        /// </summary>
        class ResultsPageTask
        {
            Exception _searchException;

            readonly SearchModel _searchModel;
            readonly JobSearch _search;
            readonly object _locker = new object();

            Task _task;
            JobSearchResults _results;
            JobCollection _jobs;
            List<JobAdditional> _jobAdditional;

            /// <summary>
            /// Setting this also publishes the value on the owning SearchModel, so a page failure
            /// or its clearing shows up as the model's SearchException.
            /// </summary>
            public Exception SearchException
            {
                get { return _searchException; }
                private set
                {
                    _searchException = value;
                    _searchModel.SearchException = value;
                }
            }

            public Task Task
            {
                get
                {
                    // Jobs already loaded means there is nothing to run; otherwise a load is
                    // created at most once until it finishes and clears _task.
                    lock (_locker)
                    {
                        if (Jobs != null)
                        {
                            return _task ?? TaskHelpers.CompletedTask;
                        }

                        if (_task == null)
                        {
                            _task = CreateTask();
                        }

                        return _task;
                    }
                }
            }

            internal async Task CreateTask()
            {
                JobCollection jobs = null;
                JobSearchResults results = null;

                // Results are already present for the prebuilt first page or after a Reset that
                // kept them, so only the jobs are fetched again by ID.
                if (Results == null)
                {
                    try
                    {
                        results = await APIClient.JobSearchService.Search(Search);
                        var searchXml = APITypes.ToString(Search, new XmlWriterSettings { Indent = true, IndentChars = " ", NewLineOnAttributes = false }, false);

                        Logger.LogVerbose("Sending search XML:");
                        // Splitting on each of the two characters and dropping empty entries logs
                        // one XML line per log entry for either line ending.
                        foreach (var line in searchXml.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                        {
                            Logger.LogVerbose(line);
                        }

                        jobs = await APIClient.JobService.GetJobs(results.JobIDs);

                        SearchException = null;
                    }
                    catch (Exception ex)
                    {
                        // Errors are stored rather than rethrown, so awaiting Task never faults;
                        // callers check Jobs or SearchException instead.
                        SearchException = ex;
                    }

                    lock (_locker)
                    {
                        _results = results;
                        _jobs = jobs;
                    }
                }
                else
                {
                    try
                    {
                        jobs = await APIClient.JobService.GetJobs(Results.JobIDs);

                        SearchException = null;
                    }
                    catch (Exception ex)
                    {
                        SearchException = ex;
                    }

                    lock (_locker)
                    {
                        _jobs = jobs;
                    }
                }

                // Failures in the local extra data are ignored, so a page can have jobs with no
                // JobAdditional.
                try
                {
                    await GetJobAdditionalTask(jobs, this);
                }
                catch (Exception)
                {
                }

                lock (_locker)
                {
                    // Clearing the task lets a page whose Jobs is still null be loaded again on
                    // the next Task read, while a loaded page returns a completed task.
                    _task = null;
                }
            }

            internal static async Task<List<JobAdditional>> GetJobAdditionalTask(List<Job> jobs, ResultsPageTask target=null)
            {
                if (jobs != null && jobs.Count > 0)
                {
                    var jobAdditional = new List<JobAdditional>(jobs.Count);
                    // Both local queries are started before either is awaited, so they run at the
                    // same time.
                    var jobViewsTask = SQLiteData.Instance.GetJobViews(jobs.Select(j => j.PermanentID));
                    var jobApplicationsTask = SQLiteData.Instance.GetJobApplications(jobs.Select(j => j.PermanentID));

                    var jobViews = await jobViewsTask;
                    var jobApplications = await jobApplicationsTask;

                    foreach (var j in jobs)
                    {
                        // Records are matched to jobs by PermanentID; a job with no record gets
                        // null dates.
                        var jv = jobViews.FirstOrDefault(jv1 => jv1.PermanentID == j.PermanentID);
                        var ja = jobApplications.FirstOrDefault(ap => ap.PermanentID == j.PermanentID);

                        // The stored values are treated as ticks when turned into DateTime values;
                        // the list keeps job order so it can be indexed by page position.
                        jobAdditional.Add(new JobAdditional(j, false)
                        {
                            AppliedUTC = ja == null ? (DateTime?)null : new DateTime(ja.ApplicationDate),
                            LastViewedUTC = jv == null ? (DateTime?)null : new DateTime(jv.LastViewedUTC),
                        });
                    }

                    if (target != null)
                    {
                        lock (target._locker)
                        {
                            target.JobAdditional = jobAdditional;
                        }
                    }

                    return jobAdditional;
                }

                // Null and empty job lists both produce null rather than an empty list.
                return null;
            }

            public JobSearchResults Results
            {
                get
                {
                    lock (_locker)
                    {
                        return _results;
                    }
                }
            }

            public JobCollection Jobs
            {
                get
                {
                    lock (_locker)
                    {
                        return _jobs;
                    }
                }
            }

            public List<JobAdditional> JobAdditional
            {
                get
                {
                    lock (_locker)
                    {
                        return _jobAdditional;
                    }
                }
                private set
                {
                    lock (_locker)
                    {
                        _jobAdditional = value;
                    }
                }
            }

            public JobSearch Search
            {
                get { return _search; }
            }

            public ResultsPageTask(SearchModel searchModel, int page, JobSearchResults results=null, List<JobAdditional> jobAdditional=null)
            {
                _searchModel = searchModel;
                // The search is cloned so that later changes to the model's search never change a
                // page already created.
                _search = searchModel.Search.Clone();
                _search.JobIDsOnly = true;
                _search.Page = page;

                if (results != null)
                {
                    _results = results;

                    if (Results.Jobs != null)
                    {
                        _jobs = Results.Jobs;
                    }

                    _jobAdditional = jobAdditional;
                }
            }

            /// <summary>
            /// Results are kept, so after a reset the next load fetches jobs by the stored IDs
            /// without running the search again, unless the search itself failed and left them
            /// null.
            /// </summary>
            public void Reset()
            {
                lock (_locker)
                {
                    _searchException = null;
                    _jobs = null;
                    _jobAdditional = null;
                    _task = null;
                }
            }

            public void EnsureRun()
            {
                if (Task == null)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
