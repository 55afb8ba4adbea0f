// Stand-in for the background service: the account's space, from the seed data and the files the account stores.
using System.Linq;
using System.Xml.Linq;
using IBardCoreStructure.RemoteCommunication;

namespace StandInService
{
    public partial class Account
    {
        /// <summary>The space of the account's plan, in bytes.</summary>
        public long TotalSpace { get; set; }

        /// <summary>The bytes of every stored version of every file in the account's folder.</summary>
        public long UsedSpace
        {
            get { return Size(Root); }
        }

        public static void LoadSpace(Account account, XElement element)
        {
            account.TotalSpace = (long?)element.Attribute("space") ?? 0;
        }

        private static long Size(RemoteElement element)
        {
            var file = element as RemoteFile;
            if (file != null)
            {
                lock (file.Versions) return file.Versions.Sum(version => (long)version.Content.Length);
            }
            var folder = (RemoteFolder)element;
            lock (folder.Children) return folder.Children.ToList().Sum(child => Size(child));
        }
    }

    /// <summary>The account's space when it was asked for; the client compares two by their figures.</summary>
    public class AccountSpace : ServiceObject, IAccount
    {
        public AccountSpace(long totalSpace, long usedSpace, long reservedSize)
        {
            TotalSpace = totalSpace;
            UsedSpace = usedSpace;
            ReversedSize = reservedSize;
        }

        public long TotalSpace { get; private set; }
        public long UsedSpace { get; private set; }

        /// <summary>The space that the uploads under way will take.</summary>
        public long ReversedSize { get; private set; }

        public bool Equals(IAccount other)
        {
            return other != null && TotalSpace == other.TotalSpace && UsedSpace == other.UsedSpace && ReversedSize == other.ReversedSize;
        }
    }

    public partial class ServiceFacade
    {
        public IAccount GetAccountInformation()
        {
            var upload = UploadSession.CurrentStatistics;
            return new AccountSpace(Account.TotalSpace, Account.UsedSpace, upload.TotalDataAmount - upload.TransferredDataAmount);
        }
    }

    public partial class UserQueriesFacade
    {
        /// <summary>No account server can be had: the figures come from the service's own state, which is always current.</summary>
        public void RefreshAccountInfo()
        {
            Owner.Administrator.Report("account information refreshed for " + Account.Login);
        }
    }
}
