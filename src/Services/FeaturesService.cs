/*
 * Answers feature-availability questions from the service facade's AvailableFeatures.
 * Account-based flags go through CheckForAccountDetailsNull, which returns false, the default
 * bool, whenever AccountDetails is null; file and network backup flags read AvailableFeatures
 * directly.
 */
using System;
using Unity;
using ServiceClientCommon;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Services
{
    public class FeaturesService : ServiceBase
    {
        /// <summary>
        /// Used when the account reports the logo setting as null.
        /// </summary>
        private const bool DefaultAvailability = false;

        private IServiceFacade _serviceFacade;

        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }

        public bool IsLogoCompanyAvailable
        {
            get 
            {
                return CheckForAccountDetailsNull(() =>
                    {
                        var value = GetAccountDetails().CompanyLogoAvailable;
                        if (value.HasValue)
                        {
                            return value.Value;
                        }
                        return DefaultAvailability;
                    });
            }
        }

        public bool IsDbBackupAvailable
        {
            get 
            {
                return CheckForAccountDetailsNull(() =>
                    {
                        // True only for a positive count of remaining database backup tasks: 3
                        // gives true, 0 or null gives false.
                        var value = GetAccountDetails().DbBackupTasksLeft;
                        return value.HasValue && value.Value > 0;
                    });
            }
        }

        public bool CanNotifyByEmail
        {
            get 
            {
                return CheckForAccountDetailsNull(() => GetAccountDetails().CanNotifyByEmail);
            }
        }

        public bool CanNotifyBySms
        {
            get 
            {
                return CheckForAccountDetailsNull(() => GetAccountDetails().CanNotifyBySms);
            }
        }

        public bool CanNotifyPartner
        {
            get
            {
                return CheckForAccountDetailsNull(() => GetAccountDetails().CanNotifyPartner);
            }
        }

        public bool CanNotifyDailyByEmail
        {
            get
            {
                return CheckForAccountDetailsNull(()=> GetAccountDetails().CanNotifyDailyByEmail);
            }
        }

        public bool CanNotifyDailyBySms
        {
            get
            {
                return CheckForAccountDetailsNull(()=> GetAccountDetails().CanNotifyDailyBySms);    
            }
        }

        /// <summary>
        /// Not guarded by the AccountDetails check, since these flags come from AvailableFeatures
        /// itself.
        /// </summary>
        public bool IsFileBackupAvailable
        {
            get { return _serviceFacade.AvailableFeatures.BackupAvailable; }
        }

        public bool IsNetworkBackupAvailable
        {
            get { return _serviceFacade.AvailableFeatures.NetworkLocationAvailable;}
        }

        private IBardCoreStructure.RemoteCommunication.IAccountDetails GetAccountDetails()
        {
            return _serviceFacade.AvailableFeatures.AccountDetails;
        }

        /// <summary>
        /// Calls func only when AccountDetails is present; otherwise default(T), which is false for
        /// every bool caller here.
        /// </summary>
        private T CheckForAccountDetailsNull<T>(Func<T> func) where T : new()
        {
            if (_serviceFacade.AvailableFeatures.AccountDetails != null)
            {
                return func();
            }
            return default(T);
        }
    }
}
