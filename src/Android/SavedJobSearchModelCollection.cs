/*
 * Builds the saved-search list from two API calls started before either is awaited, so both
 * requests run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using LanvoTo.API;

namespace com.lanvoto.app
{
	public class SavedJobSearchModelCollection : List<SavedJobSearchModel>
	{
		public SavedJobSearchModelCollection() : base() {}

		public SavedJobSearchModelCollection(IEnumerable<SavedJobSearchModel> searches) : base(searches) {}

		public static async Task<SavedJobSearchModelCollection> Load() {
			var searchesTask = APIClient.Client.GetSavedJobSearches();
			var alertsTask = APIClient.Client.GetSavedSearchAlerts();

			var searches = await searchesTask;
			var alerts = await alertsTask;

			// With no alert data, every search gets an empty alert collection.
			if(alerts == null) {
				return new SavedJobSearchModelCollection(
					from s in searches
					select new SavedJobSearchModel(s)
				);
			} else {
				// Alerts are grouped by SavedSearchID; a search with no group gets null, which the
				// model turns into an empty collection.
				var alertLookup =
					alerts.ToLookup(s => s.SavedSearchID);

				return new SavedJobSearchModelCollection(
					from s in searches
					let a = alertLookup.Contains(s.ID) ?
						new SavedJobSearchAlertConfigurationCollection(alertLookup[s.ID]) :
						null
					select new SavedJobSearchModel(s, a)
				);
			}
		}
	}
}
