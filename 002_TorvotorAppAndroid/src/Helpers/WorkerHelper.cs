using Android.Content;
using Android.Runtime;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;
using System;
using System.Linq;

namespace Torvotor.App.Android.Helpers
{
    public static class WorkerHelper
    {
        /// <summary>
        /// Settings key read by IsAckRequired.
        /// </summary>
        private const string WORKER_ACK_REQUIRED_SETTING = "worker.setting.ack.required";

        /// <summary>
        /// Confirms if worker is blocked FROM performing daily tasks
        /// </summary>
        public static bool IsBlocked(this Worker worker)
        {
            // A null worker ends the session and is reported as not blocked.
            if (worker == null)
            {
                CommonUtilsHelper.KillSession();
                return false;
            }
            // A null BlockedUntil means not blocked; otherwise the block lapses by itself once the
            // UTC time passes, with no call to UnblockWorker needed, so stored times must be UTC.
            return worker.BlockedUntil == null ? false : worker.BlockedUntil.Value > DateTime.UtcNow;
        }

        /// <summary>
        /// Blocks user FROM performing daily tasks
        /// </summary>
        public static void BlockWorker(Worker worker, string blockedReason, DateTime? blockedUntilTime)
        {
            if (worker == null)
            {
                CommonUtilsHelper.KillSession();
                return;
            }
            // Reason and end time are always written together, and the worker is saved through
            // WorkerService.
            worker.BlockedReason = blockedReason;
            worker.BlockedUntil = blockedUntilTime;
            WorkerService.Instance.UpdateWorker(worker);
        }

        public static void UnblockWorker(Worker worker)
        {
            BlockWorker(worker, null, null);
        }

        /// <summary>
        /// BlockedReason is read as "type - description": "Late - Missed shift" gives type "Late"
        /// and description "Missed shift". Every dash after the first is dropped too, so "A - x-y"
        /// gives description "xy"; with no dash the whole text is the type and the description is
        /// empty.
        /// </summary>
        public static void RetrieveBlockedInfo(Worker worker, out string reasonType, out string reasonDescription, out int blockedMinutes)
        {
            //set default out params
            reasonType = null;
            reasonDescription = null;
            blockedMinutes = 0;

            if (worker == null)
            {
                CommonUtilsHelper.KillSession();
                return;
            }
            try
            {
                //extract info inside work.BlockedReason field to specific out variables
                if (!string.IsNullOrEmpty(worker.BlockedReason))
                {
                    int dashIndex = worker.BlockedReason.IndexOf("-");
                    // A reason with no dash is all type.
                    if (dashIndex < 0)
                        dashIndex = worker.BlockedReason.Length;
                    reasonType = worker.BlockedReason.Substring(0, dashIndex).Trim();
                    reasonDescription = worker.BlockedReason.Substring(dashIndex).Replace("-", "").Trim();
                }
                //calculate blocked time
                if (worker.BlockedUntil.HasValue)
                {
                    // The cast truncates, e.g. 90.8 minutes gives 90; a block already past gives a
                    // negative number.
                    blockedMinutes = (int)(worker.BlockedUntil.Value - DateTime.UtcNow).TotalMinutes;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("WorkerHelper :: RetrieveBlockedInfo", ex);
            }
        }

        /// <summary>
        /// Wether the user have to confirm after loging in
        /// </summary>
        public static bool IsAckRequired()
        {
            bool ret = false;
            try
            {

                var ackValue = AppSettingsService.Instance.GetSafeSetting(WORKER_ACK_REQUIRED_SETTING, "false");
                // Only "true" or "false" in any letter case convert; other text throws
                // FormatException, which is logged and leaves false.
                ret = Convert.ToBoolean(ackValue);
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("WorkerHelper :: IsAckRequired", ex);
            }
            return ret;
        }

        /// <summary>
        /// Without a culture code the logged-in user's code is used. It is matched, lower-cased
        /// with underscores, against Java locale names such as "pt_BR"; with no match the device
        /// default applies.
        /// </summary>
        public static void SetApplicationLanguage(Context context, string cultureCode = null)
        {
            try
            {
                if (string.IsNullOrEmpty(cultureCode))
                    cultureCode = TorvotorApp.AppContext.User.CultureCode;

                //android uses reverse culturecode -> sees cultureCode like 'pt-br' as 'pt_bt'
                cultureCode = cultureCode.ToLower().Replace("-", "_");

                var locale = Java.Util.Locale.GetAvailableLocales().FirstOrDefault(x => x.ToString().ToLower() == cultureCode);
                if (locale == null)
                    locale = Java.Util.Locale.Default; //falls back to device language

                var config = context.Resources.Configuration;
                config.Locale = locale;
                var dm = context.Resources.DisplayMetrics;
                // Pushes the chosen locale into the context's resources so later string lookups
                // use it.
                context.Resources.UpdateConfiguration(config, dm);


                // The user's code is stored back lower-cased with hyphens, e.g. "pt-BR" becomes
                // "pt-br", even when the device default was used instead.
                TorvotorApp.AppContext.User.CultureCode = cultureCode.Replace("_", "-"); //android 'delocalizaing'
                ApplicationLogging.LogInfo("Set language based on user culture code");
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("Error setting language -> ", ex);
            }
        }
    }
}
