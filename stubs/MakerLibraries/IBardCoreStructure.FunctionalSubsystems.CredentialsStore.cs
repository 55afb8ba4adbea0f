// Stand-in for the maker's store of credentials of network locations and SQL Servers (IBardCoreStructure.FunctionalSubsystems.CredentialsStore).
using System;

namespace IBardCoreStructure.FunctionalSubsystems.CredentialsStore
{
    [Serializable]
    public abstract class Credentials
    {
    }

    /// <summary>A user name and a password.</summary>
    [Serializable]
    public class OrdinaryCredentials : Credentials
    {
        public OrdinaryCredentials(string user, string password)
        {
            User = user;
            Password = password;
        }

        public string User { get; set; }
        public string Password { get; set; }
    }

    public interface ICredentialsStore
    {
        /// <summary>The credentials stored under the id, or null.</summary>
        Credentials TryFindCredentials(int id);

        /// <summary>Stores the credentials under the id (a new id when none is given) and returns the id.</summary>
        int SaveCredential(OrdinaryCredentials credentials, int? id = null);

        void DeleteCredentials(int id);
    }
}
