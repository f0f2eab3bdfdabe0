/*
 * Checks that the super contributions cap flag is looked up for each data file. A stub cloud
 * services server stands in for the feature flag service, and its URL goes into the setting the
 * client factory reads. Only one of two files is given the enabled feature.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.FeatureToggle;
using VALNEVIK.ARLive.Services;
using VALNEVIK.CloudServices.Stubs;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    [Collection(FeatureFlagServiceUrl)]
    public class FeatureFlagTests
    {
        /// <summary>The tests that read the FEATURE_FLAG_SERVICE_URL setting, which this class sets, run one after another.</summary>
        public const string FeatureFlagServiceUrl = "FEATURE_FLAG_SERVICE_URL";

        [Fact]
        public void GetIsSuperContributionsCapEnabled_AsksTheFeatureFlagServiceForTheDataFile()
        {
            using (var services = new CloudServicesServer())
            {
                // Set before any flag is read, so the lookup reaches this stub. It is cleared
                // again after the asserts.
                Environment.SetEnvironmentVariable(FeatureFlagClientFactory.ServiceUrlSetting, services.Url);
                var enabledFile = new ExecutionContext { Licence = new Licence { DataFileGuid = Guid.NewGuid() } };
                var otherFile = new ExecutionContext { Licence = new Licence { DataFileGuid = Guid.NewGuid() } };
                // The value is the string "true", keyed by the text of the file's GUID. The second
                // file has no entry, so it reads as disabled.
                services.FeatureFlags.SetFeature(enabledFile.Licence.DataFileGuid.ToString(), "arl-payroll-super-contributions-cap",
                    new Dictionary<string, object> { { "IsEnabled", "true" } });

                Assert.True(enabledFile.GetIsSuperContributionsCapEnabled());
                Assert.False(otherFile.GetIsSuperContributionsCapEnabled());
                Environment.SetEnvironmentVariable(FeatureFlagClientFactory.ServiceUrlSetting, null);
            }
        }
    }
}
