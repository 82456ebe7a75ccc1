using System;
using System.Windows;
using Microsoft.Win32;

namespace Telranix.SolneVo.Core.Analytics
{
    /// <summary>
    /// Class used to track the data
    /// </summary>
    public class Tracker : UniversalAnalytics
    {
        /// <summary>
        /// Create the tracking class
        /// </summary>
        /// <param name="appName">The current application name</param>
        /// <param name="appVersion">The current application Version</param>
        /// <param name="trackingID">The tracking ID</param>
        public Tracker(string appName, string appVersion, string trackingID)
        {
            // clientID is a randomly attributed identifier persisted in the registry, see GetSavedOrCreateClientID()
            Init(trackingID, GetSavedOrCreateClientID(), Environment.OSVersion.ToString());
            // extended parameters
            // App Name
            an = appName;
            // App Version
            av = appVersion;
            // Full screen resolution
            sr = SystemParameters.PrimaryScreenWidth.ToString() + "x" + SystemParameters.PrimaryScreenHeight.ToString();
        }

        /// <summary>
        /// Read the defined path and check if it exist and has associated values
        /// </summary>
        /// <param name="CampaignRegPath">Registry Path to check</param>
        public void TrackCampaignFromRegistry(string CampaignRegPath)
        {
            // Any registry or tracking error is swallowed, so a bad or missing campaign never
            // throws to the caller.
            try
            {
                // HKLM wins over HKCU: when the path exists in both, only the HKLM values are
                // read.
                RegistryKey key;

                // Order of most importance : LocalMachine / CurrentUser
                if (Registry.LocalMachine.IsSubKeyExists(CampaignRegPath))
                {
                    // Check for LocalMachine
                    key = Registry.LocalMachine;
                }
                else if (Registry.CurrentUser.IsSubKeyExists(CampaignRegPath))
                {
                    // Check for CurrentUser
                    key = Registry.CurrentUser;
                }
                else
                {
                    // No key : just exit
                    return;
                }

                // Missing or non-string values become null through "as" and are still passed to
                // TrackCampaign.
                var campaignID = key.GetXValue(CampaignRegPath, "Id") as string;
                var campaignName = key.GetXValue(CampaignRegPath, "Name") as string;
                var sourceName = key.GetXValue(CampaignRegPath, "Source") as string;
                var campaignMedium = key.GetXValue(CampaignRegPath, "Medium") as string;
                var campaignKeyword = key.GetXValue(CampaignRegPath, "Keyword") as string;
                var campaignContent = key.GetXValue(CampaignRegPath, "Content") as string;

                // Track the campaign
                TrackCampaign(campaignID, campaignName, sourceName, campaignMedium, campaignKeyword, campaignContent, null);
            }
            catch { }
        }
        /// <summary>
        ///  Generate a Guid and persist it locally, return it if already saved.
        ///  <seealso cref="https://developers.google.com/analytics/devguides/collection/analyticsjs/cookie-usage#client-id"/>
        /// </summary>
        /// <returns></returns>
        private string GetSavedOrCreateClientID()
        {
            // Check if there is a client ID defined in HKLM.
            var gaClientId = Registry.LocalMachine.GetXValue(@"SOFTWARE\Telranix\", "GAClientID") as string;
            // An empty string counts as missing, same as an absent value.
            if (string.IsNullOrEmpty(gaClientId))
            {
                // If this is empty, check for if there is a a GAClientID in HKCU instead
                gaClientId = Registry.CurrentUser.GetXValue(@"SOFTWARE\Telranix\", "GAClientID") as string;
                // An id in HKLM overrides the per-user one, but a new id is only ever written to
                // HKCU.
                if (string.IsNullOrEmpty(gaClientId))
                {
                    // Third, if there is no ClientID stored in the Registry, generate and store a random ClientID
                    gaClientId = Guid.NewGuid().ToString();

                    // If this write fails, every call creates a fresh GUID, so each Tracker
                    // reports a different client.
                    try
                    {
                        // Because we don't know if the user has the permission to use the LocalMachine registry area, we store the ID in the CurrentUser Hive
                        Registry.CurrentUser.SetXValue(@"SOFTWARE\Telranix\", "GAClientID", gaClientId);
                    }
                    catch (Exception)
                    {
                        // Doesn't matter if it's failling. We don't need to have a consistent and saved ClientID anyway. However, it's better to store one.
                    }
                }
            }

            // A generated id uses the default Guid format, 32 hex digits in 8-4-4-4-12 groups with
            // hyphens; a stored one is returned as read.
            return gaClientId;
        }
    }
}
