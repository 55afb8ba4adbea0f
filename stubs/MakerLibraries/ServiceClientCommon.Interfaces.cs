// Stand-in for the maker's ServiceClientCommon.Interfaces: the stored filter profiles.
using IBardCoreStructure.DataElements;

namespace ServiceClientCommon.Interfaces
{
    public interface IProfilesDatabase
    {
        ProfiledItemsCollection<FilterData> GetAllFilters();

        /// <summary>Stores a new filter with the name and returns it with its id.</summary>
        FilterData CreateNewFilter(string name);

        void UpdateFilter(FilterData filter);
        void DeleteFilter(FilterData filter);
    }
}
