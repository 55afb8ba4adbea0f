/*
 * Validates a profiled item's name against its collection and throws
 * ConstraintsNotSatisfiedException when the name is empty, equals the default profile's display
 * name, or is already used by a different profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.DataElements;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Services
{
    public class ProfilesService : ServiceBase
    {
        #region Constraints check

        public void ConstraintsCheck<T>(T profiledItem, ICollection<T> collection, string emptyNameExceptionMsg, string alreadyExistsExceptionText)
            where T : IProfiledItem
        {
            if (string.IsNullOrEmpty(profiledItem.Name))
            {
                throw new ConstraintsNotSatisfiedException(emptyNameExceptionMsg);
            }

            // First throws InvalidOperationException when the collection holds no default profile,
            // so one must be present.
            var defaultItem = collection.First(profile => profile.IsDefaultProfile);
            if (profiledItem.ProfileId != defaultItem.ProfileId && profiledItem.Name == defaultItem.UserFriendlyName)
            {
                throw new ConstraintsNotSatisfiedException(alreadyExistsExceptionText);
            }

            // Distinct keeps the first item for each name, so building the dictionary cannot hit
            // duplicate keys; e.g. if "Work" has ProfileId 5, an item with id 7 named "Work" fails
            // while id 5 passes.
            IEnumerable<T> allDistinctItems = collection.Distinct(new NameEqualityComparer<T>());
            Dictionary<string, long> allDistinctDictionary = allDistinctItems.ToDictionary(item => item.Name, item => item.ProfileId);

            if (allDistinctDictionary.ContainsKey(profiledItem.Name))
            {
                long profileId = allDistinctDictionary[profiledItem.Name];
                if (profileId != profiledItem.ProfileId)
                {
                    throw new ConstraintsNotSatisfiedException(alreadyExistsExceptionText);
                }
            }
        }

        #endregion

        public class NameEqualityComparer<T> : IEqualityComparer<T> where T : IProfiledItem
        {
            public bool Equals(T x, T y)
            {
                // Plain string equality, so "work" and "Work" count as different names.
                return x.Name.Equals(y.Name);
            }

            public int GetHashCode(T obj)
            {
                return obj.Name.GetHashCode();
            }
        }
    }
}
