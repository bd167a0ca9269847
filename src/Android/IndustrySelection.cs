/*
 * Wraps an Industry with a Selected flag that raises change notifications through SetProperty, and
 * only code in this assembly can change it.
 */
using LanvoTo.API;

namespace com.lanvoto.app
{
	public class IndustrySelection : BindableBase
	{
		public Industry Industry { get; private set; }

		bool _selected;
		public bool Selected {
			get {
				return _selected;
			}
			internal set {
				SetProperty(ref _selected, value);
			}
		}

		public IndustrySelection(Industry industry, bool initiallySelected = false) {
			Industry = industry;
			Selected = initiallySelected;
		}
	}
}
