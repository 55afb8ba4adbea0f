/*
 * Holds the display data of one stored file version: its number in the list, its size, and its
 * creation and modification times as text. Assigning FileVersionData fills size and both times
 * from that data, each through a change-notifying setter.
 */
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Items
{
    class VersionEntryVM : BaseViewModel
    {
        long _versionNumber;
        long _versionSize;
        string _creationTime;
        string _modificationTime;
        IRemoteFileVersionData _fileVersionData;

        #region VersionNumber

        /// <summary>
        /// Set by VersionsListVM after sorting versions newest first, so 1 is the newest.
        /// </summary>
        public long VersionNumber
        {
            get { return _versionNumber; }
            set { Set(() => VersionNumber, ref _versionNumber, value); }
        }

        #endregion

        #region VersionSize

        public long VersionSize
        {
            get { return _versionSize; }
            set { Set(() => VersionSize, ref _versionSize, value); }
        }

        #endregion

        #region CreationTime

        public string CreationTime
        {
            get { return _creationTime; }
            set { Set(() => CreationTime, ref _creationTime, value); }
        }

        #endregion

        #region ModificationTime

        public string ModificationTime
        {
            get { return _modificationTime; }
            set { Set(() => ModificationTime, ref _modificationTime, value); }
        }

        #endregion

        #region FileVersionData

        public IRemoteFileVersionData FileVersionData
        {
            get { return _fileVersionData; }
            set
            {
                _fileVersionData = value;
                // A null assignment keeps the earlier size and times; otherwise the server
                // creation date and local modification date are turned into text with ToString, in
                // the current culture's format.
                if (value != null)
                {
                    VersionSize = value.Size;
                    CreationTime = value.ServerCreationDate.ToString();
                    ModificationTime = value.LocalModificationDate.ToString();

                }
            }
        }

        #endregion
    }
}
