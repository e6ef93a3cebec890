/*
 * Tracks whether a CodeMeter dongle holding a valid Git license is attached, and reports that
 * through IsEnabled for the SoftwareLicense flag only. The constructor runs CheckDongleLicenses
 * once synchronously, then a shared, lazily created timer reruns it every 15 seconds, restarting
 * from the finally block because AutoReset is off. Each check releases the previously bound
 * dongle, gathers candidate dongles for both firm codes, picks one whose Git license is valid and
 * passes the usage-period probe, binds it, and updates the static flag. All state is static, so
 * every instance shares one result, one timer and one bound dongle.
 */
using PELTELOR.ElreVia.CodeMeter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace PELTELOR.ElreVia.Git.GitIntegration
{


    internal class LicenseProtectedFeatures : IFeatures, IDisposable
    {
        const uint FIRM_CODE_3S_SE = 101597;

        const uint FIRM_CODE_3S_SOFT_LICENSING = 5000304;

        const uint PRODUCT_CODE_GIT = 8747;

        /// <summary>
        /// Shared result read by IsEnabled and written by each check; false until a check finds a
        /// dongle.
        /// </summary>
        private static bool s_hasValidLicense = false;
        private static readonly object s_hasValidLicenseLock = new object();
        /// <summary>
        /// Taken with TryEnter, so an overlapping check returns at once instead of waiting or
        /// running twice.
        /// </summary>
        private static Object s_licenseTimerReentrancyLock = new Object();

        private static CodeMeterDongle s_activeDongle = null;

        private static Timer s_checkTimer = null;

        private bool disposedValue;

        public bool IsEnabled(FeatureFlags featureFlag)
        {
            if (featureFlag != FeatureFlags.SoftwareLicense)
            {
                return false;
            }

            // Elapsed runs on a thread-pool thread, so reads and writes of the flag go through
            // this lock.
            lock (s_hasValidLicenseLock)
            {
                return s_hasValidLicense;
            }
        }

        #region Lazy Initialization of Timer
        const double CHECK_INTERVAL_MS = 15000;
        static Lazy<Timer> s_lazyLicenseTimer = new Lazy<Timer>(() =>
        {
            return new Timer(CHECK_INTERVAL_MS);
        });
        #endregion

        private static Timer LicenseTimer { get => s_lazyLicenseTimer.Value; }

        internal LicenseProtectedFeatures()
        {
            // Synchronously probe for the dongle attached at application start.
            CheckDongleLicenses();

            // Asynchronously probe for dongle updates afterwards.
            StartDongleCheckTimer();
        }

        private static void StartDongleCheckTimer()
        {
            LicenseTimer.Interval = CHECK_INTERVAL_MS;
            // With AutoReset off the timer fires once; CheckDongleLicenses restarts it in its
            // finally block, so the next 15-second wait counts from the end of the previous check.
            LicenseTimer.AutoReset = false;
            LicenseTimer.Elapsed += OnDongleCheckTimerElapsed;
            LicenseTimer.Start();
        }

        private static void OnDongleCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CheckDongleLicenses();
        }

        private static void CheckDongleLicenses()
        {
            // A late notification may trigger this while we are still in the previous iteration
            if (!Monitor.TryEnter(s_licenseTimerReentrancyLock))
            {
                return;
            }

            // Stopping here keeps the timer from firing while the dongle search is still running.
            LicenseTimer.Stop();

            try
            {
                ReleaseBoundDongle();

                // find all dongles with valid ELREVIA licenses and probe each
                // if a valid usage period is active
                var dongle = TryGetDongleWithValidGitLicenseOrNull(FindDonglesWithGitLicenseProductCode());

                BindDongle(dongle);

                lock (s_hasValidLicenseLock)
                {
                    s_hasValidLicense = (null != dongle);
                }
            }
            catch
            {
                // Any failure during release, search or binding leaves the feature reported as
                // unlicensed.
                s_hasValidLicense = false;
            }
            finally
            {
                LicenseTimer.Start();

                if (Monitor.IsEntered(s_licenseTimerReentrancyLock))
                {
                    Monitor.Exit(s_licenseTimerReentrancyLock);
                }
            }
        }

        /// <summary>
        /// Returns the first candidate that yields a valid Git license, or null when none does or
        /// the list is empty. The outer loop stops only once a result is set, so within one dongle
        /// each matching license reassigns the result and the last one decides.
        /// </summary>
        private static CodeMeterDongle TryGetDongleWithValidGitLicenseOrNull(IEnumerable<CodeMeterDongle> dongleCandidates)
        {
            CodeMeterDongle dongleWithValidGitLicense = null;
            foreach (var dongle in dongleCandidates)
            {
                if (null != dongleWithValidGitLicense)
                {
                    break;
                }
                foreach (var license in dongle.GetLicenses(new uint[] { FIRM_CODE_3S_SE, FIRM_CODE_3S_SOFT_LICENSING }, true).ToList())
                {
                    if (license.State == LicenseState.Valid && PRODUCT_CODE_GIT == license.ProductCode)
                    {
                        dongleWithValidGitLicense = ProbeDongleForPotentialDemoLicense(dongle, license);
                    }
                }
            }

            return dongleWithValidGitLicense;
        }

        private static CodeMeterDongle ProbeDongleForPotentialDemoLicense(CodeMeterDongle dongleWithOtherwiseValidLicense, CodeMeterLicenseInfo license)
        {
            // A zero usage period skips the probe and keeps the dongle; otherwise a throwing
            // Encrypt call on a 32-byte buffer makes the dongle count as unusable and null is
            // returned.
            if (license.UsagePeriod != 0)
            {
                try
                {
                    var probeData = new byte[32];
                    dongleWithOtherwiseValidLicense.Encrypt(probeData);
                }
                catch
                {
                    dongleWithOtherwiseValidLicense = null;
                }
            }

            return dongleWithOtherwiseValidLicense;
        }

        private static IEnumerable<CodeMeterDongle> FindDonglesWithGitLicenseProductCode()
        {
            // Each firm code is searched separately; a throwing or null lookup adds nothing, so
            // the list holds zero to two dongles.
            uint[] allowedFirmCodes = new uint[] { FIRM_CODE_3S_SE, FIRM_CODE_3S_SOFT_LICENSING };
            var dongleCandidates = new List<CodeMeterDongle>();

            foreach (var firmCode in allowedFirmCodes)
            {
                try
                {
                    var dongle = CodeMeterDongle.FindByProductCode(firmCode, PRODUCT_CODE_GIT, true, false);

                    if (null != dongle)
                    {
                        dongleCandidates.Add(dongle);
                    }
                }
                catch
                {
                }
            }

            return dongleCandidates;
        }

        private static void ReleaseBoundDongle()
        {
            try
            {
                if (null != s_activeDongle)
                {
                    // Errors from Release are swallowed so the check can go on to a new search.
                    s_activeDongle.Release();
                    s_activeDongle = null;
                }
            }
            catch
            {
            }
        }

        private static void BindDongle(CodeMeterDongle dongle)
        {
            s_activeDongle = dongle;
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes a second Dispose call do nothing; the released dongle is the
            // static one shared by every instance.
            if (!disposedValue)
            {
                if (disposing)
                {
                    s_checkTimer?.Dispose();
                    ReleaseBoundDongle();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
