/*
 * Runs a sample end to end: it starts a local cloud services server and points the feature-flag
 * setting at it. It then opens the sample company file and builds an execution context whose event
 * emitter records what it receives. Two balanced general journals go to the record-journal service
 * in one container. The program then prints the validation results, the recorded journal ids, the
 * count of emitted events and whether the super contributions cap is enabled.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.FeatureToggle;
using VALNEVIK.ARLive.Services;
using VALNEVIK.CloudServices.Stubs;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.EventEmitter;

namespace VALNEVIK.ARLive.Example
{
    /// <summary>Opens the sample company file, starts the cloud services stand-in and records two general journals.</summary>
    public static class Program
    {
        public static int Main()
        {
            // All the work runs inside the using block, so the server is disposed once the output
            // is written, and also when a step throws.
            using (var services = new CloudServicesServer())
            {
                // This must happen before processing, because FeatureFlagClientFactory.Create
                // reads this variable each time it makes a client; without it GetFeature returns
                // null for every key.
                Environment.SetEnvironmentVariable(FeatureFlagClientFactory.ServiceUrlSetting, services.Url);
                var emitter = new RecordingEventEmitter();
                var context = new ExecutionContext
                {
                    Connection = CompanyFile.OpenSample(),
                    EventEmitter = emitter,
                    Licence = new Licence { DataFileGuid = Guid.NewGuid() }
                };

                // Rent (6-1000) and office supplies (6-3000) paid from the business cheque account (1-1110).
                var rent = new GeneralAccountingEvent { IsNew = true, DateOccurred = new DateTime(2026, 12, 1), Memo = "December rent" };
                // Each journal balances: 2200 is debited and the same 2200 is credited through the
                // line with IsCredit true, and the supplies journal does the same with 65.50.
                rent.Lines.Add(new BusinessEventLine { AccountId = 13, Amount = 2200m });
                rent.Lines.Add(new BusinessEventLine { AccountId = 2, Amount = 2200m, IsCredit = true });
                var supplies = new GeneralAccountingEvent { IsNew = true, DateOccurred = new DateTime(2026, 12, 3), Memo = "Printer paper" };
                supplies.Lines.Add(new BusinessEventLine { AccountId = 15, Amount = 65.50m });
                supplies.Lines.Add(new BusinessEventLine { AccountId = 2, Amount = 65.50m, IsCredit = true });

                // Both events travel in one container, so one call processes them and one result
                // carries their validation results and journal ids.
                var result = new RecordJournalContainerService().ProcessContainer(
                    new RecordJournalContainer { GeneralAccountingEventList = new IGeneralAccountingEvent[] { rent, supplies } }, context, false);

                foreach (var error in result.ValidationResults)
                {
                    Console.WriteLine("Validation: " + error.Severity + " " + error.Code);
                }

                Console.WriteLine("Recorded journal ids: " + string.Join(", ", result.RecordJournalIds));
                Console.WriteLine("Events emitted: " + emitter.Events.Count);
                Console.WriteLine("Super contributions cap enabled: " + context.GetIsSuperContributionsCapEnabled());
                // The exit code is 0 even when validation results were printed above.
                return 0;
            }
        }
    }
}
