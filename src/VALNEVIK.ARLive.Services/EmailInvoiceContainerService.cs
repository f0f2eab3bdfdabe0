/*
 * Emails the details of one or more invoices for a cloud company file through the base container
 * pipeline. When the tree is initialized, the company and licence are checked, and an email
 * invoice service is created from the configured queue name and credentials. That instance is kept
 * in a field and handed to the visitor added in BusinessOperationTreeVisitors, so initialization
 * has to come before that factory is invoked. The tree receives one request operation carrying
 * every invoice's details. Each invoice's message is validated on its own, and the results are
 * merged into one result.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartInvoices;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class EmailInvoiceContainerService :
            ContainerService<IEmailInvoiceContainer, IEmailInvoiceContainerResult>, IEmailInvoiceContainerService
    {
        /// <summary>
        /// Assigned in InitializeNewBusinessOperationTree and read by the visitor factory; it stays
        /// null until initialization runs.
        /// </summary>
        private IEmailInvoiceService _emailInvoiceService;

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            API.IExecutionContext executionContext, IEmailInvoiceContainer container)
        {
            // Runs first, so that a non-cloud file or a missing licence GUID fails before the
            // queue service is created.
            ValidateCompany(executionContext);

            var configurationSettings = executionContext.Configuration;

            _emailInvoiceService = new EmailInvoiceService(configurationSettings.OnlineEmailQueueName,
                                                           configurationSettings.OnlineEmailQueueCredentails);
            return base.InitializeNewBusinessOperationTree(executionContext, container);
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree, IEmailInvoiceContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            InsertBusinessOperations(executionContext, businessOperationTree, container);

            return businessOperationTree;
        }

        private void InsertBusinessOperations(API.IExecutionContext executionContext,
                                              Tree<IBusinessOperation> businessOperationTree,
                                              IEmailInvoiceContainer container)
        {
            // Reads CloudDataFileGuid.Value, which throws InvalidOperationException if there is no
            // value; the request carries this GUID, not Licence.DataFileGuid, which
            // ValidateCompany checks.
            var dataFileGuid = executionContext.CloudDataFileGuid.Value;
            var companyName = container.CompanyName;
            var emailRequest = new EmailRequestBusinessOperation(dataFileGuid, companyName,
                                                                 container.EmailInvoiceDetails,
                                                                 container.EmailProperties);
            // All invoice details go into a single request operation rather than one operation per
            // invoice.
            businessOperationTree.AddChild(emailRequest);
        }

        /// <summary>
        /// Throws HuxleyServiceException with separate codes: InvalidCompanyForCloudContainer for a
        /// file that is not a cloud file, and InvalidContext when the licence or its DataFileGuid
        /// is missing.
        /// </summary>
        protected void ValidateCompany(API.IExecutionContext executionContext)
        {
            var isCloudCompanyFile = executionContext.IsCloudCompanyFile;
            if (!isCloudCompanyFile)
            {
                throw new HuxleyServiceException(ExceptionCodes.InvalidCompanyForCloudContainer);
            }

            if (executionContext.Licence == null || !executionContext.Licence.DataFileGuid.HasValue)
            {
                throw new HuxleyServiceException(ExceptionCodes.InvalidContext,
                                                 "Cannot find Licence.DataFileGuid for use in emailing");
            }
        }

        protected override bool ValidateContainer(IEmailInvoiceContainer container)
        {
            // An empty details list is rejected with ArgumentException, while a null list makes
            // Any throw ArgumentNullException.
            if (container.EmailInvoiceDetails.Any())
            {
                return true;
            }

            throw new System.ArgumentException("You must provide a Sales Event record id to process", "container");
        }

        protected override IEmailInvoiceContainerResult ValidateBusinessOperations(
            IScopedDictionary context,
            IEmailInvoiceContainer container)
        {
            var emailMessageValidators = new EmailMessageValidator();
            var validatorResults = new List<IValidationResult>();
            // Each invoice's message is validated separately and the results are concatenated; for
            // example, two invoices that each yield one AllOk and one warning leave two warnings
            // after EmailInvoiceContainerResult drops the AllOk entries.
            foreach (IEmailDetails emailDetails in container.EmailInvoiceDetails)
            {
                validatorResults.AddRange(emailMessageValidators.ValidateAggregate(context,
                                                                                   emailDetails.EmailMessage));
            }

            return new EmailInvoiceContainerResult(validatorResults);
        }

        protected override IEmailInvoiceContainerResult MapBusinessEntityToResult(IEmailInvoiceContainer container,
                                                                                  IScopedDictionary entity,
                                                                                  API.IExecutionContext executionContext)
        {
            // Returns an empty result; with no validation results, WasSent reads true.
            return new EmailInvoiceContainerResult();
        }

        public override IList<System.Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();
            // The lambda reads _emailInvoiceService when it is invoked, not when it is added, so
            // it gets the service created during initialization; if it is invoked earlier, it
            // passes null.
            visitors.Add(() => new EmailInvoiceRequestOperationVisitor(_emailInvoiceService));

            return visitors;
        }
    }
}
