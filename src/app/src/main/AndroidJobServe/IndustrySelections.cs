/*
 * Wraps a list of industries with a selected flag for each one, bound to a JobSearch, and supplies
 * a list adapter that shows each flag as a checkbox. The constructor and LoadFromSearch read the
 * search's industry IDs into the flags. A null or empty ID list means every item is selected.
 * SaveToSearch writes the flags back, storing null when all or none are selected, then reloads so
 * the flags match what was stored. The adapter changes the same IndustrySelection objects in place
 * but never calls SaveToSearch itself, so a caller must save to persist those edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.API;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content.Res;
using Android.Content;

namespace com.lanvoto.app
{
    public class IndustrySelections : IEnumerable<IndustrySelection>
    {
        readonly IndustrySelection[] _selections;
        readonly JobSearch _boundSearch;
        public int SelectedCount { get { return _selections.Count(s => s.Selected); } }
        public IEnumerable<Industry> SelectedIndustries { get { return _selections.Where(s => s.Selected).Select(s => s.Industry); } }
        /// <summary>
        /// Counts both zero selected and every item selected as all selected, matching how
        /// SaveToSearch treats both as no filter: with 5 items, 0 or 5 selected gives true, 3 gives
        /// false.
        /// </summary>
        public bool AllSelected { get { var c = SelectedCount; return c == 0 || c == _selections.Length; } }

        public IndustrySelections(IList<Industry> industries, JobSearch boundSearch)
        {
            this._boundSearch = boundSearch;
            // A search with no industry IDs starts with every item checked.
            if (boundSearch.Industries == null || boundSearch.Industries.Count == 0)
            {
                _selections = industries.Select(i => new IndustrySelection(i, true)).ToArray();
            }
            else
            {
                _selections = new IndustrySelection[industries.Count];
                for (int j = 0; j < industries.Count; j++)
                {
                    // Items whose ID is absent from the search start unchecked, and search IDs
                    // matching no industry are simply not represented.
                    _selections[j] = new IndustrySelection(industries[j], boundSearch.Industries.Contains(industries[j].ID));
                }
            }
        }

        public IndustrySelection this[int index] { get { return _selections[index]; } }

        public void SaveToSearch()
        {
            // With zero items both checks pass, so Industries becomes null.
            if (_selections.All(i => i.Selected) || _selections.All(i => !i.Selected))
            {
                _boundSearch.Industries = null;
            }
            else
            {
                _boundSearch.Industries 
                    = new IDCollection(_selections.Where(s => s.Selected).Select(s => s.Industry.ID));
            }
            // Reloading after a null save turns an all-unchecked state into all-checked: saving 0
            // of 4 stores null, then all 4 become selected.
            LoadFromSearch();
        }

        public void LoadFromSearch()
        {
            if (_boundSearch.Industries == null || _boundSearch.Industries.Count == 0)
            {
                foreach (var i in this._selections)
                    i.Selected = true;
            }
            else
            {
                foreach (var i in this._selections)
                    i.Selected = _boundSearch.Industries.Contains(i.Industry.ID);
            }
        }

        public void SetSelected(IDCollection industryIDs)
        {
            // When this check fails, every item is selected, the same as a search with no industry
            // IDs.
            if (industryIDs.NotNullAndAny())
            {
                foreach (var i in this._selections)
                    i.Selected = false;
                // The join picks only selections whose industry ID appears in industryIDs. Unknown
                // IDs match nothing, and a duplicate ID just sets the same item true twice.
                foreach (var i in this._selections.Join(industryIDs, i => i.Industry.ID, id => id, (i, id) => i))
                    i.Selected = true;
            }
            else
            {
                foreach (var i in this._selections)
                    i.Selected = true;
            }

            // Unlike the adapter's methods, this persists to the bound search immediately.
            SaveToSearch();
        }

        public IEnumerator<IndustrySelection> GetEnumerator()
        {
            return ((IEnumerable<IndustrySelection>)_selections).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class Adapter : com.lanvoto.app.BindableBaseAdapter<IndustrySelection>
        {
            const int chkPaddingTopDP = 15;
            const int chkPaddingBottomDP = 15;

            /// <summary>
            /// A value of -1 means not yet computed. Once set, the value is shared by every adapter
            /// and stays based on the density of the first context used: 15 dp at density 2.0 gives
            /// (int)30.5 = 30 px.
            /// </summary>
            static int paddingTopPx = -1;
            static int paddingBottomPx = -1;

            static int GetPaddingTop(Activity context)
            {
                if (paddingTopPx != -1)
                    return paddingTopPx;
                paddingTopPx = (int)(chkPaddingTopDP * context.Resources.DisplayMetrics.Density + 0.5f);
                return paddingTopPx;
            }

            static int GetPaddingBottom(Activity context)
            {
                if (paddingBottomPx != -1)
                    return paddingBottomPx;
                paddingBottomPx = (int)(chkPaddingBottomDP * context.Resources.DisplayMetrics.Density + 0.5f);
                return paddingBottomPx;
            }

            readonly Activity _context;
            readonly IndustrySelections _selections;
            /// <summary>
            /// Holds each checkbox whose Tag this adapter set, so ReleaseAllTags can dispose those
            /// Java Integer tags and clear them.
            /// </summary>
            readonly List<CheckBox> _createdCheckboxes;
            bool _isSettingCheck = false;

            public Adapter(Activity context, IndustrySelections selections)
            {
                _context = context;
                _selections = selections;
                _createdCheckboxes = new List<CheckBox>();
            }

            public override IndustrySelection this[int position] { get { return _selections[position]; } }

            /// <summary>
            /// Reads the outer class's private array directly, which the nested class is allowed to
            /// do.
            /// </summary>
            public override int Count { get { return _selections._selections.Length; } }

            public void ReleaseAllTags()
            {
                if (_createdCheckboxes.Count == 0)
                    return;
                foreach (var c in _createdCheckboxes)
                {
                    if (c.Tag != null)
                    {
                        c.Tag.Dispose();
                        c.Tag = null;
                    }
                }
                _createdCheckboxes.Clear();
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var selection = _selections._selections[position];

                var view = convertView as LinearLayout;
                CheckBox chkSelected = null;

                if (view == null)
                {
                    view = _context.LayoutInflater.Inflate(Resource.Layout.area_list_item, null) as LinearLayout;
                }

                view.FindViewById(out chkSelected, Resource.Id.chkSelected);
                if (!_createdCheckboxes.Contains(chkSelected))
                    _createdCheckboxes.Add(chkSelected);

                // Removing before adding keeps a recycled checkbox from carrying the handler
                // twice.
                chkSelected.CheckedChange -= this.chkSelected_CheckedChange;
                chkSelected.CheckedChange += this.chkSelected_CheckedChange;
                // A recycled view still holds the previous row's position tag, which is disposed
                // before a new one is stored.
                if (chkSelected.Tag != null)
                {
                    chkSelected.Tag.Dispose();
                }
                chkSelected.Tag = new Java.Lang.Integer(position);
                // The flag stops chkSelected_CheckedChange from writing back while the checkbox is
                // only being set from the model.
                _isSettingCheck = true;
                chkSelected.Checked = selection.Selected;
                _isSettingCheck = false;
                chkSelected.Text = selection.Industry.DisplayName;

                return view;
            }

            private void chkSelected_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
                // if we're setting the check ourselves--GetView--don't go through the setter again
                if (_isSettingCheck)
                    return;

                var chk = sender as CheckBox;

                // The position stored in Tag by GetView maps the checkbox back to its row's
                // selection.
                var positionTag = chk.Tag as Java.Lang.Integer;
                var selection = _selections._selections[(int)positionTag];

                selection.Selected = e.IsChecked;
            }

            internal void Toggle(int position)
            {
                IndustrySelection selection = _selections[position];
                selection.Selected = !selection.Selected;
                // Notifying makes the list call GetView again, so the checkboxes redraw with the
                // new flags.
                NotifyDataSetChanged();
            }

            internal void SelectAll()
            {
                // Enumerates the outer IndustrySelections itself, reaching every item.
                foreach (var i in _selections)
                    i.Selected = true;
                NotifyDataSetChanged();
            }

            internal void SelectNone()
            {
                foreach (var i in _selections)
                    i.Selected = false;
                NotifyDataSetChanged();
            }

        }
    }
}
