/*
 * Single shared source of WPF bitmaps for directories, drives, file extensions, language flags and
 * special folders, and of SVG images. GetFileIcon checks the file system to choose among these.
 * Most lookups go through the nested static helper, which loads four theme resource dictionaries
 * by pack URI. The helper looks resources up by string key: an enum member name for icons, the
 * language string for flags and the image name for SVG. It reads each entry through
 * Application.Current's dispatcher with Invoke, so the caller waits until the UI thread has done
 * the lookup. Drive and most special-folder icons come from a CommonIcons set instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media.Imaging;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using WpfUtil.Helpers;

namespace iBardWpfClient.Views.Helpers
{
	/// <summary>
	/// Class provides icons.
	/// </summary>
	public class IconsProvider
	{
		/// <summary>
		/// Created eagerly; the private constructor keeps Instance the only object of this class.
		/// </summary>
		private static readonly IconsProvider _instance = new IconsProvider();
		/// <summary>
		/// Built at ExtraLarge size, so the drive and special-folder icons it supplies ignore any
		/// IconSize a caller passes.
		/// </summary>
		private readonly CommonIcons _commonIcons = new CommonIcons(ShellIconSize.ExtraLarge);

		public static IconsProvider Instance
		{
			get { return _instance; }
		}

		private IconsProvider()
		{
		}

		public BitmapSource GetDirectoryIcon(IconSize size)
		{
			return IconsProviderHelper.RetrieveIcon(FileType.FolderEmpty, size);
		}

		public BitmapSource GetIconForExtension(string extension, IconSize size)
		{
			return IconsProviderHelper.GetIcon(extension, size);
		}

		public BitmapSource GetFlagIcon(string language)
		{
			return IconsProviderHelper.RetrieveFlag(language);
		}

		public BitmapSource GetFileIcon(IBardLocalPath path, IconSize size)
		{
			// Null, SMB and FTP paths get the folder icon without touching the file system.
			if (path == null || path is SmbLocalPath || path is FtpLocalPath)
			{
				return GetDirectoryIcon(size);
			}

			if (Directory.Exists(path.FullPath))
			{
				var directoryInfo = new DirectoryInfo(path.FullPath);
				// Only a root such as "C:\" has a Root equal to itself; its first character then
				// names the drive passed to DriveInfo.
				if (directoryInfo.Root.FullName == directoryInfo.FullName)
				{
					var drive = new DriveInfo((directoryInfo.FullName[0].ToString(CultureInfo.InvariantCulture)));
					return GetDriveIcon(drive, size);
				}

				return GetDirectoryIcon(size);
			}
			if (File.Exists(path.FullPath))
			{
				string extension = path.GetExtension().ToLower();

				// A file without an extension gets the empty-folder icon, not the Unknown icon
				// used for unmapped extensions.
				if (extension != string.Empty)
				{
					return GetIconForExtension(extension, size);
				}

				return GetDirectoryIcon(size);
			}
			// A path that is neither an existing directory nor an existing file also gets the
			// empty-folder icon.
			return GetDirectoryIcon(size);
		}

		public object GetSvgImage(string imageName)
		{
			return IconsProviderHelper.RetrieveSvgImageByName(imageName);
		}

		internal BitmapSource GetSpecialFolderIcon(Environment.SpecialFolder specialFolder)
		{
			switch (specialFolder)
			{
				case Environment.SpecialFolder.MyComputer:
					return _commonIcons.MyComputerIcon;
				case Environment.SpecialFolder.Personal:
					return _commonIcons.MyDocumentsIcon;
				case Environment.SpecialFolder.Desktop:
				case Environment.SpecialFolder.DesktopDirectory:
					return _commonIcons.DesktopIcon;
				default:
					// Any other folder gets the small empty-folder icon, whatever size the shared
					// icons use.
					return IconsProviderHelper.RetrieveIcon(FileType.FolderEmpty, IconSize.Small);
			}
		}

		private BitmapSource GetDriveIcon(DriveInfo drive, IconSize size)
		{
			switch (drive.DriveType)
			{
				case DriveType.Network:
					// An unreachable network drive reports IsReady false and gets its own icon.
					if (!drive.IsReady)
					{
						return _commonIcons.UnavaliableNetworkDriveIcon;
					}
					return _commonIcons.NetworkDriveIcon;
				case DriveType.CDRom:
					return _commonIcons.CdDriveIcon;
				case DriveType.Fixed:
					return _commonIcons.FixedDriveIcon;
				case DriveType.Removable:
					// Only the removable drive named "A:\" counts as a floppy; all other removable
					// drives share one icon.
					if (drive.Name == "A:\\")
					{
						return _commonIcons.FloppyDriveIcon;
					}
					return _commonIcons.RemovableDriveIcon;
				case DriveType.Ram:
					return _commonIcons.RamDriveIcon;
				default:
					// Drive types not listed, such as Unknown or NoRootDirectory, fall back to the
					// resource key "Fixed" at the requested size.
					return IconsProviderHelper.RetrieveIcon(DiskType.Fixed, size);
			}
		}

		private enum DiskType
		{
			/// <summary>
			/// Only the member names matter here: RetrieveIcon turns the value into its resource
			/// key with ToString.
			/// </summary>
			Network,
			UnavaliableNetwork,
			CDRom,
			Fixed,
			Floppy,
			Removable,
			Ram
		}

		/// <summary>
		/// Type of file - used by <see cref="IconsProvider"/>.
		/// </summary>
		private enum FileType
		{
			/// <summary>
			/// Each member name is a resource key that RetrieveIcon looks up in the small or large
			/// icon dictionary; a name with no matching entry gives a null icon.
			/// </summary>
			FolderEmpty,
			FolderFull,
			Movie,
			Music,
			Picture,
			Svg,
			Pdf,
			OneNote,
			PowerPoint,
			Excel,
			Word,
			Sql,
			C,
			Cpp,
			CSharp,
			Css,
			Html,
			Php,
			Iso,
			Archive,
			Backup,
			Executable,
			Library,
			Registry,
			Log,
			Temp,
			Help,
			Unknown,
		}

		/// <summary>
		/// Helper part of IconsProvider class. It helps load icons and their name to dictionary.
		/// </summary>
		private static class IconsProviderHelper
		{
			/// <summary>
			/// Pack URIs into the Themes assembly; the file icons are split by size and the flags
			/// live in Images.xaml.
			/// </summary>
			private const string SvgImagesPath = "pack://application:,,,/Themes;component/SvgImages.xaml";
			private const string IconsPathSmall = "pack://application:,,,/Themes;component/IconsSmall.xaml";
			private const string IconsPathLarge = "pack://application:,,,/Themes;component/IconsLarge.xaml";
			private const string IconsPathAll = "pack://application:,,,/Themes;component/Images.xaml";

			/// <summary>
			/// Reference to Svg images resource dictionary.
			/// </summary>
			private static readonly ResourceDictionary SvgImages = new ResourceDictionary() { Source = new Uri(SvgImagesPath, UriKind.Absolute) };

			/// <summary>
			/// Reference to Small icons resource dictionary.
			/// </summary>
			private static readonly ResourceDictionary FileIconsSmall = new ResourceDictionary() { Source = new Uri(IconsPathSmall, UriKind.Absolute) };
			/// <summary>
			/// Reference to Large icons resource dictionary.
			/// </summary>
			private static readonly ResourceDictionary FileIconsLarge = new ResourceDictionary() { Source = new Uri(IconsPathLarge, UriKind.Absolute) };

			/// <summary>
			/// Holds the dictionary loaded from Images.xaml; RetrieveFlag indexes it directly by
			/// the language string.
			/// </summary>
			private static readonly ResourceDictionary AllIconsPath = new ResourceDictionary() { Source = new Uri(IconsPathAll, UriKind.Absolute) };

			/// <summary>
			/// Mapping between extensions, and keys used by indexing ResourceDictionaries.
			/// </summary>
			private static readonly Dictionary<string, FileType> ExtensionMapping = new Dictionary<string, FileType>(StringComparer.InvariantCultureIgnoreCase)
                {
                        { "FolderEmpty", FileType.FolderEmpty },
                        { "FolderFull", FileType.FolderFull },
                        { "txt", FileType.Word },
                        { "doc", FileType.Word },
                        { "docx", FileType.Word },
                        { "rtf", FileType.Word },
                        { "dotx", FileType.Word },
                        { "dotm", FileType.Word },
                        { "docm", FileType.Word },
                        { "xls", FileType.Excel },
                        { "xlsx", FileType.Excel },
                        { "xlsm", FileType.Excel },
                        { "xltx", FileType.Excel },
                        { "xltm", FileType.Excel },
                        { "xlsb", FileType.Excel },
                        { "xlaml", FileType.Excel },
                        { "csv", FileType.Excel },
                        { "ppt", FileType.PowerPoint },
                        { "pptx", FileType.PowerPoint },
                        { "pps", FileType.PowerPoint },
                        { "ppsx", FileType.PowerPoint },
                        { "pptm", FileType.PowerPoint },
                        { "potx", FileType.PowerPoint },
                        { "potm", FileType.PowerPoint },
                        { "ppsm", FileType.PowerPoint },
                        { "jpg", FileType.Picture },
                        { "jpeg", FileType.Picture },
                        { "bmp", FileType.Picture },
                        { "tiff", FileType.Picture },
                        { "png", FileType.Picture },
                        { "gif", FileType.Picture },
                        { "avi", FileType.Movie },
                        { "mpg", FileType.Movie },
                        { "mpeg", FileType.Movie },
                        { "mp4", FileType.Movie },
                        { "mov", FileType.Movie },
                        { "fla", FileType.Movie },
                        { "mpe", FileType.Movie },
                        { "swf", FileType.Movie },
                        { "swfl", FileType.Movie },
                        { "wmv", FileType.Movie },
                        { "mp3", FileType.Music },
                        { "wav", FileType.Music },
                        { "wave", FileType.Music },
                        { "aiff", FileType.Music },
                        { "eps", FileType.Svg },
                        { "ai", FileType.Svg },
                        { "svg", FileType.Svg },
                        { "pdf", FileType.Pdf },
                        { "one", FileType.OneNote },
                        { "onetoc2", FileType.OneNote },
                        { "onetoc", FileType.OneNote },
                        { "onepkg", FileType.OneNote },
                        { "htm", FileType.Html },
                        { "html", FileType.Html },
                        { "js", FileType.Html },
                        { "xml", FileType.Html },
                        { "css", FileType.Css },
                        { "php", FileType.Php },
                        { "cs", FileType.CSharp },
                        { "cpp", FileType.Cpp },
                        { "c", FileType.C },
                        { "sql", FileType.Sql },
                        { "db", FileType.Sql },
                        { "mdx", FileType.Sql },
                        { "tmp", FileType.Temp },
                        { "hlp", FileType.Help },
                        { "log", FileType.Log },
                        { "zip", FileType.Archive },
                        { "rar", FileType.Archive },
                        { "tar", FileType.Archive },
                        { "gz", FileType.Archive },
                        { "arj", FileType.Archive },
                        { "7z", FileType.Archive },
                        { "iso", FileType.Iso },
                        { "img", FileType.Iso },
                        { "dll", FileType.Library },
                        { "sys", FileType.Library },
                        { "ini", FileType.Library },
                        { "exe", FileType.Executable },
                        { "msi", FileType.Executable },
                        { "com", FileType.Executable },
                        { "bat", FileType.Executable },
                        { "reg", FileType.Registry },
                        { "bak", FileType.Backup }
                };

			public static BitmapSource GetIcon(string extension, IconSize size)
			{
				// All leading dots are removed and the mapping ignores case, so ".DOCX" becomes
				// "DOCX", matches "docx" and picks the Word icon; an unmapped value such as "xyz"
				// gets the Unknown icon.
				string tempExtension = extension.TrimStart(new[] { '.' });
				if (ExtensionMapping.ContainsKey(tempExtension))
				{
					return RetrieveIcon(ExtensionMapping[tempExtension], size);
				}
				else
				{
					return RetrieveDefaultIcon(size);
				}
			}

			/// <summary>
			/// Retrieve svg image by name
			/// </summary>
			/// <param name="imageName">Name of image</param>
			/// <returns>Image</returns>
			public static object RetrieveSvgImageByName(string imageName)
			{
				// Returns whatever object the SVG dictionary holds under the name, or null when it
				// has none.
				return Application.Current.Dispatcher.Invoke(new Func<object>(() => SvgImages[imageName]));
			}

			/// <summary>
			/// Retrieves icon by type and size.
			/// </summary>
			public static BitmapSource RetrieveIcon<T>(T fileType, IconSize size)
			{
				// Every size other than Large reads from the small dictionary.
				ResourceDictionary fileIcons = (size == IconSize.Large) ? FileIconsLarge : FileIconsSmall;
				// The key is the value's ToString, which lets this accept both FileType and
				// DiskType; a resource that is not a BitmapSource comes back as null.
				return Application.Current.Dispatcher.Invoke(new Func<object>(() => fileIcons[fileType.ToString()])) as BitmapSource;
			}

			/// <summary>
			/// Retrieves default icon (Unknown).
			/// </summary>
			private static BitmapSource RetrieveDefaultIcon(IconSize size)
			{
				return RetrieveIcon(FileType.Unknown, size);
			}

			public static BitmapSource RetrieveFlag(string language)
			{
				ResourceDictionary fileIcons = AllIconsPath;
				// The flag key is the language string exactly as passed; no flag for it means
				// null.
				return Application.Current.Dispatcher.Invoke(new Func<object>(() => fileIcons[language])) as BitmapSource;
			}

		}
	}
}
