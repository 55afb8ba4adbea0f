using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using IBardClient.Tests.Helpers;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Workspaces;
using iBardWpfClient.ViewModels.Workspaces.Settings;
using Language;
using ServiceClientCommon;
using Utils;
using Utils.Helpers;
using Unity;
using Xunit;

namespace IBardClient.Tests
{
    /// <summary>Settings, help and updates (jobs G1-G10, H1-H4).</summary>
    public class SettingsTests
    {
        /// <summary>
        /// The session user's login. It is compared with stored default users and profile logins.
        /// </summary>
        private const string Demo = "demo@example.com";

        /// <summary>
        /// A logged-in client with the services and view models that InitService, InitVM,
        /// AfterLoginService and AfterLoginAssembler register; the message boxes shown are kept.
        /// </summary>
        private static AppSession Start(List<MessageBoxVM> boxes = null, StandInService.ServiceData data = null)
        {
            // With data null the session uses its default fixture. The update test passes its own
            // data with a newer version.
            var session = new AppSession(data: data);
            session.Open<LinksService>();
            session.Open<AutoUpdaterService>();
            session.Open<DummyReportingService>();
            // The same DeviceChangeService instance is registered under both interfaces, so
            // notifier and receiver are one object.
            var deviceService = ModelContainer.RegisterService<IDeviceChangeNotificationService, DeviceChangeService>();
            ModelContainer.RegisterInstance<IDeviceChangeReciverService>(deviceService);
            ModelContainer.RegisterService<LoginService>();
            ModelContainer.RegisterService<FeaturesService, FeaturesService>();
            session.Open<DailyBackupNotificationsService>();
            session.Open<SettingsService>();
            session.Open<ReportingService>();
            session.Open<CurtainControllersFactory>();
            session.Open<UserService>();
            VMContainer.RegisterViewModel<MessageBoxVM, MessageBoxVM>();
            VMContainer.RegisterViewModel<AppVM, AppVM>();
            VMContainer.RegisterViewModel<OpenLogsLocalizationsVM, OpenLogsLocalizationsVM>();
            VMContainer.RegisterViewModel<GenerateCypherKeyVM, GenerateCypherKeyVM>();
            VMContainer.RegisterViewModel<LoadCypherKeyVM, LoadCypherKeyVM>();
            if (boxes != null)
            {
                // VMCreated fires for each message box, so the list ends up holding every box
                // shown, in order.
                VMContainer.Instance.Resolve<MultipleVMs<MessageBoxVM>>().VMCreated += (sender, args) => boxes.Add(args.ItemVm);
            }
            return session;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Uses AppSession's default limit.
            AppSession.WaitFor(condition);
        }

        private static T OpenAndLoad<T>() where T : BaseViewModel, new()
        {
            var vm = VMContainer.Resolve<T>();
            var loaded = new ManualResetEventSlim();
            // The handler is attached before Open, so a load that finishes at once is still
            // caught. The test fails if loading takes longer than 10000.
            vm.AllDataLoaded += (sender, args) => loaded.Set();
            vm.Open();
            Assert.True(loaded.Wait(10000));
            return vm;
        }

        private static string KeyFile(byte[] key)
        {
            string path = Path.Combine(Path.GetTempPath(), "iBard-test-" + Guid.NewGuid() + ".key");
            // With a null key no file is created, only a free path that a later save will write
            // to.
            if (key != null) File.WriteAllBytes(path, key);
            return path;
        }

        /// <summary>
        /// 32 bytes holding the values 1 to 32.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();

