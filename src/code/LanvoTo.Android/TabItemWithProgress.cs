/*
 * A tab item with an InProgress flag. The setter passes the backing field by reference to the base
 * class's SetProperty. The constructor forwards all of its arguments unchanged, and the tab is
 * visible by default.
 */
using System;

using Android.Content;

namespace com.lanvoto.app
{
    public class TabItemWithProgress
        : TabItem
    {
        private bool _inProgress;

        public bool InProgress
        {
            get { return _inProgress; }
            set
            {
                SetProperty(ref _inProgress, value);
            }
        }

        public TabItemWithProgress(Context context, Type fragmentType, int titleResource, bool initiallyVisible = true)
            : base(context, fragmentType, titleResource, initiallyVisible)
        {
        }
    }
}
