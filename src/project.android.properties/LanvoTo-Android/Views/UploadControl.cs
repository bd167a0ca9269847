/*
 * A RelativeLayout that shows, uploads and removes the single file held by a form field.
 * AttachToField stores the field, tags the view with the field ID, picks the mode and queues Bind.
 * Bind reads the field's value together with the _uploading and _uploadFailed flags to set the
 * button, progress bar and status text. PerformUpload reads the file off the UI thread and sends
 * it through APIClient with a factory whose handler logs progress. It then posts back to clear the
 * flag, store the result and raise FileValueChanged. The button either clears the value or asks
 * the hosting Apply activity to pick a file.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using LanvoTo.API;
using Android.App;

using Android.Net;
using Android.Content.Res;
using Android.Runtime;
using Java.Lang;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Handlers;



namespace com.lanvoto.app.Views
{
    public partial class UploadControl : RelativeLayout
    {
        /// <summary>
        /// AttachToField picks CV when the field subtype is "cv" in any letter case, and
        /// CoverLetter for any other subtype.
        /// </summary>
        public enum UploadFileMode
        {
            CV,
            CoverLetter
        }
        public UploadFileMode FileMode { get; private set; }
        public event EventHandler FileValueChanged;

        UploadFileMode _mode;
        /// <summary>
        /// Set after a failed upload and cleared when the next upload starts; Bind shows it only
        /// when the field has no file.
        /// </summary>
        bool _uploadFailed;

        public UploadControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected UploadControl(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public UploadControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
        }

        /// <summary>
        /// Only child views already found by the lazy getters are non-null here, so only those are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_btnAddRemove != null)
                _btnAddRemove.Dispose();
            
            if (_prgUpload != null)
                _prgUpload.Dispose();

            if (_txtStatus != null)
                _txtStatus.Dispose();



            base.Dispose(disposing);
        }

        /// <summary>
        /// Wraps the base message handler in a ProgressMessageHandler and hands it out through
        /// HandlerCreated, so the caller can subscribe to its progress events.
        /// </summary>
        private class ProgressClientFactory : ConnectivityAwareClientFactory
        {
            public event EventHandler<ProgressMessageHandler> HandlerCreated;

            protected void OnHandlerCreated (ProgressMessageHandler handler)
            {
                // Copying the delegate first keeps a subscriber removed between the check and the
                // call from causing a null reference.
                var ev = HandlerCreated;
                if (ev != null)
                    ev (this, handler);
            }

            protected override System.Net.Http.HttpMessageHandler CreateMessageHandler (LanvoTo.API.WebRequestParameters parameters)
            {
                var handler = new ProgressMessageHandler (base.CreateMessageHandler (parameters));
                OnHandlerCreated (handler);
                return handler;
            }
        }

        public void  AttachToField (FormFileField fileField)
        {
            FileField = fileField;

            // this.Tag is what we use to help find Field objects later on
            if (Tag != null)
            {
                // The previous Java string tag is released before a new one replaces it, or
                // cleared when the new field is null.
                Tag.Dispose();
                Tag = null;
            }
               
            if (FileField != null)
            {
                Tag = new Java.Lang.String(FileField.ID);

                if ("cv".Equals(fileField.FieldSubType, StringComparison.OrdinalIgnoreCase))
                    FileMode = UploadFileMode.CV;
                else
                    FileMode = UploadFileMode.CoverLetter;
            }

            
            // Post queues Bind on the view's UI message queue, so it runs after this call returns.
            Post(() =>
                {
                    Bind();
                });
        }

        /// <summary>
        /// Returns null when no field is attached or when the field's value is not a
        /// FormFieldFileValue. Setting it rebinds the display.
        /// </summary>
        public FormFieldFileValue FileValue
        {
            get
            {
                return (FileField != null) ? FileField.Value as FormFieldFileValue : null;
            }
            private set
            {
                if (FileField != null)
                {
                    FileField.Value = value;
                }
                else
                {
                    throw new InvalidOperationException("You must first attach a FileField using AttachToField");
                }
                Bind();
            }
        }

        FormFileField FileField { get; set; }

        TextView _txtStatus=null;
        /// <summary>
        /// The lookup is cached once found; while it returns null, the next access searches again.
        /// </summary>
        TextView txtStatus { 
            get { 
                if( _txtStatus == null )
                    this.FindViewById<TextView>( out _txtStatus, Resource.Id.txtStatus );
        
                return _txtStatus;
            } 
        }
        ProgressBar _prgUpload = null;
        ProgressBar prgUpload { 
            get { 
                if( _prgUpload == null )
                    this.FindViewById<ProgressBar>( out _prgUpload, Resource.Id.prgUpload );

                return _prgUpload;
            } 
        }

        Button _btnAddRemove = null;
        /// <summary>
        /// The click handler is attached only on the lookup that fills the cache, so it is
        /// subscribed once.
        /// </summary>
        Button btnAddRemove { 
            get { 
                if( _btnAddRemove == null ) {
                    this.FindViewById<Button>( out _btnAddRemove, Resource.Id.btnAddRemove );
                    _btnAddRemove.Click += btnAddRemove_Click;
                }

                return _btnAddRemove;
            } 
        }

        /// <summary>
        /// Guards against overlapping uploads. It is set when PerformUpload starts and cleared
        /// inside its posted callback.
        /// </summary>
        bool _uploading;

        /// <summary>
        /// Shows the field's file, the upload in progress or its failure
        /// </summary>
        void Bind()
        {
            if (txtStatus == null)
                return;

            var fileValue = FileValue;
            prgUpload.Visibility = _uploading ? ViewStates.Visible : ViewStates.Gone;
            btnAddRemove.Enabled = !_uploading;
            btnAddRemove.SetText(fileValue != null ? Resource.String.Upload_Remove : Resource.String.Upload_UploadFile);

            // Priority is uploading, then an existing file, then failure. After a failed upload
            // the field can still hold an older file, and that file's name is shown instead of the
            // error.
            if (_uploading)
                txtStatus.SetText(Resource.String.Upload_InProgress);
            else if (fileValue != null)
                txtStatus.Text = string.Format(Context.GetString(Resource.String.Upload_UploadedFormat), fileValue.FileName);
            else if (_uploadFailed)
                txtStatus.SetText(Resource.String.Upload_FileUploadedError);
            else
                txtStatus.SetText(Resource.String.Upload_NoFileUploaded);
        }

        /// <summary>
        /// Uploads the file for the attached field; the field's value becomes the uploaded file
        /// </summary>
        public async void PerformUpload(string filename)
        {
            // A second call while an upload is running returns without doing anything.
            if (FileField == null || _uploading)
                return;

            _uploading = true;
            _uploadFailed = false;
            // Binding before the first await shows the progress bar and disables the button for
            // the whole upload.
            Bind();

            FormFieldFileValue uploaded = null;
            try
            {
                // A read error lands in the catch below just like a network error, leaving
                // uploaded null.
                var content = await System.Threading.Tasks.Task.Run(() => System.IO.File.ReadAllBytes(filename));
                var factory = new ProgressClientFactory();
                // Progress percentages only go to the log; the progress bar is not updated from
                // them.
                factory.HandlerCreated += (o, handler) => handler.HttpSendProgress += (s, e) => Logger.LogVerbose("Uploading {0}: {1}%", filename, e.ProgressPercentage);
                uploaded = await APIClient.Client.UploadFile(FileField, System.IO.Path.GetFileName(filename), content, factory);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("Upload of {0} failed, exception follows", filename);
                Logger.LogException(ex);
            }

            // On success, assigning FileValue stores the result and rebinds; on failure only Bind
            // runs, to show the error. FileValueChanged fires in both cases.
            Post(() =>
                {
                    _uploading = false;
                    _uploadFailed = uploaded == null;
                    if (uploaded != null)
                        FileValue = uploaded;
                    else
                        Bind();

                    var handler = FileValueChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                });
        }

        void btnAddRemove_Click (object sender, EventArgs e)
        {


            if (FileValue != null)
            {
                FileValue = null;

                var handler = FileValueChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            else
            {
                // This cast requires the control to be hosted in the Apply activity; any other
                // context throws InvalidCastException.
                Activities.Apply apply = (Activities.Apply)this.Context;
                apply.ChooseFile(this);
            }

        }

    }
}