        [Fact]
        public void GeneralSettingsAreSavedAndReadBack()
        {
            // Autostart is a machine-wide registry setting, so its value is saved here and
            // restored in finally.
            bool autostart = RegistryIBardSettingsProxy.IsRunningAtStartup;
            using (var session = Start())
            {
                try
                {
                    // After login the missing computer name is filled in (AfterLoginService).
                    ModelContainer.Resolve<SettingsService>().ComputerName = "HOME";
                    var vm = VMContainer.Resolve<GeneralSettingsVM>();
                    vm.Open();
                    // The page loads asynchronously, so the test waits until the computer name and
                    // remote-logout flag have arrived.
                    WaitFor(() => vm.ComputerName == "HOME" && vm.AllowRemoteLogout);
                    Assert.True(vm.AutoStartBackups);

                    vm.AutoStartBackups = false;
                    vm.IsDefaultGuiAccount = true;
                    vm.IsDefaultAccount = false;
                    vm.IsAutostartEnabled = true;
                    vm.AllowRemoteLogout = false;
                    vm.ComputerName = "LAPTOP";
                    vm.TempFolder = Path.GetTempPath();
                    vm.AutoDownloadRecentVersion = true;
                    vm.SaveCommandVM.Command.Execute(null);
                    // The save runs in the background, so the test waits until the command is no
                    // longer running.
                    WaitFor(() => !vm.SaveCommandVM.IsRunning);

                    // Computer names are stored per machine, keyed by this machine's SID.
                    Assert.Equal("LAPTOP", session.Account.ComputerNames[WindowsPrincipalHelper.MachineSid]);
                    Assert.False(session.Account.AllowRemoteLogout);
                    Assert.False(session.Account.Settings.AutoRestartBackups);
                    // IsDefaultGuiAccount makes this user the default for the Windows user's SID.
                    // IsDefaultAccount false leaves no general default users.
                    Assert.Equal(Demo, session.Administrator.ProfilesManager.GetDefaultUser(WindowsPrincipalHelper.UserSid).Login);
                    Assert.Empty(session.Administrator.ProfilesManager.GetDefaultUsers());
                    Assert.True(session.Administrator.AutoUpdaterService.AutoDownloadNewVersion);
                    Assert.True(RegistryIBardSettingsProxy.IsRunningAtStartup);

                    // A new view model reads everything back from the service rather than from the
                    // first one.
                    var again = VMContainer.Resolve<GeneralSettingsVM>();
                    again.Open();
                    WaitFor(() => again.ComputerName == "LAPTOP");
                    Assert.True(again.IsDefaultGuiAccount && !again.IsDefaultAccount && again.IsAutostartEnabled && again.AutoDownloadRecentVersion);
                    Assert.False(again.AutoStartBackups);
                    Assert.Equal(Path.GetTempPath(), again.TempFolder);
                }
                finally
                {
                    RegistryIBardSettingsProxy.IsRunningAtStartup = autostart;
                }
            }
        }

        [Fact]
        public void PasswordIsChangedOnlyWithTheRightOldPassword()
        {
            var boxes = new List<MessageBoxVM>();
            using (var session = Start(boxes))
            {
                var vm = VMContainer.Resolve<GeneralSettingsVM>();
                vm.OldPassword = "wrong";
                vm.NewPassword1 = vm.NewPassword2 = "secret123";
                // The indexer returns a field's error text, or "" when the field is valid. A wrong
                // but non-empty old password passes this local check.
                Assert.Equal("", vm["OldPassword"] + vm["NewPassword1"] + vm["NewPassword2"]);
                Assert.True(vm.ChangePasswordCommand.CanExecuteProp);

                // The service rejects the old password, so the stored password stays "demo" and a
                // single error box is shown.
                vm.ChangePasswordCommand.Execute(null);
                Assert.Equal("demo", session.Account.Password);
                Assert.Equal(MessageType.Error, boxes.Single().MessageType);
                Assert.Equal(Resource.PSF_CurrentPasswordIncorrect, boxes.Single().Content);

                vm.OldPassword = "demo";
                // With the right old password, the new one is stored in both the account and the
                // profile. The form's fields are then cleared.
                vm.ChangePasswordCommand.Execute(null);
                Assert.Equal("secret123", session.Account.Password);
                Assert.Equal("secret123", session.Administrator.Data.Profiles.Single(p => p.Login == Demo).Password);
                Assert.Equal(Resource.PSF_PasswordChangedSuccessufully, boxes.Last().Content);
                Assert.Equal("", vm.NewPassword1);
            }
        }

        [Fact]
        public void NewPasswordIsCheckedBeforeItIsSent()
        {
            using (Start())
            {
                var vm = VMContainer.Resolve<GeneralSettingsVM>();
                // "short1" fails the format check, while "secret123" passes it further down.
                vm.NewPassword1 = "short1";
                Assert.Equal(Resource.PSF_IncorrectPasswordFormat, vm["NewPassword1"]);
                // An empty old password is flagged as soon as the fields are validated.
                Assert.Equal(Resource.PSF_CurrentPasswordIncorrect, vm["OldPassword"]);
                Assert.False(vm.ChangePasswordCommand.CanExecuteProp);

                vm.OldPassword = "demo";
                vm.NewPassword1 = "secret123";
                // The two new passwords differ in their last character, so only the second field
                // is flagged, and the command stays disabled.
                vm.NewPassword2 = "secret124";
                Assert.Equal(Resource.PSF_PasswordsDoNotMatch, vm["NewPassword2"]);
                Assert.Equal("", vm["OldPassword"] + vm["NewPassword1"]);
                Assert.False(vm.ChangePasswordCommand.CanExecuteProp);

                vm.NewPassword2 = "secret123";
                Assert.Equal("", vm["NewPassword2"]);
                Assert.True(vm.ChangePasswordCommand.CanExecuteProp);
            }
        }

