/*
 * Keeps the app's local SQLite records: which jobs were viewed and applied for, saved answers to
 * application form questions, and which messages have been seen. A lazily built single instance
 * wraps a connection from the base repository, and every public method first awaits GetConnection
 * before reading or writing rows. InitialiseDB runs version-dependent cache cleanup before
 * creating this class's four tables. Question answers are written by StoreQuestionsAnswers and
 * read back by AssignQuestionAnswers; both walk nested multi-fields and key each answer by a
 * slash-joined path of field IDs. Times are stored as DateTime ticks in long columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvoTo.API;
using SQLite;
using Android.App;
using System.Xml;
using System.Runtime.Serialization;
using System.Text;
using System.IO;

namespace com.lanvoto.app
{
    public class SQLiteData : SQLiteAPIRepository
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default mode builds the instance once even if several threads ask
        /// for it at the same moment, so all callers of Instance share the same "db.sqlite"
        /// repository.
        /// </summary>
        private static readonly Lazy<SQLiteData> _instance = new Lazy<SQLiteData>(() => new SQLiteData("db.sqlite"));
        public static SQLiteData Instance { get { return _instance.Value; } }

        private static readonly TimeSpan OldDataCutOff = new TimeSpan(28, 0, 0, 0);   // old data cut off is 28-day (or older)

        public SQLiteData(string dbName = "db.sqlite")
            : base(dbName)
        {
        }

        /// <summary>
        /// In release builds, a change of app version since the last run drops the two cache tables
        /// and flags the change log for display. Debug builds never show it. In release builds with
        /// an unchanged version the flag is left as it was.
        /// </summary>
        protected override Task InitialiseDB(SQLiteAsyncConnection connection)
        {
            var lastRunVersion = AppModel.LastRunVersion;
            var latestVersion = Application.Context.Resources.GetString(Resource.String.app_version);
            var isDebug = Application.Context.Resources.GetBoolean(Resource.Boolean.is_debug);

            Task t = null;

            if (!isDebug)
            {
                if (lastRunVersion != latestVersion)
                {
                    AppModel.ShouldShowChangeLog = true;

                    Logger.LogInfo("Dropping cache tables");
                    t = connection.DropTableAsync<ObjectCache>()
                        .Then(t1 => connection.DropTableAsync<CheckedWebServiceVersion>());
                    AppModel.LastRunVersion = latestVersion;
                }
            }
            else
                AppModel.ShouldShowChangeLog = false;

            // The drop, when scheduled, is chained ahead of the base initialisation so the base
            // code runs only after the cache tables are gone.
            if (t != null)
                t = t.Then(() => base.InitialiseDB(connection));
            else
                t = base.InitialiseDB(connection);
            
            // ContinueWith runs whatever the outcome of the earlier chain and discards its result,
            // so this class's tables are still created if a drop or the base initialisation fails.
            return t.ContinueWith<object>(task => null)
                .Then(o => connection.CreateTablesAsync<JobView, JobApplication, QuestionAnswer, MessageLog>());
        }

        /// <summary>
        /// Records an application and makes sure the job also counts as viewed at least as late as
        /// the application time. With no date given, the current UTC time is used for both rows.
        /// </summary>
        public async Task InsertOrUpdateJobApplication(string permanentID, DateTime? applicationDate = null) 
        {
            var connection = await this.GetConnection();

            applicationDate = applicationDate ?? DateTime.UtcNow;

            var existingJobApplication = await connection.FindAsync<JobApplication>(ja => ja.PermanentID == permanentID);
            if (existingJobApplication == null)
            {
                // no existing job application, add one now
                await connection.InsertAsync(new JobApplication {
                    PermanentID = permanentID,
                    ApplicationDate = applicationDate.Value.Ticks
                });
            }
            else
            {
                // existing job application in place - update the date
                 existingJobApplication.ApplicationDate = applicationDate.Value.Ticks;
                await connection.UpdateAsync(existingJobApplication);
            }

            var jobView = await connection.FindAsync<JobView>(jv => jv.PermanentID == permanentID);
            if (jobView == null)
            {
                await connection.InsertAsync(new JobView() {
                    PermanentID = permanentID,
                    LastViewedUTC = applicationDate.Value.Ticks
                });
            }
            else if (new DateTime(jobView.LastViewedUTC) < applicationDate.Value)
            {
                jobView.LastViewedUTC = applicationDate.Value.Ticks;
                await connection.UpdateAsync(jobView);
            }
        }

        public Task<JobView> GetJobView(string permanentID)
        {
            return GetConnection().Then(c => c.FindAsync<JobView>(jv => jv.PermanentID == permanentID));
        }

        /// <summary>
        /// Unlike InsertOrUpdateJobApplication, this overwrites the view time unconditionally, even
        /// with an earlier newViewTime.
        /// </summary>
        public Task SetJobViewedNow(string permanentID, DateTime? newViewTime = null)
        {
            return GetConnection().Then(connection => connection.FindAsync<JobView>(r => r.PermanentID == permanentID)
                .Then(r => {
                    if (r == null)
                        return connection.InsertAsync(new JobView() {
                            PermanentID =  permanentID,
                            LastViewedUTC = (newViewTime ?? DateTime.UtcNow).Ticks
                        });
                    else {
                        r.LastViewedUTC = (newViewTime ?? DateTime.UtcNow).Ticks;
                        return connection.UpdateAsync(r);
                    }
                })
            );
        }

        public Task<JobApplication> GetJobApplication(string permanentID)
        {
            return GetConnection().Then(c => c.FindAsync<JobApplication>(ja => ja.PermanentID == permanentID));
        }

        /// <summary>
        /// Any JobApplication row for the ID, whatever its date, counts as applied.
        /// </summary>
        public async Task<bool> HasAppliedFor(string permanentID)
        {
            var connection = await this.GetConnection();
            var jobApplication = await connection.FindAsync<JobApplication>(js => js.PermanentID == permanentID);
            return jobApplication != null;
        }

        /// <summary>
        /// One "?" placeholder is built per ID, matching the parameters array element for element.
        /// For example, three IDs give "IN(?,?,?)" with three bound values. permanentIDs is
        /// enumerated twice, so it should yield the same sequence each time.
        /// </summary>
        public Task<List<JobView>> GetJobViews(IEnumerable<string> permanentIDs)
        {
            object[] parameters = permanentIDs.Select(s => (object)s).ToArray();

            return GetConnection()
                .Then(c => 
                    c.QueryAsync<JobView>("SELECT * FROM JobView WHERE PermanentID IN("
                        + String.Join(",", permanentIDs.Select(p => "?")) + ")",  parameters));
        }

        public Task<List<JobApplication>> GetJobApplications(IEnumerable<string> permanentIDs)
        {
            object[] parameters = permanentIDs.Select(s => (object)s).ToArray();

            return GetConnection()
                .Then(c => 
                    c.QueryAsync<JobApplication>("SELECT * FROM JobApplication WHERE PermanentID IN("
                        + String.Join(",", permanentIDs.Select(p => "?")) + ")",  parameters));
        }

        public async Task<int> GetJobApplicationCount()
        {
            var connection = await this.GetConnection();
            return await connection.Table<JobApplication>().CountAsync();
        }

        /// <summary>
        /// The three deletes run as separate statements, one after another. MessageLog rows are not
        /// touched.
        /// </summary>
        public async Task ClearAppsAndJobViewsAndStoredAnswers()
        {
            var connection = await this.GetConnection();
            await connection.ExecuteAsync("DELETE FROM JobView");
            await connection.ExecuteAsync("DELETE FROM JobApplication");
            await connection.ExecuteAsync("DELETE FROM QuestionAnswer");
        }

        /// <summary>
        /// Nested field IDs are joined with "/". Prefixes ["a","b"] and id "c" give "a/b/c". Null
        /// or empty prefixes give "/c", because the empty joined prefix still takes a separator, so
        /// top-level answers are stored under a leading slash.
        /// </summary>
        public string MakeQuestionPath(IEnumerable<string> idPrefixes, string id)
        {
            return string.Join("/",
                                string.Join("/", idPrefixes ?? Enumerable.Empty<string>()),
                                id);
        }

        /// <summary>
        /// Fills in form field values from answers saved by StoreQuestionsAnswers. Fields with no
        /// stored answer, or with one that cannot be loaded or validated, keep their current value.
        /// </summary>
        public async Task AssignQuestionAnswers(JobApplicationForm applicationForm)
        {
            if (applicationForm == null || applicationForm.Fields == null)
                return;

            var connection = await GetConnection();
            await this.AssignQuestionAnswers((applicationForm.Fields), connection);

        }
        /// <param name="connection">A valid SQLite connection - NOTE: the caller owns this connection.</param>
        private async Task AssignQuestionAnswers(IEnumerable<FormField> fields, 
                                                 SQLiteAsyncConnection connection, 
                                                 IEnumerable<string> idPrefixes = null)
        {
            // for each question that has an answer, check for an answer in the DB
            foreach (var field in fields.Where(f => f != null))
            {
                await AssignQuestionAnswer(field, connection, idPrefixes);
            }
        }

        /// <summary>
        /// A multi-field holds no answer of its own. Its children are visited with its ID appended
        /// to a fresh copy of the prefix list, so sibling branches never share or alter one
        /// another's prefixes.
        /// </summary>
        private async Task AssignQuestionAnswer(FormField field, SQLiteAsyncConnection connection, IEnumerable<string> idPrefixes)
        {
            var multiField = field as FormMultiField;
            if (multiField != null)
            {
                var newPrefixes = new List<string>(idPrefixes ?? Enumerable.Empty<string>());
                newPrefixes.Add(multiField.ID);
                await this.AssignQuestionAnswers(multiField.Fields, connection, newPrefixes);
                return;
            }

            // This path must be built the same way as in StoreQuestionAnswer, or stored answers
            // will not be found.
            var id = this.MakeQuestionPath(idPrefixes, field.ID);
            // fetch the answer from the DB
            var fieldAnswer = await connection.FindAsync<QuestionAnswer>(qa => qa.QuestionIDPath == id);

            FormFieldValue fieldValue = null;
            if (fieldAnswer != null)
            {
                Logger.LogVerbose("Loading stored answer for field id {0}", id);
                // load the value from the stored xml
                // if there's any kind of problem, then just continue
                fieldValue = LoadFieldValue(field, fieldAnswer.AnswerXML);
                // A null here covers a malformed stored XML and any field type other than text or
                // selection, as LoadFieldValue returns null for both.
                if (fieldValue == null)
                    return;
                Logger.LogVerbose("Answer for field id {0} loaded successfully", id);

                // make sure the get value that we have is valid if this a controlled field
                var selField = field as FormSelectionField;
                if (selField != null)
                {
                    var newSelValue = fieldValue as FormFieldSelectionValue;
                    if (newSelValue == null)
                        // somehow the value isn't the right type
                        return;
                    // A stored selection is applied only if one available value matches both its
                    // Text and its ID. A null Text or ID on an available value is compared as "".
                    // This stops a saved choice being restored after the form's options have
                    // changed.
                    if (selField.AvailableValues == null || selField.AvailableValues.Count == 0
                        || !selField.AvailableValues.Any(v => (v.Text ?? "").Equals(newSelValue.Text) && (v.ID ?? "").Equals(newSelValue.ID)))
                        // couldn't find a match - the answer is invalid
                        return;
                }

                field.Value = fieldValue;
            }
        }

        /// <summary>
        /// Picks the value type from the field type and deserializes the stored DataContract XML
        /// into it. Only text and selection fields are supported. Any error in parsing yields null
        /// unless throwOnError is set, and the callers in this class never set it.
        /// </summary>
        private static FormFieldValue LoadFieldValue(FormField forField, string objData, bool throwOnError = false)
        {
            if (objData == null)
                return null;

            Type dataType = null;

            if (forField is FormTextField)
                dataType = typeof(FormFieldTextValue);
            else if (forField is FormSelectionField)
                dataType = typeof(FormFieldSelectionValue);

            if (dataType == null)
                return null;

            try
            {
                var serializer = new DataContractSerializer(dataType);
                using (var stringreader = new StringReader(objData))
                using (var xmlReader = XmlReader.Create(stringreader))
                {
                    // The true argument makes the serializer check that the root element name
                    // matches the expected type before reading.
                    return (FormFieldValue)serializer.ReadObject(xmlReader, true);    
                }
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
            }

            return null;
        }
            
        /// <summary>
        /// Skips null fields, fields with no value, and file values, so file uploads are never
        /// saved as answers.
        /// </summary>
        public static readonly Func<FormField, bool> DefaultShouldStorePredicate =
            new Func<FormField, bool>(f => f != null && f.Value != null && !(f.Value is FormFieldFileValue));
        /// <summary>
        /// Stores the question's value as it was entered an application in the database
        /// </summary>
        /// <param name="applicationform">The JobApplicationForm from the API describing all the questions</param>
        /// <param name="shouldStorePredicate">An optional function that determines if a FormField should be stored. If not provided, then <see cref="DefaultShouldStorePredicate" />, which excludes empty values and file values, will be used.</param>
        public async Task StoreQuestionsAnswers(JobApplicationForm applicationForm, Func<FormField, bool> shouldStorePredicate = null)
        {
            if (applicationForm == null || applicationForm.Fields == null)
                return;

            var connection = await GetConnection();

            shouldStorePredicate = shouldStorePredicate ?? DefaultShouldStorePredicate;

            await this.StoreQuestionsAnswers(applicationForm.Fields, connection, shouldStorePredicate);
        }

        /// <param name="connection">A valid SQLite connection - NOTE: the caller owns this connection.</param>
        /// <param name="shouldStorePredicate">A function that determines if a FormField should be stored.</param>
        private async Task StoreQuestionsAnswers(IEnumerable<FormField> fields,
                                                 SQLiteAsyncConnection connection,
                                                 Func<FormField, bool> shouldStorePredicate,
                                                 IEnumerable<string> idPrefixes = null)
        {
            // for each question, store its answer in the DB
            foreach (var field in fields.Where(f => f != null))
            {
                // Fields are stored one at a time, awaiting each before the next, so all database
                // calls on the shared connection run in order.
                await StoreQuestionAnswer(field, connection, shouldStorePredicate, idPrefixes);
            }
        }

        /// <summary>
        /// The predicate is not applied to multi-fields themselves. Their children are always
        /// visited, and each child is tested on its own.
        /// </summary>
        private async Task StoreQuestionAnswer(FormField field,
                                               SQLiteAsyncConnection connection,
                                               Func<FormField, bool> shouldStorePredicate,
                                               IEnumerable<string> idPrefixes)
        {
            var multiField = field as FormMultiField;
            if (multiField != null)
            {
                var newPrefixes = new List<string>(idPrefixes ?? Enumerable.Empty<string>());
                newPrefixes.Add(multiField.ID);
                await this.StoreQuestionsAnswers(multiField.Fields, connection, shouldStorePredicate, newPrefixes);
                return;
            }

            // With the default predicate a null value never gets past this check, so the delete
            // branch below is reached only when a custom predicate accepts fields with null
            // values.
            if (!shouldStorePredicate(field))
                return;

            var id = this.MakeQuestionPath(idPrefixes, field.ID);

            // fetch the answer from the DB
            var fieldAnswer = await connection.FindAsync<QuestionAnswer>(qa => qa.QuestionIDPath == id);
            if (field.Value == null)
            {
                if (fieldAnswer != null)
                    await connection.DeleteAsync(fieldAnswer);
            }
            else
            {
                if (fieldAnswer != null)
                {
                    // The value is serialized by APITypes.ToString, and the result must be
                    // readable by LoadFieldValue for AssignQuestionAnswer to restore it.
                    fieldAnswer.AnswerXML = APITypes.ToString(field.Value);
                    await connection.UpdateAsync(fieldAnswer);
                }
                else
                {
                    fieldAnswer = new QuestionAnswer();
                    fieldAnswer.QuestionIDPath = id;
                    fieldAnswer.AnswerXML = APITypes.ToString(field.Value);
                    await connection.InsertAsync(fieldAnswer);
                }
            }

        }

        /// <summary>
        /// Returns the local log row for a message, creating it on first sight. A Seen of 0 means
        /// not yet read. Otherwise it holds the ticks of the message's ReadUTC, so messages already
        /// read on the server start out as seen.
        /// </summary>
        public async Task<MessageLog> GetMessageLog(Message msg)
        {
            var connection = await GetConnection();

            // try to find the message in the local log
            var msgLog = await connection.FindAsync<MessageLog>(m => m.MessageID == msg.ID);

            if (msgLog == null)
            {
                // not there, insert it and then return the new object
                msgLog = new MessageLog();
                msgLog.MessageID = msg.ID;
                msgLog.Seen = msg.ReadUTC == null ? 0 : msg.ReadUTC.Value.Ticks;
                await connection.InsertAsync(msgLog);
            }

            return msgLog;
        }

        /// <summary>
        /// Returns one log per message, in the same order as msgs, mixing existing rows with newly
        /// made ones.
        /// </summary>
        public async Task<List<MessageLog>> GetMessageLogs(IEnumerable<Message> msgs)
        {
            List<MessageLog> result = new List<MessageLog>();

            // An empty or null input returns an empty list without opening a connection.
            if (!msgs.NotNullAndAny())
                return result;
            
            var connection = await GetConnection();

            List<MessageLog> msgLogs = new List<MessageLog>();

            // try to find the messages in the local log
            foreach(var msg in msgs)
            {
                MessageLog msgLog = await connection.FindAsync<MessageLog>(m => m.MessageID == msg.ID);
                if (msgLog == null)
                {
                    // not there, insert it and then return the new object
                    msgLog = new MessageLog();
                    msgLog.MessageID = msg.ID;
                    msgLog.Seen = msg.ReadUTC == null ? 0 : msg.ReadUTC.Value.Ticks;
                    msgLogs.Add(msgLog);
                }
                result.Add(msgLog);
            }

            // New rows are collected during the loop and inserted together in one call after it,
            // instead of one insert per message.
            if (msgLogs.Count > 0)
                await connection.InsertAllAsync(msgLogs);

            return result;
        }

        /// <summary>
        /// Marks each listed message as seen at the current UTC time. IDs with no log row are
        /// skipped rather than created, so GetMessageLog or GetMessageLogs must have run for a
        /// message first.
        /// </summary>
        public async Task SetMessageLogsSeen(IEnumerable<string> msgIDs)
        {
            if (!msgIDs.NotNullAndAny())
                return;

            var connection = await GetConnection();

            // try to find the messages in the local log
            foreach(var id in msgIDs)
            {
                var msgLog = await connection.FindAsync<MessageLog>(m => m.MessageID == id);
                if (msgLog != null)
                {
                    // DateTime.UtcNow is read separately on each pass of the loop, so rows updated
                    // in the same call can get slightly different Seen values.
                    msgLog.Seen = DateTime.UtcNow.Ticks;
                    await connection.UpdateAsync(msgLog);
                }
            }
        }

        /// <summary>
        /// One row per job ID. LastViewedUTC holds DateTime ticks.
        /// </summary>
        [Table("JobView")]
        public class JobView
        {
            [PrimaryKey, Unique]
            public string PermanentID { get; set; }
            public long LastViewedUTC { get; set; }
        }

        /// <summary>
        /// One row per job ID. Applying again updates ApplicationDate instead of adding a row.
        /// </summary>
        [Table("JobApplication")]
        public class JobApplication
        {
            [PrimaryKey, Unique]
            public string PermanentID { get; set; }
            public long ApplicationDate { get; set; }
        }

        /// <summary>
        /// Keyed by the slash-joined path from MakeQuestionPath. AnswerXML holds the serialized
        /// FormFieldValue.
        /// </summary>
        [Table("QuestionAnswer")]
        public class QuestionAnswer
        {
            [PrimaryKey, Unique, MaxLength(50)]
            public string QuestionIDPath { get; set; }
            [MaxLength(4096)]
            public string AnswerXML { get; set; }
        }

        /// <summary>
        /// Seen is 0 for unseen messages, or otherwise the ticks of when the message was read or
        /// marked seen.
        /// </summary>
        [Table("MessageLog")]
        public class MessageLog
        {
            [PrimaryKey, Unique]
            public string MessageID { get; set; }
            public long Seen { get; set; }
        }
    }
}
