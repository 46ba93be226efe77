/*
 * Holds one shared, lazily created cache of the user's event list as an ObservableCollection of
 * MyEventListItemViewModel. The first read of MyEventList loads it through ReloadMyEventLists.
 * That method asks GuideApiClient for the items, converts them with ConvertModelHelper and records
 * the outcome in LastFetchResultCode.
 */
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvdeTo.Helpers
{
    public class EventListHelper
    {
        private ObservableCollection<MyEventListItemViewModel> myEventList;

        public static EventListHelper Instance => LazyInstance.Value;

        public ObservableCollection<MyEventListItemViewModel> MyEventList
        {
            get
            {
                // After a failed reload the field stays null, so this getter returns null and
                // every later read tries the fetch again.
                if (myEventList == null)
                    ReloadMyEventLists();

                return myEventList;
            }
            set
            {
                myEventList = value;
            }
        }

        /// <summary>
        /// Null while a reload is running. Afterwards it holds the API code, NotAuthorized when no
        /// result came back, or UnknownException after a conversion failure or an exception.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; set; }

        /// <summary>
        /// A Lazy&lt;T&gt; built from a factory is thread-safe by default, so the shared instance
        /// is created once, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<EventListHelper> LazyInstance = new(() =>
        {
            return new EventListHelper();
        });

        public bool ReloadMyEventLists()
        {
            // Initialize
            MyEventList = null;
            LastFetchResultCode = null;

            try
            {
                // Get List
                var apiResult = GuideApiClient.GetMyEventListItems();

                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = apiResult?.ResultCode ?? ResultCodes.NotAuthorized;

                    return false;
                }

                LastFetchResultCode = apiResult.ResultCode;

                // Verify Data
                if (apiResult.Data == null || apiResult.Data.Count < 1)
                {
                    // A missing or empty list counts as success and leaves an empty collection, so
                    // the getter does not fetch again.
                    MyEventList = new ObservableCollection<MyEventListItemViewModel>();
                    return true;
                }

                // Convert to view model
                var myEventModels = ConvertModelHelper.ConvertApiMyEventListItemsToViewModels(apiResult.Data);
                if (myEventModels == null)
                {
                    LastFetchResultCode = ResultCodes.UnknownException;
                    return false;
                }
                MyEventList = new ObservableCollection<MyEventListItemViewModel>(myEventModels);

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                LastFetchResultCode = ResultCodes.UnknownException;
                return false;
            }
        }
    }
}