        /// <summary>As the login window and the Settings workspace get it.</summary>
        private static ProxySettingsVM ProxySettings()
        {
            // Open loads the stored proxy settings into the new view model.
            var vm = VMContainer.Resolve<ProxySettingsVM>();
            vm.Open();
            return vm;
        }

        [Fact]
        public void ProxySettingsAreSavedAndReadBack()
        {
            using (var session = Start())
            {
                var vm = ProxySettings();
                // The fixture starts with no proxy.
                Assert.False(vm.IsProxed);
                vm.IsProxed = true;
                vm.ProxyHost = "proxy.example.com";
                vm.ProxyPort = "3128";
                vm.IsAuthenticationRequired = true;
                vm.UserAuth = "me";
                vm.PasswordAuth = "pw";
                Assert.True(vm.SaveSettingsCommand.CanExecuteProp);
                vm.SaveSettingsCommand.Execute(null);

                // All five values reach the administrator's stored proxy properties.
                var saved = session.Administrator.ProxyProperties;
                Assert.True(saved.IsProxed && saved.IsAuthenticationRequired);
                Assert.Equal("proxy.example.com:3128 me pw", saved.ProxyHost + ":" + saved.ProxyPort + " " + saved.UserAuth + " " + saved.PasswordAuth);
                // A new view model reads the saved proxy back.
                var again = ProxySettings();
                Assert.True(again.IsProxed);
                Assert.Equal("3128", again.ProxyPort);
            }
        }

        [Fact]
        public void ProxyPortMustBeANumberUpTo65535AndAnEmptyAddressTurnsTheProxyOff()
        {
            using (var session = Start())
            {
                var vm = ProxySettings();
                vm.IsProxed = true;
                // A port that isn't a number is refused, and so is 65536, one above the largest
                // port. 8080 is accepted.
                vm.ProxyPort = "proxy";
                Assert.Equal(Resource.ProxyPortIsInvalid, vm["ProxyPort"]);
                Assert.False(vm.OKCommand.CanExecuteProp || vm.SaveSettingsCommand.CanExecuteProp);
                // The edit can still be cancelled or restored.
                Assert.True(vm.CancelCommand.CanExecuteProp && vm.RestoreSettingsCommand.CanExecuteProp);
                vm.ProxyPort = "65536";
                Assert.False(vm.SaveSettingsCommand.CanExecuteProp);
                vm.ProxyPort = "8080";
                Assert.True(vm.SaveSettingsCommand.CanExecuteProp);

                // Saving with an empty host turns the proxy off, and authentication with it, even
                // though IsAuthenticationRequired was set.
                vm.ProxyHost = "";
                vm.IsAuthenticationRequired = true;
                vm.SaveSettingsCommand.Execute(null);
                Assert.False(session.Administrator.ProxyProperties.IsProxed);
                Assert.False(session.Administrator.ProxyProperties.IsAuthenticationRequired);
            }
        }

        [Fact]
        public void GeneratedKeyIsSavedToItsFileAndUsed()
        {
            using (var session = Start())
            {
                var settings = ModelContainer.Resolve<SettingsService>();
                int changes = 0;
                // Counts change notifications; a single save must raise exactly one.
                settings.SettingsChanged += (sender, args) => changes++;
                var vm = VMContainer.Resolve<GenerateCypherKeyVM>();
                vm.OpenDialog();
                // The path is picked before the key generator control has its key.
                string path = KeyFile(null);
                vm.KeyPath = path;
                // The key bytes are written into the generator's stream, as its control would
                // write them.
                vm.GeneratedKey.Write(Key, 0, Key.Length);
                vm.IsKeyReady = true;
                vm.RememberKey = true;
                // Saving writes the key to the chosen file, sets and remembers it, and closes the
                // dialog.
                vm.SaveKeyCommand.Execute(null);

                Assert.Equal(Key, File.ReadAllBytes(path));
                Assert.True(settings.IsCryptoKeySet && settings.IsCryptoKeyRemembered);
                Assert.Equal(1, changes);
                Assert.False(vm.IsOpened);
                File.Delete(path);
            }
        }

