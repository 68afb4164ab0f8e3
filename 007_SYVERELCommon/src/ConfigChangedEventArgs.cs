/*
 * Carries one configuration or state change to event handlers: ChangeType says which change it is,
 * and the value properties carry its data. Nothing in the class enforces which value goes with
 * which change. Properties a sender leaves unset keep their defaults: null for references and
 * DatetimeValue, 0 for the numbers, false for ActionInProgress.
 */
using System;
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class ConfigChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Members have explicit numbers so stored or transmitted values stay fixed when members
        /// are added. The later members are aliases sharing earlier numbers, e.g. PromenjenSDCState
        /// equals SDCState (0). A switch therefore cannot list an alias and its target as separate
        /// cases, and ToString on such a value may give either name.
        /// </summary>
        public enum ChangeTypeEnum
        {
            SDCState = 0,
            AuditInProgress = 1,
            NotificationInProgress = 2,
            CommandInProgress = 3,
            InvoiceFiscalised = 4,
            InvoiceFiscalisedAndSent = 5,
            InvoiceSent = 6,
            NumberOfUnsentInvoicesChanged = 7,
            SE_Expires = 8,
            SE_Limit = 9,
            SE_Environment = 10,
            SE_Businessname = 11,
            SE_TIN = 12,
            SE_UID = 13,
            SE_Location = 14,
            SE_Address = 15,
            SE_District = 16,
            USB = 17,
            SE_Initialised = 18,
            CardReaderName = 19,
            SE_UsedPercent = 20,
            OfflineCommandAndAudit = 21,
            ProcessingCardTimers = 22,
            NotificationSettings = 23,
            MonitorPeriod = 24,
            RestartSchedule = 25,
            RestartNow = 26,
            CancelRestart = 27,
            RestartComputerSchedule = 28,
            RestartComputerNow = 29,
            CancelRestartComputer = 30,
            CheckTokenUrl = 31,
            ClockSynchronizationSchedule = 32,
            SynchronizeClockNow = 33,
            CancelSynchronizeClock = 34,
            RequestNewToken = 35,

            // The same changes under the names the processor's core (011) raises and reads.
            NewState = SDCState,
            PromenjenSDCState = SDCState,
            ActionInProgress = CommandInProgress,
            PromenjenActionInProgress = CommandInProgress,
            UBAADireknaKomandaIzAplikacije = USB,
            KonfigurisanPeriodSlanjaMonitoringa = MonitorPeriod,
            SetovanRestartServisaNaDefinisanuVrednsot = RestartSchedule,
            InstanciranRestartServisaNaDefinisanuVrednsot = RestartNow,
            UklonjenRestartServisaNaDefinisanuVrednsot = CancelRestart,
            SetovanRestartRacunaraNaDefinisanuVrednost = RestartComputerSchedule,
            InstanciranRestartRacunaraNaDefinisanuVrednost = RestartComputerNow,
            UklonjenRestartRacunaraNaDefinisanuVrednost = CancelRestartComputer,
            RequestAuthenticationTokenUrl = CheckTokenUrl,
            SetovanSetovanMomentSinhronizacijeVremenskogServeraComputer = ClockSynchronizationSchedule,
            InstanciranMomentSinhronizacijeVremenskogServeraComputer = SynchronizeClockNow,
            UklonjenMomentSinhronizacijeVremenskogServeraComputer = CancelSynchronizeClock
        }

        public SYVERELState NewState { get; set; }
        public string StringValue { get; set; }
        public long LongValue { get; set; }
        public decimal DecimalValue { get; set; }
        /// <summary>
        /// Nullable, so "no date" can be told apart from any real date.
        /// </summary>
        public DateTime? DatetimeValue { get; set; }
        public List<string> Directories { get; set; }
        public List<NotificationSetting> NotificationSettings { get; set; }
        public RequestAuthenticationTokenExternalRequestEx TokenRequest { get; set; }
        public bool ActionInProgress { get; set; }
        /// <summary>
        /// Comparing with an alias matches its target too, since both are the same number, e.g.
        /// ChangeType == ActionInProgress is true for CommandInProgress (3).
        /// </summary>
        public ChangeTypeEnum ChangeType { get; set; }
    }
}
