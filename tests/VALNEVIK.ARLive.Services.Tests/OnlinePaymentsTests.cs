/*
 * Exercises the online invoice, pay-online, merchant config and payment validation container
 * services against a stub cloud services server. Each test builds a context from the sample
 * company file, with the Popeye, merchant and payment identification URLs all aimed at that stub.
 * Most contexts also record two sales first, so sale ids 1 and 2 exist. Merchant records
 * registered on the stub inside a test decide what merchant config returns. The sales' memos feed
 * payment validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.CloudServices.Stubs;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Offline.Enumerations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets its
    /// own server and no registration carries over.
    /// </summary>
    public class OnlinePaymentsTests : IDisposable
    {
        /// <summary>
        /// The licence serial number that every context carries. The merchant service matches
        /// registered merchants against it.
        /// </summary>
        private const string SerialNumber = "612345678901";

        private readonly CloudServicesServer services = new CloudServicesServer();

        public void Dispose()
        {
            this.services.Dispose();
        }

        /// <summary>
        /// Region defaults to Australia, the one region shown giving a successful merchant config.
        /// Passing withSales false leaves the file without sales, which the new-to-invoicing case
        /// needs.
        /// </summary>
        private ExecutionContext NewContext(ComplianceRegion region = ComplianceRegion.AUSTRALIA, bool withSales = true)
        {
            // The fresh cloud data-file GUID matters: setting CloudDataFileGuid to null later
            // makes payment validation come back with an error.
            var context = new ExecutionContext
            {
                Connection = CompanyFile.OpenSample(),
                IsCloudCompanyFile = true,
                CloudDataFileGuid = Guid.NewGuid(),
                Licence = new Licence { SerialNumber = SerialNumber, ProductProfile = new ProductProfile { ComplianceRegion = region } },
                Configuration = new ConfigurationSettings
                {
                    PopeyeApiUrl = this.services.Url,
                    MerchantServiceUrl = this.services.Url,
                    PaymentIdentificationServiceUrl = this.services.Url
                }
            };
            if (withSales)
            {
                RecordSale(context, "Thank you for your business.");
                // This memo holds an account number. That is why sale 2's comments are reported by
                // payment validation and sale 1's are not.
                RecordSale(context, "Please pay by direct deposit to BSB 062-000, account 12345678.");
            }

            return context;
        }

        // Sales 1 and 2, recorded through SaleEventContainerService; the comment is the sale's memo.
        private static void RecordSale(ExecutionContext context, string comment)
        {
            var sale = new SaleEvent { IsNew = true, CardId = 1, DateOccurred = new DateTime(2026, 12, 1), Memo = comment };
            sale.Lines.Add(new InvoiceLine { AccountId = 11, Amount = 100m, IsCredit = true });
            // Goes through the sale container service, so the sale is stored in the file under the
            // ids the online services are later asked about.
            new SaleEventContainerService().ProcessContainer(SalesAndPurchasesTests.SaleContainer(sale), context, false);
        }

        private static string OnlineInvoiceLink(ExecutionContext context, int saleId)
        {
            var container = ARLiveDynamicType<IOnlineInvoiceContainer>.NewInstance();
            container.SaleId = saleId;
            // Only the private URL is returned. It is the link the stub gateway issued for that
            // sale.
            return new OnlineInvoiceContainerService().ProcessContainer(container, context, false).PrivateUrl;
        }

        private static IMerchantConfigContainerResult MerchantConfig(ExecutionContext context, MerchantConfigForService serviceName)
        {
            var container = ARLiveDynamicType<IMerchantConfigContainer>.NewInstance();
            container.ServiceName = serviceName;
            return new MerchantConfigContainerService().ProcessContainer(container, context, false);
        }

        /// <summary>
        /// The saleIds become the resource's related record ids. Content may be null, as it is for
        /// invoice comments.
        /// </summary>
        private static IPaymentIdentificationResource Resource(string id, PaymentResourceType type, string content, params int[] saleIds)
        {
            var resource = ARLiveDynamicType<IPaymentIdentificationResource>.NewInstance();
            resource.ResourceId = id;
            resource.ResourceType = type;
            resource.Content = content;
            resource.RelatedRecordIds = saleIds;
            return resource;
        }

        /// <summary>
        /// Goes through ProcessContainer, so a missing resource list surfaces as a thrown
        /// validation exception rather than a result.
        /// </summary>
        private static IPaymentValidationContainerResult ValidatePayments(ExecutionContext context, params IPaymentIdentificationResource[] resources)
        {
            var container = ARLiveDynamicType<IPaymentIdentificationContainer>.NewInstance();
            container.Resources = resources;
            return new PaymentValidationContainerService().ProcessContainer(container, context, false);
        }

        [Fact]
        public void OnlineInvoice_GivesThePrivateUrlThePopeyeGatewayIssuedForTheInvoice()
        {
            var context = NewContext();

            var link = OnlineInvoiceLink(context, 1);

            Assert.StartsWith("https://", link);
            // Asking again for the same sale gives the same link, and another sale gets a
            // different one.
            Assert.Equal(link, OnlineInvoiceLink(context, 1));
            Assert.NotEqual(link, OnlineInvoiceLink(context, 2));
        }

        [Fact]
        public void PayBillOnlineData_GivesTheGatewaysLabelUrlAndMessageForTheInvoice()
        {
            var context = NewContext();
            var container = ARLiveDynamicType<IPayBillOnlineDataContainer>.NewInstance();
            container.SaleId = 2;

            var result = new PayBillOnlineDataContainerService().ProcessContainer(container, context, false);

            Assert.Equal("Pay now", result.Label);
            // The pay URL is the sale's private invoice URL with "/pay" appended.
            Assert.Equal(OnlineInvoiceLink(context, 2) + "/pay", result.Url);
            Assert.Contains("invoice 2", result.MessageContent);
        }

        [Fact]
        public void MerchantConfig_GivesTheOnlinePaymentSettingsTheMerchantServiceHoldsForTheSerialNumber()
        {
            // Another serial number is registered first. The result therefore shows the lookup
            // picks this file's serial rather than just any record.
            this.services.Merchant.RegisterMerchant("699999999999", "ACTIVE", "Approved", true, true, "NotStarted", "NotRequested");
            this.services.Merchant.RegisterMerchant(SerialNumber, "PENDING", "NotStarted", false, true, "NotStarted", "NotRequested");

            var result = MerchantConfig(NewContext(), MerchantConfigForService.OnlinePaymentSettings);

            Assert.True(result.IsSuccess);
            // Id comes back as the serial, and the status and both default flags come back exactly
            // as registered.
            Assert.Equal((SerialNumber, "PENDING", OnlinePaymentsRegistrationStatus.NotStarted, false, true),
                (result.Id, result.Status, result.OnlinePaymentsRegistrationStatus, result.OipMerchantDefault, result.OipBpayMerchantDefault));
        }

        // The sample file has no form payment settings.
        [Theory]
        [InlineData(null, false, true, "GRACE_PERIOD")]
        [InlineData(false, false, true, "GRACE_PERIOD")]
        [InlineData(false, true, true, "STANDARD")]
        [InlineData(true, false, false, "NEW_TO_INVOICING")]
        public void MerchantConfig_AsksForInvoiceControlsWithWhetherTheFileIsNewToPaymentsAndInvoicing(bool? enableMail, bool enableDirectDeposit, bool keepSales, string controlFlow)
        {
            // No settings with sales gives GRACE_PERIOD, and so do mail and direct deposit both
            // off with sales. Direct deposit on gives STANDARD. Mail on with no sales gives
            // NEW_TO_INVOICING.
            var context = NewContext(withSales: keepSales);
            if (enableMail.HasValue)
            {
                // Saved only when a mail value is given, so the null row keeps the file with no
                // settings at all.
                context.Connection.Save(new FormPaymentSettingsEntity { EnableMail = enableMail.Value, EnableDirectDeposit = enableDirectDeposit });
            }

            var result = MerchantConfig(context, MerchantConfigForService.InvoiceControls);

            Assert.True(result.IsSuccess);
            Assert.Equal(controlFlow, result.Controls.ControlFlow);
        }

        [Theory]
        [InlineData(ComplianceRegion.UNITED_KINGDOM, MerchantConfigForService.OnlinePaymentSettings, true)]
        [InlineData(ComplianceRegion.UNITED_KINGDOM, MerchantConfigForService.InvoiceControls, true)]
        [InlineData(ComplianceRegion.NEW_ZEALAND, MerchantConfigForService.InvoiceControls, true)]
        [InlineData(ComplianceRegion.AUSTRALIA, MerchantConfigForService.OnlinePaymentSettings, false)]
        public void MerchantConfig_GivesTheDefaultsOutsideTheServicesRegionsOrWhenTheServiceGivesNothing(ComplianceRegion region,
            MerchantConfigForService serviceName, bool registered)
        {
            // In the UK and New Zealand rows a merchant is registered, yet defaults still come
            // back, so region alone decides. The Australian row gets defaults because nothing is
            // registered.
            if (registered)
            {
                this.services.Merchant.RegisterMerchant(SerialNumber, "ACTIVE", "Approved", true, true, "NotStarted", "NotRequested");
            }

            var result = MerchantConfig(NewContext(region), serviceName);

            Assert.False(result.IsSuccess);
            // Each default flag is true only for its own service: OipMerchantDefault for payment
            // settings, and ShareLink in the controls for invoice controls.
            Assert.Equal(serviceName == MerchantConfigForService.OnlinePaymentSettings, result.OipMerchantDefault);
            Assert.Equal(serviceName == MerchantConfigForService.InvoiceControls, result.Controls.ShareLink);
        }

        [Fact]
        public void PaymentValidation_ReportsThePaymentDetailsFoundInCommentsEmailsAndCustomForms()
        {
            // Both comment resources carry no content, yet only comment-2 is reported, so the
            // checked text comes from the related sale. Email-1 names only an invoice number and
            // is not reported, while email-2 gives an account number.
            var result = ValidatePayments(NewContext(),
                Resource("comment-1", PaymentResourceType.InvoiceComments, null, 1),
                Resource("comment-2", PaymentResourceType.InvoiceComments, null, 2),
                Resource("email-1", PaymentResourceType.Email, "Please find attached invoice 00000001.", 1),
                Resource("email-2", PaymentResourceType.Email, "Or pay to account 99887766.", 2),
                Resource("form-1", PaymentResourceType.CustomForm, "1", 1, 2));

            Assert.Equal(PaymentIdentificationStatus.MATCH, result.Status);
            Assert.Null(result.ErrorMessage);
            // Distinct is applied because one resource may give several reasons. The expected
            // order matches the order the resources were sent in.
            Assert.Equal(new[] { "comment-2", "email-2", "form-1" }, result.Reasons.Select(r => r.ResourceId).Distinct());
        }

        [Fact]
        public void PaymentValidation_GivesTheServicesErrorWithoutReasons()
        {
            var context = NewContext();
            // With no data-file GUID the stub fails the request. Its message comes back with
            // status ERROR.
            context.CloudDataFileGuid = null;

            var result = ValidatePayments(context, Resource("comment-2", PaymentResourceType.InvoiceComments, null, 2));

            Assert.Equal(PaymentIdentificationStatus.ERROR, result.Status);
            Assert.Equal("The request names no data file", result.ErrorMessage);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PaymentValidation_ThrowsPropertyIsRequiredWithoutResources(bool nullResources)
        {
            // Null and empty arrays are treated alike: validation throws with one
            // PropertyIsRequired result that names Resources.
            var exception = Assert.Throws<HuxleyValidationException>(() =>
                ValidatePayments(NewContext(), nullResources ? null : new IPaymentIdentificationResource[0]));

            var error = Assert.Single(exception.ValidationResults);
            Assert.Equal(ValidationCodes.PropertyIsRequired, error.Code);
            Assert.Equal("Resources", error.PropertyName);
        }
    }
}
