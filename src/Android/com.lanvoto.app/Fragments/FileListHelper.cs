/*
 * Supports a file-browser list. Extension methods classify FileSystemInfo entries, and
 * UpADirectory is a single ".." entry that stands for the parent folder. FileListAdapter fills an
 * ArrayAdapter with a directory's contents and draws each row through a FileListRowViewHolder kept
 * in the row's Tag. AddDirectoryContents replaces the whole list and puts ".." first when the
 * directory has a parent. GetView picks an up, folder or document icon and hides the checkbox on
 * directory rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.App;

namespace com.lanvoto.app.Fragments
{
    static class FileListHelpers
    {
        /// <summary>Whether this <see cref="FileSystemInfo"/> instance is a directory or not.</summary>
        public static bool IsDirectory(this FileSystemInfo fsi)
        {
            // Null counts as not a directory, so IsFile(null) returns true.
            if (fsi == null)
            {
                return false;
            }

            // UpADirectory is reported as a directory without its Attributes being read.
            if (fsi is UpADirectory)
            {
                return true;
            }

            // Similar to File.isDirectory.
            return (fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }

        /// <summary>Whether this <see cref="FileSystemInfo"/> instance is a file or not.</summary>
        public static bool IsFile(this FileSystemInfo fsi)
        {
            // Similar to File.isFile.
            return !fsi.IsDirectory();
        }

        /// <summary>
        /// Whether this <see cref="FileSystemInfo"/> instance is visible to human users.
        /// This instance is visible if it is not flagged as hidden.
        /// </summary>
        public static bool IsVisible(this FileSystemInfo fsi)
        {
            // A null entry is treated as not visible.
            if (fsi == null)
            {
                return false;
            }

            var isHidden = (fsi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
            return !isHidden;
        }
    }

    /// <summary>
    /// A representation of a file list UI row with bindable properties.
    /// </summary>
    public class FileListRowViewHolder : Java.Lang.Object
    {
        /// <summary>
        /// Holds the row's three views, so a recycled row can be updated without looking them up
        /// again.
        /// </summary>
        public FileListRowViewHolder(TextView textView, ImageView imageView, CheckBox checkBox)
        {
            this.TextView = textView;
            this.ImageView = imageView;
            this.CheckBox = checkBox;
        }

        public ImageView ImageView { get; private set; }

        public TextView TextView { get; private set; }

        public CheckBox CheckBox { get; private set; }

        public void Update(bool isDirectory, string fileName, int fileImageResourceId)
        {
            TextView.Text = fileName;
            ImageView.SetImageResource(fileImageResourceId);
            // Directories, including "..", show no checkbox.
            CheckBox.Visibility = isDirectory ? ViewStates.Gone : ViewStates.Visible;
        } 
    }

    /// <summary>
    /// A FileSystemInfo implementation used to facilitate UI navigation.
    /// </summary>
    public class UpADirectory : FileSystemInfo
    {
        /// <summary>
        /// The one shared ".." entry; GetView and IsDirectory recognise it by its type.
        /// </summary>
        public static readonly UpADirectory Instance = new UpADirectory();

        private UpADirectory() { }

        public override bool Exists
        {
            get { return true; }
        }

        public override string FullName
        {
            get { return ".."; }
        }

        public override string Name
        {
            get { return ".."; }
        }

        /// <summary>
        /// Deleting the ".." entry does nothing.
        /// </summary>
        public override void Delete()
        {
        }
    }

    /// <summary>
    /// An adapter for use in a directory/file UI context.
    /// </summary>
    public class FileListAdapter : ArrayAdapter<FileSystemInfo>
    {
        private readonly Context _context;

        public FileListAdapter(Context context, IList<FileSystemInfo> fsi)
            : base(context, Resource.Layout.FileListItem, Resource.Id.list_files_name, fsi)
        {
            _context = context;
        }

        /// <summary>
        /// Clears the list first. ".." is added only when forDirectory has a parent, so a root
        /// directory has no up row. With no contents the adapter is invalidated instead of being
        /// told the data changed.
        /// </summary>
        public void AddDirectoryContents(DirectoryInfo forDirectory, IEnumerable<FileSystemInfo> directoryContents)
        {
            Clear();

            // Add an item back to the up directory.
            if (forDirectory.Parent != null)
            {
                Add(UpADirectory.Instance);
            }

            // Load the directory items.
            if (directoryContents.Any())
            {
                lock (this)
                {
                    foreach (var item in directoryContents)
                    {
                        Add(item);
                    }
                }

                NotifyDataSetChanged();
            }
            else
            {
                NotifyDataSetInvalidated();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var fsi = GetItem(position);

            FileListRowViewHolder viewHolder;
            View row;
            // A new row is inflated and its holder stored in Tag. A recycled row reuses the holder
            // already stored there.
            if (convertView == null)
            {
                row = _context.GetLayoutInflater().Inflate(Resource.Layout.FileListItem, parent, false);
                viewHolder = new FileListRowViewHolder(
                    textView: row.FindViewById<TextView>(Resource.Id.list_files_name),
                    imageView: row.FindViewById<ImageView>(Resource.Id.list_files_image),
                    checkBox: row.FindViewById<CheckBox>(Resource.Id.chkSelected));
                row.Tag = viewHolder;
            }
            else
            {
                row = convertView;
                viewHolder = (FileListRowViewHolder)row.Tag;
            }
            
            // Every branch below replaces these defaults.
            int fileImageResourceId = -1;
            var isDirectory = false;

            if (fsi is UpADirectory)
            {
                fileImageResourceId = Resource.Drawable.up;
                isDirectory = true;
            }
            else if (fsi.IsDirectory())
            {
                fileImageResourceId = Resource.Drawable.folder;
                isDirectory = true;
            }
            else
            {
                fileImageResourceId = Resource.Drawable.document;
            }

            viewHolder.Update(isDirectory: isDirectory, fileName: fsi.Name, fileImageResourceId: fileImageResourceId);
            // The checkbox is reset to unchecked on every bind, so a recycled row never keeps the
            // previous row's tick.
            viewHolder.CheckBox.Checked = false;

            return row;
        }
    }
}
