/*
 * Synchronization variant of the file-selection step: it keeps FilesVM's tree, leave logic and
 * network-drive check, but uses its own title and a stricter validation rule in place of the base
 * one.
 */
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.Views.Helpers;
using Language;
using Unity;
using ServiceClientCommon;
using System.IO;

namespace iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM
{
    public class FilesSynchronizationVM : FilesVM
    {
        public override string Title
        {
            get { return Resource.SelectDirectoryToSynchronize; }
        }

        protected override void InitValidation()
        {
            AddValidationRule("IBardSynchronizationTree", () =>
            {
                var roots = FilesBackupVM.GetRoots();
                // Exactly one existing directory passes; two roots, or a single file, fail.
                if (roots.Length != 1 || !Directory.Exists(roots[0]))
                    return Resource.NoBackupFilesSelected;
                return null;
            });
        }
    }
}