        [Fact]
        public void KeyWithoutAPathIsNeitherSavedNorLoaded()
        {
            using (var session = Start())
            {
                var settings = ModelContainer.Resolve<SettingsService>();
                var generate = VMContainer.Resolve<GenerateCypherKeyVM>();
                generate.OpenDialog();
                generate.GeneratedKey.Write(Key, 0, Key.Length);
                generate.IsKeyReady = true;
                // With no path the dialog is not ready to save, and executing the command anyway
                // sets no key.
                generate.KeyPath = "";
                Assert.False(generate.IsReadyToSave);
                generate.SaveKeyCommand.Execute(null);

                // The load dialog starts without a path, so it is not ready either.
                var load = VMContainer.Resolve<LoadCypherKeyVM>();
                load.OpenDialog();
                Assert.False(load.IsReadyToLoad);
                load.LoadKeyCommand.Execute(null);

                // Neither dialog set a key, and both end up closed.
                Assert.False(settings.IsCryptoKeySet);
                Assert.False(generate.IsOpened || load.IsOpened);
            }
        }

        [Fact]
        public void KeyIsLoadedFromItsFile()
        {
            var boxes = new List<MessageBoxVM>();
            using (var session = Start(boxes))
            {
                var settings = ModelContainer.Resolve<SettingsService>();
                var vm = VMContainer.Resolve<LoadCypherKeyVM>();
                vm.OpenDialog();
                string path = KeyFile(Key);
                vm.KeyPath = path;
                // The key is loaded for this session only, so it is set but not remembered.
                vm.RememberKey = false;
                vm.LoadKeyCommand.Execute(null);

                Assert.Equal(Key, session.Account.Key);
                Assert.True(settings.IsCryptoKeySet);
                Assert.False(settings.IsCryptoKeyRemembered);
                Assert.False(vm.IsOpened);

                // A file that holds no key is refused with the service's message; the dialog stays open.
                File.WriteAllText(path, "not a key");
                vm.OpenDialog();
                vm.KeyPath = path;
                vm.LoadKeyCommand.Execute(null);
                Assert.Equal("Not a key file: " + path, boxes.Single().Content);
                Assert.True(vm.IsOpened);
                Assert.False(settings.IsCryptoKeyRemembered);
                File.Delete(path);
            }
        }

        [Fact]
        public void ForgottenKeyIsNeitherSetNorRemembered()
        {
            using (Start())
            {
                var settings = ModelContainer.Resolve<SettingsService>();
                string path = KeyFile(Key);
                // Loads the key and asks for it to be remembered, so both flags start true.
                settings.LoadCryptoKey(path, true);
                Assert.True(settings.IsCryptoKeySet && settings.IsCryptoKeyRemembered);
                bool changed = false;
                settings.SettingsChanged += (sender, args) => changed = true;

                // Forgetting clears both the key and its remembered state, and raises
                // SettingsChanged.
                settings.ForgetCryptoKey();

                Assert.False(settings.IsCryptoKeySet || settings.IsCryptoKeyRemembered);
                Assert.True(changed);
                File.Delete(path);
            }
        }

        [Fact]
        public void DailyNotificationsAreLoadedAndSaved()
        {
            using (var session = Start())
            {
                // The plan allows e-mail and partner notifications. The Activity log records what
                // the service saves.
                session.Account.Plan.CanNotifyDailyByEmail = session.Account.Plan.CanNotifyPartner = true;
                var activity = new List<string>();
                session.Administrator.Activity += activity.Add;
                var vm = OpenAndLoad<NotificationsSettingsVM>();
                // Opening the page saves nothing.
                Assert.DoesNotContain(activity, line => line.StartsWith("daily notifications"));
                Assert.True(vm.IsDailyNotificationByEmail);
                Assert.True(vm.HasPartner);
                Assert.Equal("Anna Nowak partner@example.com", vm.PartnerNameAndSurname + " " + vm.PartnerEmail);

                // Each property change saves at once, and the page raises AllDataLoaded again when
                // the save ends. Reset is needed between the two waits.
                var saved = new ManualResetEventSlim();
                vm.AllDataLoaded += (sender, args) => saved.Set();
                vm.IsDailyNotificationByEmail = false;
                Assert.True(saved.Wait(10000));
                saved.Reset();
                vm.NotifyPartner = true;
                Assert.True(saved.Wait(10000));
                Assert.False(session.Account.DailyNotifications.IsDailyNotificationByEmail);
                Assert.True(session.Account.DailyNotifications.NotifyPartner);
                Assert.True(!vm.IsDailyNotificationByEmail && vm.NotifyPartner);
            }
        }

