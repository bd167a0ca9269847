/*
 * A list fragment that browses the device file system: it shows the visible entries of one
 * directory through a FileListAdapter, opens folders, goes up a level and tracks at most one
 * selected file. _directory holds the folder being shown, and _selectedFilePosition is an index
 * into the adapter. OnCreate builds an empty adapter, OnActivityCreated attaches it to the
 * ListView, and the first OnResume loads the starting folder. MoveTo is the single path that
 * replaces the list: it clears the selection and raises CurrentDirectoryChanged, and an unreadable
 * folder makes it fall back to that folder's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;


namespace com.lanvoto.app.Fragments
{
    public partial class FileListFragment: BaseListFragment
    {
        /// <summary>
        /// Raised after each successful MoveTo, carrying the full path of the directory now shown.
        /// </summary>
        public event EventHandler<string> CurrentDirectoryChanged;
        /// <summary>
        /// Becomes true once any folder has loaded; MoveTo reads it to decide whether a failure it
        /// cannot recover from closes the activity.
        /// </summary>
        bool _hasBrowsedOneFolder;

        /// <summary>
        /// -1 means no file is selected; any other value is a position in _adapter.
        /// </summary>
        int _selectedFilePosition = -1;

        static string _defaultInitialDirectory;
        FileListAdapter _adapter;
        DirectoryInfo _directory;

        public string CurrentDirectory
        {
          get
          {
            if (_directory == null)
              return null;
            else
              return _directory.FullName;
          }
        }

        /// <summary>
        /// The setter raises SelectedFileChanged only when the value really changes, and passes
        /// SelectedFile, so clearing the selection to -1 reports null.
        /// </summary>
        int SelectedFilePosition 
        {
            get { return _selectedFilePosition; }
            set 
            {
                if (value != _selectedFilePosition)
                {
                    _selectedFilePosition = value;
                    var handler = SelectedFileChanged;
                    if (handler != null) handler(this, this.SelectedFile);
                }
            }
        }
        
        public event EventHandler<string> SelectedFileChanged;


        public string SelectedFile
        {
            get 
            {
                // Reads the path from the adapter, so the position must match the current
                // contents; MoveTo resets it to -1 whenever those contents are replaced.
                return _selectedFilePosition==-1 ? null : _adapter.GetItem(_selectedFilePosition).FullName;
            }
        }
        

        public string InitialDirectory
        {
            get;
            set;
        }

        static string DefaultInitialDirectory
        {
            get
            {
                // Resolved on first use and cached in the static field, so every instance shares
                // one value.
                if (string.IsNullOrEmpty(_defaultInitialDirectory))
                    _defaultInitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                return _defaultInitialDirectory;
            }
        }

        DirectoryInfo Directory
        {
            get
            {
                return _directory;
            }
        }
        

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // If the intent has no such extra, InitialDirectory is left null and OnResume falls
            // back to DefaultInitialDirectory.
            if (Activity.Intent != null)
                InitialDirectory = Activity.Intent.GetStringExtra("initialdirectory");

            // Starts with no entries; MoveTo fills it when OnResume first runs.
            _adapter = new FileListAdapter(Activity, new FileSystemInfo[0]);

            _selectedFilePosition = -1;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.ListView.ItemsCanFocus = false;
            ListAdapter = _adapter;
            // Single choice mode makes the ListView keep the checked state that OnListItemClick
            // reads to decide the selection.
            this.ListView.ChoiceMode = ChoiceMode.Single;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _adapter = null;
            GC.Collect(0);
        }



        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);

            FileSystemInfo item = _adapter.GetItem(position);

            // Clicking the file that is already selected and checked unchecks it and clears the
            // selection; otherwise the selection follows the ListView's checked state.
            // UpADirectory entries go up, and every other entry is opened as a folder.
            if (FileListHelpers.IsFile(item))
            {
              if (this.SelectedFilePosition == position && this.ListView.IsItemChecked(this.SelectedFilePosition))
              {
                this.ListView.SetItemChecked(position, false);
                this.SelectedFilePosition = -1;
                return;
              }
              if (this.ListView.IsItemChecked(position))
                this.SelectedFilePosition = position;
            }
            else if (item is UpADirectory)
              MoveUp();
            else
              MoveTo(new DirectoryInfo(item.FullName));
        }


        public override void OnResume()
        {
            base.OnResume();

            // Runs only while no folder has loaded yet, so a later resume keeps the folder the
            // user was in.
            if (_directory == null)
                MoveTo(InitialDirectory ?? DefaultInitialDirectory);
        }


        public void MoveUp()
        {
            if (_directory == null)
                return;

            // Both checks stop navigation at a root, where there is no parent to move to.
            if (_directory.FullName == "/")
                return;

            if (_directory.Parent == null)
                return;

            MoveTo(_directory.Parent);
        }




        public bool MoveTo(string directory)
        {
          if (directory == null)
            return false;
          return MoveTo(new DirectoryInfo(directory));
        }




        public bool MoveTo(DirectoryInfo directory)
        {
            IList<FileSystemInfo> newItems = new List<FileSystemInfo>();

            try
            {
              // Only entries that FileListHelpers.IsVisible accepts are collected, so hidden
              // entries never reach the adapter.
              foreach (FileSystemInfo item in 
                          from item in directory.GetFileSystemInfos()
                          where FileListHelpers.IsVisible(item)
                          select item)
              {
                newItems.Add(item);
              }
              
            }
            catch(Exception exc)
            {
              LogException(exc);
              
              // Retries one level up, and the recursion continues up the chain: if /a/b cannot be
              // read, /a is tried, then /, until a listing succeeds or a directory with no parent
              // is reached.
              if (directory.Parent != null)
              {
               newItems = null;
               
               LogWarning("Directory {0} was unaccessible, trying {1}...", directory.FullName, directory.Parent.FullName);
              
               return MoveTo(directory.Parent);
              }
              else
              {
                Toast.MakeText(Activity, Resources.GetString(Resource.String.directory_unaccessible), ToastLength.Long).Show();
                // If no folder has ever loaded, the fragment has nothing to show, so the host
                // activity is closed.
                if (!_hasBrowsedOneFolder)
                    Activity.Finish();
                return false;
              }
            }

            // The current directory changes only after the listing succeeded.
            _directory = directory;
            
            _adapter.AddDirectoryContents(directory, newItems);
            
            this.SelectedFilePosition = -1;

            // Clears the checks left over from the old list so that their positions are not
            // highlighted in the new one.
            foreach (int checkedPosition in this.ListView.CheckedItemPositionsList())
              this.ListView.SetItemChecked(checkedPosition, false);
            this.ListView.RefreshDrawableState();

            var handler = CurrentDirectoryChanged;


            if (handler != null)
              handler(this, this.CurrentDirectory);
           
            _hasBrowsedOneFolder = true;
            return true;
        }
    }
    
}
