/*
 * Describes one pager tab: which fragment class it hosts (stored as a Java class name), whether it
 * is visible, and its title, given as a string resource ID or a literal string. Setting one title
 * form clears the other. Title prefers the literal string, then the resource, then the TabUnknown
 * resource. Changes are raised as TabItemPropertyChangedEventArgs carrying the tab's Position;
 * title changes are raised only while the tab is visible. The virtual GetTab, UpdateTab and
 * UpdateTabStyle hooks return null or false here, so subclasses supply custom tab views.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Android.Content;

namespace com.lanvoto.app
{
    public class TabItem
        : BindableBase<TabItemPropertyChangedEventArgs>
    {
        private bool _visible;
        private int? _titleResource;
        private string _titleString;
        private readonly string _fragmentType;
        private int _position;
        private Context _context;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                SetProperty(ref _visible, value);
            }
        }

        public int? TitleResource
        {
            get { return _titleResource; }
            set
            {
                // Lifted int? comparison: null equals null, so setting null twice does nothing.
                // Setting null clears the resource but keeps any literal string.
                if (value != _titleResource)
                {
                    if (value != null)
                    {
                        _titleString = null;
                    }
                    _titleResource = value;
                    if (Visible)
                    {
                        OnPropertyChanged("Title");
                    }
                }
            }
        }

        public string TitleString
        {
            get { return _titleString; }
            set
            {
                if (value != _titleString)
                {
                    if (value != null)
                    {
                        _titleResource = null;
                    }
                    _titleString = value;
                    if (Visible)
                    {
                        OnPropertyChanged("Title");
                    }
                }
            }
        }

        public string Title
        {
            // A literal string wins. With none, the resource is looked up, and a null resource
            // falls back to TabUnknown. For example, TitleString "temp" returns "temp" without
            // touching Context.
            get { return _titleString ?? Context.GetString(_titleResource ?? Resource.String.TabUnknown); }
        }

        public string FragmentType { get { return _fragmentType; } }
        /// <summary>
        /// Stays 0 until set internally; it is the index carried in every change event.
        /// </summary>
        public int Position { get { return _position; } internal set { _position = value; } }
        internal Context Context { get { return _context; } }

        /// <summary>
        /// Java.Lang.Class.FromType maps the managed fragment type to its Java class name, which is
        /// what gets stored.
        /// </summary>
        public TabItem(Context context, Type fragmentType, string title, bool initiallyVisible = true)
            : this(context, Java.Lang.Class.FromType(fragmentType).Name, title, initiallyVisible)
        {
            
        }

        public TabItem(Context context, Type fragmentType, int titleResource, bool initiallyVisible = true)
            : this(context, Java.Lang.Class.FromType(fragmentType).Name, titleResource, initiallyVisible)
        {
        }

        public TabItem(Context context, string fragmentTypeName, string title, bool initiallyVisible = true)
            : this(context, fragmentTypeName, initiallyVisible)
        {
            // Runs after the protected constructor, so Visible is already set. No handler can be
            // attached yet, so nothing observes the change.
            this.TitleString = title;
        }

        public TabItem(Context context, string fragmentTypeName, int titleResource, bool initiallyVisible = true)
            : this(context, fragmentTypeName, initiallyVisible)
        {
            this.TitleResource = titleResource;
        }

        protected TabItem(Context context, string fragmentTypeName, bool initiallyVisible = true)
        {
            _context = context;
            _fragmentType = fragmentTypeName;
            // Goes through the property, but a new instance has no subscribers, so no event
            // reaches anyone.
            Visible = initiallyVisible;
        }

        public virtual Android.Views.View GetTab(PagerSlidingTabStrip.PagerSlidingTabStrip owner, Android.Views.ViewGroup root, int position, Android.Views.View recycled = null)
        {
            return null;
        }

        public virtual bool UpdateTab(Android.Views.View view, PagerSlidingTabStrip.PagerSlidingTabStrip owner, int position, string hint = null)
        {
            return false;
        }

        public virtual bool UpdateTabStyle(Android.Views.View view, PagerSlidingTabStrip.PagerSlidingTabStrip owner, int position)
        {
            return false;
        }

        protected override TabItemPropertyChangedEventArgs ConstructPropertyChangedEventArgs(string propertyName)
        {
            return new TabItemPropertyChangedEventArgs(this.Position, propertyName);
        }
    }
}