        [Fact]
        public void LockedNotificationOffersThePlanUpgradeAndIsNotSaved()
        {
            using (var session = Start())
            {
                var vm = OpenAndLoad<NotificationsSettingsVM>();
                Assert.False(vm.UnavailableActionPerformed);

                // The plan doesn't allow SMS, so the change is undone, the upgrade offer is
                // flagged and nothing is saved.
                vm.IsDailyNotificationBySms = true;

                Assert.True(vm.UnavailableActionPerformed);
                Assert.False(vm.IsDailyNotificationBySms);
                Assert.False(session.Account.DailyNotifications.IsDailyNotificationBySms);
            }
        }

        [Fact]
        public void TransferLimitsAreSavedAndReadBack()
        {
            using (var session = Start())
            {
                var vm = VMContainer.Resolve<ConnectionSettingsVM>();
                vm.Open();
                Assert.False(vm.IsUploadLimited || vm.IsDownloadLimited);
                vm.IsUploadLimited = true;
                vm.UploadLimit = 100;
                // A download limit is set while IsDownloadLimited is false, so it is saved as 0.
                vm.DownloadLimit = 50;
                vm.SaveCommand.Execute(null);

                Assert.Equal(100, session.Account.Settings.UploadLimit);
                Assert.Equal(0, session.Account.Settings.DownloadLimit);
                var again = VMContainer.Resolve<ConnectionSettingsVM>();
                again.Open();
                Assert.True(again.IsUploadLimited && !again.IsDownloadLimited);
                Assert.Equal(100, again.UploadLimit);
            }
        }

        [Fact]
        public void BackupSettingsAreSavedAndReadBack()
        {
            using (var session = Start())
            {
                var vm = VMContainer.Resolve<BackupSettingsVM>();
                vm.Open();
                // The fixture's default backup folder is Backup under the user's root, with VSS
                // on.
                Assert.Equal("/demo@example.com/Backup", vm.DefaultBackupFolder);
                Assert.True(vm.IsVSSEnabled);
                vm.DefaultBackupFolder = "/demo@example.com/Documents";
                vm.IsVSSEnabled = false;
                vm.ForceVSSDefault = true;
                vm.SmbUser = "office";
                vm.SmbPassword = "secret";
                vm.SaveCommand.Execute(null);

                // With VSS off, locked files are skipped.
                Assert.Equal(LockedFilesAction.Skip, session.Account.Settings.ActionWhenFileLocked);
                var again = VMContainer.Resolve<BackupSettingsVM>();
                again.Open();
                Assert.Equal("/demo@example.com/Documents", again.DefaultBackupFolder);
                Assert.True(!again.IsVSSEnabled && again.ForceVSSDefault);
                // The SMB user and password are read back unchanged.
                Assert.Equal("office secret", again.SmbUser + " " + again.SmbPassword);
            }
        }

        [Fact]
        public void HelpTabLinksToTheHelpAddressAndTheFaq()
        {
            using (Start())
            {
                var vm = VMContainer.Resolve<HelpVM>();
                vm.Open();
                Assert.Equal("mailto:help@example.com", vm.HelpEmailLink);
                Assert.Equal("https://www.example.com/faq", vm.FaqEmail);
                vm.Close();
            }
        }

        [Fact]
        public void ProblemReportIsSentWithTheLogs()
        {
            var boxes = new List<MessageBoxVM>();
            using (Start(boxes))
            {
                var vm = VMContainer.Resolve<ReportingLogFilesVM>();
                vm.Open();
                vm.ReportMessage = "Backups stop at night";
                // Sending is enabled once the message is non-empty. The view model clears the
                // message when the send ends, which the wait relies on.
                Assert.True(vm.IsSendEnabled);
                vm.SendReportCommand.Execute(null);
                WaitFor(() => vm.ReportMessage == string.Empty);

                Assert.False(vm.IsSending);
                // A single thank-you box is shown.
                Assert.StartsWith(Resource.ThanksForReport1, boxes.Single().Content);
                vm.Close();
            }
        }

