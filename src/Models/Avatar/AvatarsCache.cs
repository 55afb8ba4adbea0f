/*
 * Caches avatar image bytes fetched through IUserActionsFacade, with one entry per user hash plus
 * a single entry for the signed-in user. An entry younger than four hours is returned as is. An
 * older one triggers a fetch that passes the entry's LastModified, and when that fetch returns no
 * data the old bytes are kept under a fresh creation time. Fetch failures are logged and fall back
 * to the cached entry or an empty avatar, so GetAvatar and GetUserAvatar return a value instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using iBardWpfClient.Services.Providers;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication.CSM;

namespace iBardWpfClient.Models.Avatar
{
    public class AvatarsCache
    {
        private Dictionary<string, CachedAvatar> _cachedAvatars;
        private CachedAvatar _userAvatar;

        /// <summary>
        /// Age is measured from CreationDate: an entry created at hour 0 is served until just
        /// before hour 4 and revalidated after that.
        /// </summary>
        private static readonly TimeSpan CacheValidityTimeSpan = TimeSpan.FromHours(4);

        private readonly IUserActionsFacade _userActionsFacade;

        public AvatarsCache(IUserActionsFacade userActionsFacade)
        {
            _userActionsFacade = userActionsFacade;
            _cachedAvatars = new Dictionary<string, CachedAvatar>();
        }

        /// <summary>
        /// Revalidates every cached entry at NormalAvatarSize, whatever size it was first fetched
        /// at. A new dictionary is filled and swapped in, so DoGetAvatar can still read the old
        /// entries during the loop.
        /// </summary>
        public void Refresh()
        {
            var avatarsDict = new Dictionary<string, CachedAvatar>();
            foreach (var item in _cachedAvatars)
            {
                avatarsDict[item.Key] = DoGetAvatar(item.Key, AvatarsProvider.NormalAvatarSize, item.Value.LastModified);
            }
            _cachedAvatars = avatarsDict;
        }

        /// <summary>
        /// Unconditional fetch that skips the age check; unlike DoGetUserAvatar it has no catch, so
        /// a failure reaches the caller and the old entry stays.
        /// </summary>
        public void RefreshUserAvatar()
        {
            var avatar = _userActionsFacade.GetUserAvatar(AvatarsProvider.NormalAvatarSize);
            _userAvatar = new CachedAvatar(avatar, DateTime.Now);
        }

        public byte[] GetUserAvatar(int avatarSize)
        {
            CachedAvatar avatar;
            if (_userAvatar != null)
            {
                if (_userAvatar.CreationDate + CacheValidityTimeSpan > DateTime.Now)
                {
                    return _userAvatar.Data;
                }

                avatar = DoGetUserAvatar(avatarSize, _userAvatar.LastModified);
            }
            else
            {
                avatar = DoGetUserAvatar(avatarSize);
            }

            _userAvatar = avatar;

            return _userAvatar.Data;
        }

        /// <summary>
        /// The cache is keyed by hash alone, so a fresh hit returns bytes of whatever size was
        /// stored, not necessarily avatarSize.
        /// </summary>
        public byte[] GetAvatar(string ssoUserHash, int avatarSize)
        {
            CachedAvatar avatar;
            if (_cachedAvatars.ContainsKey(ssoUserHash))
            {
                if (_cachedAvatars[ssoUserHash].CreationDate + CacheValidityTimeSpan > DateTime.Now)
                {
                    return _cachedAvatars[ssoUserHash].Data;
                }

                avatar = DoGetAvatar(ssoUserHash, avatarSize, _cachedAvatars[ssoUserHash].LastModified);
            }
            else
            {
                avatar = DoGetAvatar(ssoUserHash, avatarSize);
            }

            _cachedAvatars[ssoUserHash] = avatar;
            return avatar.Data;
        }

        private CachedAvatar DoGetUserAvatar(int avatarSize, DateTime? lastModified = null)
        {
            IAvatar avatar = null;
            try
            {
                if (lastModified == null)
                {
                    avatar = _userActionsFacade.GetUserAvatar(avatarSize);
                }
                else
                {
                    avatar = _userActionsFacade.GetUserAvatar(avatarSize, lastModified.Value);
                    // When the conditional fetch returns no data, the cached avatar is used
                    // instead, keeping its bytes and LastModified.
                    if (avatar.Data == null)
                    {
                        avatar = _userAvatar;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                // A failed fetch keeps the cached avatar, or gives none when nothing is cached.
                avatar = _userAvatar ?? new IBardCoreStructure.RemoteCommunication.CSM.Avatar(null, null);
            }

            return new CachedAvatar(avatar, DateTime.Now);
        }

        private CachedAvatar DoGetAvatar(string ssoUserHash, int avatarSize, DateTime? lastModified = null)
        {
            IAvatar avatar = null;
            try
            {
                if (lastModified == null)
                {
                    avatar = _userActionsFacade.GetAvatar(ssoUserHash, avatarSize);
                }
                else
                {
                    avatar = _userActionsFacade.GetAvatar(ssoUserHash, avatarSize, lastModified.Value);
                    if (avatar.Data == null)
                    {
                        // This is the same fallback as for the user avatar; the entry exists
                        // because a lastModified is only passed for hashes already in the
                        // dictionary.
                        avatar = _cachedAvatars.First(x => x.Key == ssoUserHash).Value;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                avatar = _cachedAvatars.ContainsKey(ssoUserHash) ? _cachedAvatars[ssoUserHash] : new IBardCoreStructure.RemoteCommunication.CSM.Avatar(null, null);
            }

            return new CachedAvatar(avatar, DateTime.Now);
        }

        /// <summary>
        /// Avatar copy that also records when it was fetched. Wrapping an existing CachedAvatar
        /// copies its data but stamps a new CreationDate, which restarts the four-hour window.
        /// </summary>
        private class CachedAvatar : IBardCoreStructure.RemoteCommunication.CSM.Avatar
        {
            public DateTime CreationDate { get; private set; }

            public CachedAvatar(IAvatar avatar, DateTime creationDate)
                : base(avatar.Data, avatar.LastModified)
            {
                CreationDate = creationDate;
            }
        }
    }
}
