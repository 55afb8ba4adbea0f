/*
 * Prepares the client after a successful login. Open runs three steps in a fixed order. First it
 * registers the logged-in service facade and its scheduler in ModelContainer. Next it registers
 * and opens the feature services. Last it runs start-up actions. The order matters: services such
 * as FileDetailsService receive IServiceFacade by injection, and DoActions resolves
 * SettingsService, which only InitServices registers.
 */
using System;
using Unity;
using ServiceClientCommon;
using iBardWpfClient.Services;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Providers;

namespace iBardWpfClient.Services.Lifecycle {
	public class AfterLoginService {

		public void Open() {
			InitLogicProviders();
			InitServices();
			DoActions();
		}

		private void DoDebugActions() {
		}

		private void DoActions() {
			var settingsService = ModelContainer.Resolve<SettingsService>();
			// Filling in the computer name runs on the thread pool, so Open does not wait for the
			// settings service.
			System.Threading.ThreadPool.QueueUserWorkItem(
				state => {
					try {
						var computerName = settingsService.ComputerName;
						if (string.IsNullOrEmpty(computerName)) {
							settingsService.ComputerName = System.Environment.MachineName;
						}
					}
					catch (Exception ex) {
						Utils.Logger.WriteException(ex);
					}
				});
			var errorCollectingService = ModelContainer.Resolve<ErrorCollectingService>();
			errorCollectingService.Clear();
		}

		private void InitLogicProviders(){
			var loginService = ModelContainer.Resolve<LoginService>();

			// The facade and its scheduler are registered as the existing instances from
			// LoginService, so every resolver shares the logged-in session.
			ModelContainer.RegisterInstance<IServiceFacade>(loginService.ServiceFacade);
			ModelContainer.RegisterInstance<IBardCoreStructure.TaskScheduler.IScheduler>(loginService.ServiceFacade.ScheduleFacade);

			ModelContainer.RegisterService<FeaturesService, FeaturesService>();
			// Writes the facade's BackgroundSynchronization value to the log.
			Utils.Logger.WriteText(loginService.ServiceFacade.BackgroundSynchronization.ToString());
		}

		private void InitServices() {
			// Services are registered and opened one by one in the order listed.
			ModelContainer.RegisterAndOpenService<SchedulesService, SchedulesService>();
			ModelContainer.RegisterAndOpenService<FiltersService, FiltersService>();
			ModelContainer.RegisterAndOpenService<BackupTasksService, BackupTasksService>();
			ModelContainer.RegisterAndOpenService<DailyBackupNotificationsService, DailyBackupNotificationsService>();
			ModelContainer.RegisterAndOpenService<FileBackupNotificationsService, FileBackupNotificationsService>();
			ModelContainer.RegisterAndOpenService<DatabaseBackupNotificationsService, DatabaseBackupNotificationsService>();
			ModelContainer.RegisterAndOpenService<SettingsService, SettingsService>();
			ModelContainer.RegisterAndOpenService<StatusService, StatusService>();
			ModelContainer.RegisterAndOpenService<ShareService, ShareService>();
			ModelContainer.RegisterAndOpenService<VersioningService, VersioningService>();
			ModelContainer.RegisterAndOpenService<ReportingService, ReportingService>();
			ModelContainer.RegisterAndOpenService<FileDetailsService, FileDetailsService>();
			ModelContainer.RegisterAndOpenService<VerbalStatusService, VerbalStatusService>();
			ModelContainer.RegisterAndOpenService<CurtainControllersFactory, CurtainControllersFactory>();
			ModelContainer.RegisterAndOpenService<DialogPromptsProvider, DialogPromptsProvider>();
			ModelContainer.RegisterAndOpenService<UserService, UserService>();
		}
	}
}
