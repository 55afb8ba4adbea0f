/*
 * An observable list of share entries, one per user in the given sequence, each built from that
 * user's login and city; the parameterless constructor leaves it empty.
 */
using System.Collections.Generic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.Items;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    class ShareUserListVM : ModelObservableCollection<ShareUserEntryVM>
    {
        public ShareUserListVM(IEnumerable<IUser> users)
        {
            foreach (var user in users)
            {
                AddInternal(new ShareUserEntryVM(user));
            }
        }

       public ShareUserListVM() 
       {
       }
    }
}
