/*
 * Turns avatar bytes from AvatarsCache into WPF BitmapImage objects and forwards refresh calls to
 * the cache; the normal size is 96 and the tiny size 38.
 */
using IBardCoreStructure.HighLevelLogic;
using Utils;
using WpfUtil.Helpers;
using iBardWpfClient.Models.Avatar;
using System;
using System.Windows.Media.Imaging;

namespace iBardWpfClient.Services.Providers
{
    public class AvatarsProvider
    {
        private readonly AvatarsCache _avatarsCache;

        public static int NormalAvatarSize { get { return 96; } }
        public static int TinyAvatarSize { get { return 38; } }

        public AvatarsProvider(AvatarsCache avatarsCache)
        {
            _avatarsCache = avatarsCache;
        }

        /// <summary>
        /// Any failure in the cache or in the conversion is logged and yields null, so callers must
        /// handle a missing image.
        /// </summary>
        public BitmapImage GetAvatar(string ssoUserHash, int avatarSize)
        {
            BitmapImage bitmapImage = null;
            try
            {
                bitmapImage = ImageHelper.ConvertToBitmapImage(_avatarsCache.GetAvatar(ssoUserHash, avatarSize));
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
            }

            return bitmapImage;
        }

        /// <summary>
        /// Always asks for NormalAvatarSize, since the cache keeps a single user avatar whatever
        /// size is requested.
        /// </summary>
        public BitmapImage GetUserAvatar()
        {
            BitmapImage bitmapImage = null;
            try
            {
                bitmapImage = ImageHelper.ConvertToBitmapImage(_avatarsCache.GetUserAvatar(NormalAvatarSize));
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
            }

            return bitmapImage;
        }

        public void RefreshCache()
        {
            _avatarsCache.Refresh();
        }

        public void RefreshUserAvatarCache()
        {
            _avatarsCache.RefreshUserAvatar();
        }
    }
}