        [Fact]
        public void ErrorBoxSendsTheLogsBeforeLogin()
        {
            using (Start())
            {
                // As MessageBoxHelper.ShowUnknownError shows it while nobody is logged in.
                var box = VMContainer.Resolve<MessageBoxVM>();
                // Given the DummyReportingService used before login, the box offers to send the
                // logs.
                box.Show(ModelContainer.Resolve<DummyReportingService>());
                Assert.True(box.SendingLogsAvailable);
                box.SendLogsCommand.Execute(null);
                WaitFor(() => !box.IsSending);

                // After sending, the box reports the logs as sent and no longer offers to send
                // them.
                Assert.True(box.LogsSended);
                Assert.False(box.SendingLogsAvailable);
            }
        }

        [Fact]
        public void LogsArePackedIntoAZip()
        {
            using (var session = Start())
            {
                var vm = VMContainer.Resolve<OpenLogsLocalizationsVM>();
                // After login, the logs are packed into the administrator's shared data folder
                // under LogPackName.
                vm.PrepareLogs(ModelContainer.Resolve<ReportingService>());
                string pack = Path.Combine(session.Administrator.SharedDataDirectory, vm.LogPackName);
                using (ZipArchive zip = ZipFile.OpenRead(pack))
                {
                    Assert.Contains("service/service.log", zip.Entries.Select(entry => entry.FullName));
                }
                Assert.Equal("help@example.com", vm.EmailAdress);

                // Before login the GUI packs them itself.
                using (ZipArchive zip = ZipFile.OpenRead(ModelContainer.Resolve<DummyReportingService>().PrepareLogsPack()))
                {
                    Assert.Contains("service-0-general.log", zip.Entries.Select(entry => entry.FullName));
                }
            }
        }

        [Fact]
        public void UpdateCheckFindsNoNewerVersionAndRestartEndsTheApplication()
        {
            using (var session = Start())
            {
                var updater = ModelContainer.Resolve<AutoUpdaterService>();
                var download = VMContainer.Resolve<DownloadNewVersionVM>();
                download.Open();
                var panel = download.NewVersionPanelVM;
                // The fixture offers no newer version, so the panel settles on
                // NoNewerVersionAvailable.
                WaitFor(() => panel.DownloaderState == DownloaderState.NoNewerVersionAvailable);
                Assert.False(panel.IsNewerVersionAvailable);

                // The prompt at the main window's opening shows only a downloaded version.
                var prompt = VMContainer.Resolve<NewVersionVM>();
                // With nothing downloaded, OpenDialog leaves the prompt closed.
                prompt.OpenDialog();
                Assert.False(prompt.IsOpened);

                bool restartRequested = false, exited = false;
                updater.RestartRequest += (sender, args) => restartRequested = true;
                VMContainer.Resolve<AppVM>().Closed += (sender, args) => exited = true;
                var activity = new List<string>();
                session.Administrator.Activity += activity.Add;
                // Restarting raises RestartRequest, closes AppVM, and logs "restart requested" in
                // the administrator's activity.
                panel.RestartCommand.Execute(null);

                Assert.True(restartRequested && exited);
                Assert.Contains("restart requested", activity);
                download.Close();
            }
        }

        [Fact]
        public void NewerVersionIsDownloadedIntoTheServicesFolderAndOfferedForInstall()
        {
            string installer = Path.Combine(Path.GetTempPath(), "iBard-setup-" + Guid.NewGuid().ToString("N") + ".exe");
            File.WriteAllText(installer, "setup");
            // The fixture's update entry names version 99.1 and the installer written above.
            var update = new XElement("update", new XAttribute("version", "99.1"), new XAttribute("installer", installer));
            using (var session = Start(data: ServiceFixture.DataWith(update)))
            {
                var updater = ModelContainer.Resolve<AutoUpdaterService>();
                var download = VMContainer.Resolve<DownloadNewVersionVM>();
                download.Open();
                // The installer is downloaded in the background, and the panel reports
                // NewVersionDownloaded when it is done.
                WaitFor(() => download.NewVersionPanelVM.DownloaderState == DownloaderState.NewVersionDownloaded);

                Assert.Equal(new Version(99, 1), updater.NewestVersion);
                // The downloaded installer lands in the administrator's shared data folder with
                // its content intact.
                Assert.Equal(session.Administrator.SharedDataDirectory, Path.GetDirectoryName(updater.MajorVersionPath));
                Assert.Equal("setup", File.ReadAllText(updater.MajorVersionPath));
                // The prompt at the main window's opening offers to install it.
                var prompt = VMContainer.Resolve<NewVersionVM>();
                // Now that a version has been downloaded, the prompt opens.
                prompt.OpenDialog();
                Assert.True(prompt.IsOpened);
                download.Close();
                File.Delete(installer);
            }
        }
    }
}
