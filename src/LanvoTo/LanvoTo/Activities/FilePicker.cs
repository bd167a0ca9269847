/*
 * Lets the user browse with a FileListFragment and return one file to the caller. Intent extras
 * set a size range, allowed extensions and a caller control ID. Fragment events keep the directory
 * label current and enable the select button only for a file that passes every check. The select
 * button returns the filename, controlID and directory with an Ok result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LanvoTo.API;
using com.lanvoto.app.Fragments;

namespace com.lanvoto.app.Activities
{
    [Activity(Label = "Choose a file")]
    [Preserve(AllMembers = true)]
    public class FilePicker : BaseFragmentActivitySimple
    {
        public const string IntentDataHost = "FilePicker";

        internal static readonly ActivityTracker Tracker = new ActivityTracker();

        FileListFragment _fileList;
        TextView _txtCurrentDirectory;
        Button _btnSelectFile;

        string _initialDirectory;
        /// <summary>
        /// Echoed back unchanged in the result so the caller can match it to its request; -1 when
        /// not supplied.
        /// </summary>
        int _controlID;

        protected override void TrackResumed()
        {
            Tracker.IsActive = true;
        }

        protected override void TrackPaused()
        {
            Tracker.IsActive = false;
        }

        /// <summary>
        /// A value of -1 means no limit. Limits are compared in bytes against FileInfo.Length.
        /// </summary>
        public int MaxFileSize { get; set; }

        public int MinFileSize { get; set; }

        /// <summary>
        /// Compared with Path.GetExtension, which includes the leading dot, so entries must look
        /// like ".pdf". The comparison ignores letter case. A null or empty list allows every
        /// extension.
        /// </summary>
        public IEnumerable<string> AllowedExtensions { get; set; }

        public string InitialDirectory { get; set; }

        protected override void OnCreated(Bundle bundle)
        {
            SetContentView(Resource.Layout.ActivityFilePicker);

            if (Intent != null)
            {
                InitialDirectory = Intent.GetStringExtra("initialdirectory");
                // GetIntExtra returns the -1 default when the extra is absent, which turns that
                // limit off.
                MinFileSize = Intent.GetIntExtra("minfilesize", -1);
                MaxFileSize = Intent.GetIntExtra("maxfilesize", -1);
                AllowedExtensions = Intent.GetStringArrayExtra("allowedextensions");
                _controlID = Intent.GetIntExtra("controlID", -1);
            }
            else
            {
                InitialDirectory = null;
                MaxFileSize = -1;
                AllowedExtensions = null;
                _controlID = -1;
            }

            // The fragment comes from the layout, so SetContentView must run before this lookup.
            _fileList = (FileListFragment)SupportFragmentManager.FindFragmentById(Resource.Id.fileList);
            FetchView(ref _txtCurrentDirectory, Resource.Id.txtCurrentDirectory);
            FetchView(ref _btnSelectFile, Resource.Id.btnSelectFile);

            _fileList.CurrentDirectoryChanged += _fileList_CurrentDirectoryChanged;
            _fileList.SelectedFileChanged += _fileList_SelectedFileChanged;
            _btnSelectFile.Click += _btnSelectFile_Click;
        }

        /// <summary>
        /// Returns the current selection and directory as Ok and finishes. The button is enabled
        /// only after a file passes every check.
        /// </summary>
        void _btnSelectFile_Click(object sender, EventArgs e)
        {
            var intent = new Intent();
            intent.PutExtra("filename", _fileList.SelectedFile);
            intent.PutExtra("controlID", _controlID);
            intent.PutExtra("directory", _fileList.CurrentDirectory);

            SetResult(Result.Ok, intent);

            Finish();
        }

        void _fileList_SelectedFileChanged(object sender, string e)
        {
            // A null selection resets the button text and disables it.
            if (e == null)
            {
                _btnSelectFile.SetText(Resource.String.SelectFile);
                _btnSelectFile.Enabled = false;
                return;
            }

            var fileInfo = new FileInfo(e);

            var enabled = true;
            var buttonText = Resource.String.SelectFile;

            // The checks run in order (maximum size, minimum size, extension), and the first
            // failure sets the text and disables the button. For example, MaxFileSize 1000 with a
            // 1500-byte file shows FileTooLargePickerText and skips the later checks.
            if (MaxFileSize != -1 && fileInfo.Length > MaxFileSize)
            {
                enabled = false;
                buttonText = Resource.String.FileTooLargePickerText;
            }

            if (enabled && MinFileSize != -1 && fileInfo.Length < MinFileSize)
            {
                enabled = false;
                buttonText = Resource.String.FileTooSmallPickerText;
            }

            if (enabled && AllowedExtensions != null && AllowedExtensions.Any())
            {
                var fileExtension = Path.GetExtension(e);

                if (!AllowedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                {
                    enabled = false;
                    buttonText = Resource.String.FileTypeUnacceptablePickerText;
                }
            }

            _btnSelectFile.SetText(buttonText);
            _btnSelectFile.Enabled = enabled;
        }

        void _fileList_CurrentDirectoryChanged(object sender, string e)
        {
            // A null directory clears the label rather than leaving stale text.
            _txtCurrentDirectory.Text = e ?? "";
        }
    }
}
