// Stand-in for the maker's wrappers of web service data (IBardCore.Communication.WebServices.Wrappers).
using System;
using IBardCoreStructure.RemoteCommunication;

namespace IBardCore.Communication.WebServices.Wrappers
{
    public class IBardFileWrapper
    {
        /// <summary>What one user may do with a shared file.</summary>
        [Serializable]
        public class Privileges : ISharingPrivileges
        {
            public Privileges(string userLogin, bool readPrivilege, bool writePrivilege)
            {
                UserLogin = userLogin;
                ReadPrivilege = readPrivilege;
                WritePrivilege = writePrivilege;
            }

            public string UserLogin { get; private set; }
            public bool ReadPrivilege { get; private set; }
            public bool WritePrivilege { get; private set; }
        }
    }
}
