/*
 * Tests the email, invoice-email, notification, send-profile, feature-toggle and preference
 * services. CloudContext makes a cloud context with a fresh data-file Guid and points the service
 * URLs and the email queue at the shared CloudServicesServer fixture. Each test's queue and sent
 * log are therefore kept apart by that Guid. Mail goes through EmailContainerService and is read
 * back through SentEmailLogContainerService. Queued invoice and notification messages are read as
 * JSON from the fixture's queue, and the profile and preference tests use
 * RecordJournalTests.NewContext instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.CloudServices.Stubs;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    // The stand-in keeps its state per data file and each context has its own queue: the tests share one server.
    public class EmailNotificationSettingsTests : IClassFixture<CloudServicesServer>
    {
        /// <summary>
        /// xUnit creates the fixture once for the class and passes it to each test instance.
        /// </summary>
        private readonly CloudServicesServer services;

        public EmailNotificationSettingsTests(CloudServicesServer services)
        {
            this.services = services;
        }

        private static T New<T>()
        {
            return ARLiveDynamicType<T>.NewInstance();
        }

        /// <summary>
        /// A new Guid per call gives the context its own queue name and its own sent-log key, so
        /// tests do not see each other's mail.
        /// </summary>
        private ExecutionContext CloudContext()
        {
            var dataFileGuid = Guid.NewGuid();
            return new ExecutionContext
            {
                IsCloudCompanyFile = true,
                Licence = new Licence { DataFileGuid = dataFileGuid, SerialNumber = "612345678901", ProductVersion = "2026.11" },
                Configuration = new ConfigurationSettings
                {
                    PopeyeApiUrl = this.services.Url,
                    FeatureFlagServiceUrl = this.services.Url,
                    OnlineEmailQueueName = this.services.Url + "queues/" + dataFileGuid,
                    OnlineEmailQueueCredentails = "sv=2026&sig=c2lnbmF0dXJl"
                }
            };
        }

        /// <summary>
        /// Reads the messages filed under the context's data-file Guid string.
        /// </summary>
        private IList<JsonElement> Queued(ExecutionContext context)
        {
            return this.services.EmailQueue.Messages(context.Licence.DataFileGuid.ToString());
        }

        /// <summary>
        /// A recipient is added only when to is non-empty, so null or an empty string leaves To
        /// empty for the validation rows.
        /// </summary>
        private static IEmailMessage Message(string to, string subject = "Invoice 00000012")
        {
            var message = New<IEmailMessage>();
            if (!string.IsNullOrEmpty(to))
            {
                message.To.Add(to);
            }

            message.Subject = subject;
            return message;
        }

        /// <summary>
        /// Passes ignoreWarnings false, so any validation result is expected to stop the send.
        /// </summary>
        private static IEmailContainerResult Send(ExecutionContext context, string to, string subject = "Invoice 00000012")
        {
            var container = New<IEmailContainer>();
            container.EmailMessage = Message(to, subject);
            return new EmailContainerService().ProcessContainer(container, context, false);
        }

        private static IList<ISentEmailLogProjection> SentLog(ExecutionContext context)
        {
            return new SentEmailLogContainerService().ProcessContainer(New<ISentEmailLogContainer>(), context, false).SentEmailLogProjections;
        }

        [Fact]
        public void Email_IsSentThroughPopeyeAndListedInTheDataFilesSentLog()
        {
            // A file that is not in the cloud sends too: its mails are logged under the licence's data-file id.
            var context = this.CloudContext();
            // The file is switched off the cloud, and the mail is still expected to go out and be
            // logged.
            context.IsCloudCompanyFile = false;

            var result = Send(context, "customer@example.com");

            Assert.True(result.IsAccepted);
            var sent = Assert.Single(SentLog(context));
            Assert.Equal((result.MessageUid, "customer@example.com", "Invoice 00000012"), (sent.MessageUid, sent.To.Single(), sent.Subject));
            // A new context has a new Guid, so its sent log is empty even though this test sent
            // mail.
            Assert.Empty(SentLog(this.CloudContext()));
        }

        /// <summary>
        /// Rows: a missing recipient, an address without an @, and a subject that is only
        /// whitespace, which counts as missing. Each names the property at fault.
        /// </summary>
        [Theory]
        [InlineData(null, "Invoice", ValidationCodes.PropertyIsRequired, "To")]
        [InlineData("customer at example.com", "Invoice", ValidationCodes.EmailAddressIsInvalid, "To")]
        [InlineData("customer@example.com", " ", ValidationCodes.PropertyIsRequired, "Subject")]
        public void Email_MessageTheValidatorRejectsIsNotSent(string to, string subject, ValidationCodes code, string property)
        {
            var context = this.CloudContext();

            var result = Send(context, to, subject);

            var error = Assert.Single(result.ValidationResults);
            Assert.Equal((code, property), (error.Code, error.PropertyName));
            Assert.Empty(SentLog(context));
        }

        [Fact]
        public void EmailInvoice_QueuesOneMessagePerInvoice()
        {
            var context = this.CloudContext();
            var container = New<IEmailInvoiceContainer>();
            // Builds one details entry per sale event, 12 and 13, each with its own subject.
            container.EmailInvoiceDetails = new[] { 12, 13 }.Select(id =>
            {
                var details = New<IEmailDetails>();
                details.SaleEventId = id;
                details.EmailMessage = Message("customer@example.com", "Invoice " + id);
                return details;
            }).ToList();

            Assert.True(new EmailInvoiceContainerService().ProcessContainer(container, context, false).WasSent);

            var queued = this.Queued(context);
            // One message is queued per invoice, in order. Each carries its sale event id, the
            // data-file Guid and the nested email message.
            Assert.Equal(new[] { 12, 13 }, queued.Select(m => m.GetProperty("SaleEventId").GetInt32()));
            Assert.Equal(context.Licence.DataFileGuid, queued[0].GetProperty("DataFileGuid").GetGuid());
            Assert.Equal("Invoice 13", queued[1].GetProperty("EmailMessage").GetProperty("Subject").GetString());

            context.IsCloudCompanyFile = false;
            // The same container is refused once the file is not in the cloud, with a
            // HuxleyServiceException whose message names the rule and whose code is not None.
            var refused = Assert.Throws<HuxleyServiceException>(() => new EmailInvoiceContainerService().ProcessContainer(container, context, false));
            Assert.Equal(("InvalidCompanyForCloudContainer", true), (refused.Message, refused.Code != ExceptionCodes.None));
        }

        /// <summary>
        /// Adds an SMS only when a phone number is given. Every SMS carries the same text.
        /// </summary>
        private static INotificationContainer Notifications(params (EmailResourceType Type, IEmailMessage Email, string PhoneNumber)[] notifications)
        {
            var container = New<INotificationContainer>();
            container.NotificationDetails = notifications.Select(n =>
            {
                var details = New<INotificationDetails>();
                details.ResourceType = n.Type;
                details.EmailMessage = n.Email;
                if (n.PhoneNumber != null)
                {
                    details.SmsMessage = New<ISmsMessage>();
                    details.SmsMessage.PhoneNumber = n.PhoneNumber;
                    details.SmsMessage.Text = "Your invoice is due tomorrow.";
                }

                return details;
            }).ToList();
            return container;
        }

        [Fact]
        public void Notification_QueuesEmailAndSmsNotificationsAndRemindersWithoutSubject()
        {
            var context = this.CloudContext();
            var container = Notifications(
                (EmailResourceType.Invoice, Message("customer@example.com"), "+61 400 000 000"),
                (EmailResourceType.InvoiceReminder, Message("customer@example.com", null), null));

            Assert.True(new NotificationContainerService().ProcessContainer(container, context, false).WasSent);

            var queued = this.Queued(context);
            Assert.Equal(2, queued.Count);
            Assert.Equal("+61 400 000 000", queued[0].GetProperty("SmsMessage").GetProperty("PhoneNumber").GetString());
            // The queued JSON keeps the resource type as its integer value.
            Assert.Equal((int)EmailResourceType.InvoiceReminder, queued[1].GetProperty("ResourceType").GetInt32());
        }

        /// <summary>
        /// Rows: an invoice with an empty subject, a business reminder with an empty recipient, and
        /// an invoice with no email and a phone number the validator rejects. In each case nothing
        /// may be queued.
        /// </summary>
        [Theory]
        [InlineData(EmailResourceType.Invoice, "customer@example.com", "", null, ValidationCodes.PropertyIsRequired)]
        [InlineData(EmailResourceType.BusinessReminder, "", null, null, ValidationCodes.PropertyIsRequired)]
        [InlineData(EmailResourceType.Invoice, null, null, "04OO 000 000", ValidationCodes.PhoneNumberIsInvalid)]
        public void Notification_TheValidatorsRejectIsNotQueued(EmailResourceType type, string to, string subject, string phoneNumber, ValidationCodes code)
        {
            var context = this.CloudContext();

            var result = new NotificationContainerService().ProcessContainer(
                Notifications((type, to == null ? null : Message(to, subject), phoneNumber)), context, false);

            Assert.False(result.WasSent);
            Assert.Equal(code, Assert.Single(result.ValidationResults).Code);
            Assert.Empty(this.Queued(context));
        }

        [Fact]
        public void Email_FileWithoutDataFileIdIsRefused()
        {
            var context = this.CloudContext();
            // Without a data-file Guid, sending throws HuxleyApplicationException.
            context.Licence.DataFileGuid = null;

            Assert.Throws<HuxleyApplicationException>(() => Send(context, "customer@example.com"));
        }

        private static ICompanySendEmailProfileContainer ProfileContainer(int id, string senderName, string senderEmailAddress)
        {
            var container = New<ICompanySendEmailProfileContainer>();
            container.CompanyPreferences = New<IIntCompanyPreferences>();
            var profile = container.CompanyPreferences.DefaultSendEmailProfile = New<ICompanySendEmailProfile>();
            profile.Id = id;
            // Id 0 marks the profile as new. Any other id asks for an edit of that sender.
            profile.IsNew = id == 0;
            profile.SenderName = senderName;
            profile.SenderEmailAddress = senderEmailAddress;
            return container;
        }

        [Fact]
        public void CompanySendEmailProfile_SavesProfilesAndReadsThemBySenderIdDefaultAndAll()
        {
            var context = RecordJournalTests.NewContext();
            var service = new CompanySendEmailProfileContainerService();

            // The sample file holds two senders, so the new Payroll profile becomes sender 3, and
            // the next call renames sender 2. Sender 1 stays the default.
            Assert.Empty(service.ProcessContainer(ProfileContainer(0, "Payroll", "payroll@sampletraders.example"), context, false).ValidationResults);
            Assert.Empty(service.ProcessContainer(ProfileContainer(2, "Sales Team", "sales@sampletraders.example"), context, false).ValidationResults);

            Assert.Equal(new[] { 1, 2, 3 }, service.GetCompanySendEmailProfiles(context).CompanySendEmailProfiles.Select(p => p.Id));
            Assert.Equal("Payroll", service.GetCompanySendEmailProfileByDefaultEmailSenderId(context, 3).CompanySendEmailProfile.SenderName);
            Assert.Equal("Sales Team", service.GetCompanySendEmailProfileByDefaultEmailSenderId(context, 2).CompanySendEmailProfile.SenderName);
            Assert.Equal(1, service.GetCompanyDefaultSendEmailProfile(context).Id);
        }

        /// <summary>
        /// Rows: a blank sender name, an incomplete address, and an edit of unknown sender 9. Each
        /// must leave the file's two senders unchanged.
        /// </summary>
        [Theory]
        [InlineData(0, " ", "payroll@sampletraders.example", ValidationCodes.PropertyIsRequired)]
        [InlineData(0, "Payroll", "payroll@", ValidationCodes.EmailAddressIsInvalid)]
        [InlineData(9, "Payroll", "payroll@sampletraders.example", ValidationCodes.CannotFindSelectedId)]
        public void CompanySendEmailProfile_InvalidOrMissingProfileIsNotSaved(int id, string senderName, string senderEmailAddress, ValidationCodes code)
        {
            var context = RecordJournalTests.NewContext();

            var result = new CompanySendEmailProfileContainerService().ProcessContainer(ProfileContainer(id, senderName, senderEmailAddress), context, false);

            Assert.Equal(code, Assert.Single(result.ValidationResults).Code);
            Assert.Equal(2, context.Connection.Table<DefaultEmailSenderEntity>().Count());
        }

        [Theory]
        [InlineData("arl-flare-partner-check", "612345678901")]
        [InlineData("arl-bank-feeds-v2", null)]
        [InlineData("arl-bank-feeds-v2", "other identifier")]
        public void FeatureToggle_AnswersTheSettingsForTheDataFileOrTheIdentifier(string feature, string identifier)
        {
            var context = this.CloudContext();
            var dataFile = context.Licence.DataFileGuid.ToString();
            // Each owner stores its own name as the Variant, so the answer shows whose settings
            // the service used.
            foreach (var owner in new[] { dataFile, "612345678901", "other identifier" })
            {
                this.services.FeatureFlags.SetFeature(owner, feature, new Dictionary<string, object> { { "Variant", owner } });
            }

            var container = New<IFeatureToggleContainer>();
            container.Feature = feature;
            container.Identifier = identifier;

            var result = new FeatureToggleContainerService().ProcessContainer(container, context, false);

            // For arl-flare-partner-check the data file's settings are expected whatever the
            // identifier. For the other feature the identifier is used, or the licence serial
            // number when it is null.
            var expected = feature == "arl-flare-partner-check" ? dataFile : identifier ?? "612345678901";
            Assert.Equal(expected, result.Settings["Variant"]);
        }

        [Theory]
        [InlineData(DayOfWeek.Wednesday, true)]
        [InlineData(null, false)]
        public void Preferences_AreSavedAndTheSaveEventEmittedOnlyWhenValid(DayOfWeek? weekStarts, bool saved)
        {
            var context = RecordJournalTests.NewContext();
            var container = New<IPreferencesContainer>();
            container.CompanyPreferences = New<IIntCompanyPreferences>();
            container.CompanyPreferences.UseTimesheets = true;
            // A null week start is expected to be refused; Wednesday is expected to be saved.
            container.CompanyPreferences.UseTimesheetsWeekStarts = weekStarts;

            var result = new PreferencesContainerService().ProcessContainer(container, context, false);

            Assert.Equal(saved, !result.ValidationResults.Any());
            // The sample file's timesheet weeks start on Monday.
            Assert.Equal(saved ? DayOfWeek.Wednesday : DayOfWeek.Monday, context.Connection.Table<CompanyPreferencesEntity>().Single().UseTimesheetsWeekStarts);
            var events = ((RecordingEventEmitter)context.EventEmitter).Events.Select(e => e.EventType);
            // The preferences event is emitted only when the save succeeds.
            Assert.Equal(saved ? new[] { EventTypeConstants.CompanyPreferencesEventType } : new string[0], events);
        }
    }
}
