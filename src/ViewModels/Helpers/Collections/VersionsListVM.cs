/*
 * Builds a numbered list of file version entries, newest first.
 */
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.Items;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    class VersionsListVM : ModelObservableCollection<VersionEntryVM>
    {
        public VersionsListVM()
        {
            
        }

        public VersionsListVM(IEnumerable<IRemoteFileVersionData> versions)
        {
            // Numbering starts at 1 after sorting by server creation date descending, so the
            // newest version is 1: versions created on days 1, 5 and 9 become 3, 2 and 1.
            int counter = 1;
            var sortedVersions = from versionData in versions
                                 orderby versionData.ServerCreationDate descending
                                 select versionData;

            foreach (var versionData in sortedVersions)
            {
                var vm = new VersionEntryVM
                             {
                                 FileVersionData = versionData,
                                 VersionNumber = counter++
                             };
                AddInternal(vm);
            }
        }
    }
}
