/*
 * An observable collection of saved credential view models; the second constructor fills it by
 * converting each credential from the given list with the supplied function, through
 * CollectionHelper.
 */
using System;
using System.Collections.Generic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.Items;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    public class SavedCredentialsCollection : ModelObservableCollection<SavedCredentialsVM>
    {
        public SavedCredentialsCollection()
        {
        }

        public SavedCredentialsCollection(IEnumerable<IAuthCredentials> list, Func<IAuthCredentials, SavedCredentialsVM> convFunc)
        {
            CollectionHelper.AddToObservableCollection(list, this, convFunc);
        }
    }
}
