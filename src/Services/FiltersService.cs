/*
 * Keeps the in-memory list of synchronisation filters for an opened service and sends every add,
 * edit and removal through a persistence collection that writes it to the profiles database.
 * OnOpen loads all filters and builds that collection, so Add, Remove and SaveChanges work only
 * after the service has been opened. Add and SaveChanges first run the inherited name checks.
 * Remove also moves SQL Server backup tasks that used the removed filter over to the default
 * filter.
 */
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.Common;
using iBardWpfClient.Common.Collections;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using ServiceClientCommon;
using ServiceClientCommon.Interfaces;
using Language;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCommon.Paths;
using ServiceClientCommon.Wrappers;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using Unity;
using Utils.Helpers;

namespace iBardWpfClient.Services
{
    public class FiltersService : ProfilesService
    {
        private CollectionWithPersistence<FilterData> _colWithPersistence;
        private FilterDatasList _filterDatas;
        private ISQLServerBackupFeature _sqlBackupFeature;
        private ISynchronizationDatabase _synchronizationDatabase;

        private IProfilesDatabase _profilesDatabase;

        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            // Both database fields come from the same SynchronizationDatabase object, used once
            // through its profiles interface and once through its synchronisation interface.
            _profilesDatabase = serviceFacade.SynchronizationDatabase;
            _sqlBackupFeature = serviceFacade.SQLServerBackup;
            _synchronizationDatabase = serviceFacade.SynchronizationDatabase;
        }

        public FilterDatasList FilterDatas
        {
            get { return _filterDatas; }
            set { _filterDatas = value; }
        }

        protected override void OnOpen()
        {
            _filterDatas = new FilterDatasList(_profilesDatabase.GetAllFilters());

            _colWithPersistence = new FiltersCollectionWithPersistence(_profilesDatabase, _filterDatas);
        }

        protected override void OnClose()
        {
            // Only the list is dropped; the persistence collection built in OnOpen is kept until
            // the next OnOpen replaces it.
            _filterDatas = null;
        }

        public FilterData CreateNewFileFilterData()
        {
            // The new filter is not stored anywhere; it reaches the database only when passed to
            // Add, which gives it a database ProfileId.
            FilterData newVal = new FilterData(0,false);
            newVal.Name = newVal.UserFriendlyName;
            newVal.IsNamedProfile = true;
            return newVal;
        }

        public FilterData Add(FilterData filterData)
        {
            ContraintsCheck(filterData);
            // Runs only if the name check did not throw, so a filter that fails the check never
            // reaches PersistenceOnAdd.
            return _colWithPersistence.Add_(filterData);
        }

        public void Remove(FilterData filterData)
        {
            // The filter is deleted first and backup tasks are repointed afterwards, so a failure
            // in the loop leaves the filter gone while some tasks still hold its id.
            _colWithPersistence.Remove(filterData);

            var tasks = _sqlBackupFeature.BackupConfiguration.GetAllServerTasks().Where(st => st.UpdateFilterId == filterData.ProfileId);
            foreach (IDatabaseServerTask st in tasks)
            {
                // For example, after filter 7 is removed, a task with UpdateFilterId 7 gets the
                // default filter's Id and is saved back through UpdateServerBackupTask.
                st.UpdateFilterId = _synchronizationDatabase.GetDefaultFilter().Id;
                _sqlBackupFeature.BackupConfiguration.UpdateServerBackupTask(st);
            }
        }

        public void SaveChanges(FilterData filterData)
        {
            ContraintsCheck(filterData);
            _colWithPersistence.SaveChanges(filterData);
        }

        private void ContraintsCheck(FilterData filterData)
        {
            ConstraintsCheck(filterData, _colWithPersistence,
                             Resource.FilterNameCannotBeNull, Resource.FilterNameAlreadyExists);
        }

        private class FiltersCollectionWithPersistence : CollectionWithPersistence<FilterData>
        {
            private readonly IProfilesDatabase _profilesDatabase;

            public FiltersCollectionWithPersistence(IProfilesDatabase profilesDatabase, List<FilterData> collection) : base(collection)
            {
                _profilesDatabase = profilesDatabase;
            }

            /// <summary>
            /// The row is created from the name alone to obtain a database id. The id is copied
            /// into the item, and UpdateFilter then writes the item's other settings under that id.
            /// </summary>
            protected override void PersistenceOnAdd(FilterData item)
            {
                FilterData filterData = _profilesDatabase.CreateNewFilter(item.Name);
                item.ProfileId = filterData.ProfileId;
                _profilesDatabase.UpdateFilter(item);
            }

            protected override void PersistenceOnRemove(FilterData item)
            {
                _profilesDatabase.DeleteFilter(item);
            }

            protected override void PersistenceOnSet(int index, FilterData item)
            {
                _profilesDatabase.UpdateFilter(item);
            }
        }
    }
}
