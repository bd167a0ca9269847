/*
 * Wraps a SavedJobSearch together with its alert configurations. It offers typed access to the
 * first configuration of each alert type: setting a value replaces or adds it, and null removes
 * it. SaveAlerts sends the whole alert list through APIClient. While the save runs it raises
 * SavingAlerts, which row holders in the adapter watch to show progress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LanvoTo.API;

namespace com.lanvoto.app
{
	public class SavedJobSearchModel : AsyncBindableBase
	{
		public string ID { get { return Search.ID; } }
		public string Name { get { return Search.Name; } }

		bool _savingAlerts;
		public bool SavingAlerts {
			get {
				return _savingAlerts;
			}
			set {
				SetProperty(ref _savingAlerts, value);
			}
		}

		public SavedJobSearch Search { get; private set; }

		SavedJobSearchAlertConfigurationCollection Alerts { get; set; }

		internal SavedJobSearchModel(SavedJobSearch search, SavedJobSearchAlertConfigurationCollection alerts = null) {
			search.ThrowIfNull("search");
			Search = search;
			// A null alerts argument becomes an empty collection, so Alerts is never null after
			// construction.
			Alerts = alerts ?? new SavedJobSearchAlertConfigurationCollection();
		}

		public SavedJobSearchPushNotifyConfiguration PushNotifyConfiguration {
			get {
				return GetSingleAlertConfiguration<SavedJobSearchPushNotifyConfiguration>();
			}
			set {
				SetSingleAlertConfiguration(value);
				// A null property name signals that every property may have changed, which covers
				// AlertCount as well.
				OnPropertyChanged(null);
			}
		}

		public SavedJobSearchEmailAlertConfiguration EmailAlertConfiguration {
			get {
				return GetSingleAlertConfiguration<SavedJobSearchEmailAlertConfiguration>();
			}
			set {
				SetSingleAlertConfiguration(value);
				OnPropertyChanged(null);
			}
		}

		public TAlertConfiguration GetSingleAlertConfiguration<TAlertConfiguration>() where TAlertConfiguration:SavedJobSearchAlertConfiguration {
			return
				(from a in Alerts.OfType<TAlertConfiguration>()
				 select a).FirstOrDefault();
		}

		public void SetSingleAlertConfiguration<TAlertConfiguration>(TAlertConfiguration newConfig) where TAlertConfiguration:SavedJobSearchAlertConfiguration {
			// Because the match uses "is", a subclass of TAlertConfiguration also matches; the
			// result is -1 when nothing matches.
			var index = Alerts.FindIndex(s => s is TAlertConfiguration);

			// remove it
			if(newConfig == null) {
				if(index >= 0) {
					Alerts.RemoveAt(index);
				}
			} else {
				// The stored configuration is stamped with this search's ID before it is stored.
				newConfig.SavedSearchID = ID;

				if(index >= 0) {
					Alerts[index] = newConfig;
				} else {
					Alerts.Add(newConfig);
				}
			}
		}

		public int AlertCount {
			get {
				return Alerts.Count;
			}
		}

		public async Task SaveAlerts() {
			// A save already in progress makes further calls return at once without saving.
			if(SavingAlerts)
				return;

			SavingAlerts = true;

			try{
				// An empty alert list is sent as a delete for this search's ID rather than as an
				// empty set.
				if(Alerts.Count == 0) {
					await APIClient.Client.DeleteSavedSearchAlerts(new IDCollection(new[] { ID }));
				} else {
					await APIClient.Client.SetSavedSearchAlerts(Alerts);
				}
			} finally {
				// The flag is cleared even when the API call fails, so a later save can run; the
				// exception still propagates to the caller.
				SavingAlerts = false;
			}
		}
	}
}
