/*
 * Runs payment identification for a container of resources through the business-operation tree
 * pipeline of its ContainerService base. InitializeNewBusinessOperationTree loads invoice comment
 * details for the related record ids and custom form template contents, and stores both as scoped
 * values on the tree. BuildBusinessOperationTree reads those values back, flattens each resource
 * into validation items and adds one PaymentValidationRequestBusinessOperation.
 * ProcessBusinessOperationTree applies the visitors, looks for a single
 * PaymentValidationResultBusinessOperation and maps it onto a PaymentValidationContainerResult.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Implementation;
using VALNEVIK.ARLive.API.Processing;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace VALNEVIK.ARLive.Services
{
    public class PaymentValidationContainerService : ContainerService<IPaymentIdentificationContainer, IPaymentValidationContainerResult>, IPaymentValidationContainerService
    {
        /// <summary>
        /// Keeps the base visitors and appends a factory for the payment validation request
        /// visitor; each call of that factory creates a new visitor.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new PaymentValidationRequestOperationVisitor());
            return visitors;
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IPaymentIdentificationContainer container)
        {
            // Gathers related record ids across all resources, treating a null resource or null id
            // list as empty and removing duplicates. For example, resources with ids [5,7] and [7]
            // give [5,7]. A null Resources gives an empty list.
            var invoiceRecordIds = container.Resources?.SelectMany(r => r?.RelatedRecordIds ?? Array.Empty<int>())
                .Distinct()
                .ToList() ?? new List<int>();

            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            // Details for all invoices are fetched in one query; BuildBusinessOperationTree reads
            // them back as a dictionary keyed by invoice id.
            var invoiceCommentDetails = new SaleQueryRepository().GetInvoiceCommentDetails(executionContext, invoiceRecordIds);
            businessOperationTree.SetScopedValue(ScopedValues.PaymentValidationRequestService_InvoiceStandardCommentDetails, invoiceCommentDetails);
            
            // A custom form resource carries its form id in Content. Non-empty ids are
            // deduplicated so each template is loaded once, and the same Content later looks up
            // the loaded template.
            var customFormIds = container.Resources.Where(r => r != null && r.ResourceType == PaymentResourceType.CustomForm && !string.IsNullOrEmpty(r.Content))
                    .Select(r => r.Content)
                    .Distinct()
                    .ToList();

            var customFormContents = new CustomFormQueryRepository().GetInvoiceTemplateContentsAsString(executionContext, customFormIds);
            businessOperationTree.SetScopedValue(ScopedValues.PaymentValidationRequestService_InvoiceCustomTemplates, customFormContents);

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IPaymentIdentificationContainer container)
        {
            // Reads back the values stored in InitializeNewBusinessOperationTree; the keys and
            // types must match those used when setting them.
            var executionContext = businessOperationTree.GetExecutionContext();
            var customFormContents = businessOperationTree.GetScopedValue<ScopedValues, IDictionary<string, string>>(ScopedValues.PaymentValidationRequestService_InvoiceCustomTemplates);
            var invoiceDetails = businessOperationTree.GetScopedValue<ScopedValues, IDictionary<int, PaymentValidationTransactionDetail>>(ScopedValues.PaymentValidationRequestService_InvoiceStandardCommentDetails);

            // Flatten resources to validation items
            var items = container.Resources.SelectMany(resource => FlattenResourceToValidationItems(resource, customFormContents, invoiceDetails)).ToList();

            // All flattened items go into a single request operation added as a child of the tree.
            businessOperationTree.AddChild(new PaymentValidationRequestBusinessOperation(
                executionContext.CloudDataFileGuid,
                container.Operation,
                container.Source,
                items,
                executionContext.Configuration
            ));
            return businessOperationTree;
        }

        /// <summary>
        /// Iterator that yields at most one item per resource. It yields none for a null resource,
        /// a failed lookup or an unhandled type.
        /// </summary>
        private IEnumerable<PaymentValidationItem> FlattenResourceToValidationItems(
            IPaymentIdentificationResource resource,
            IDictionary<string, string> customFormContents,
            IDictionary<int, PaymentValidationTransactionDetail> invoiceDetails)
        {
            if (resource == null) yield break;

            switch (resource.ResourceType)
            {
                // Needs exactly one related invoice id with a stored detail whose Comment is not
                // blank; a whitespace-only comment counts as blank.
                case PaymentResourceType.InvoiceComments:
                    var invoiceId = GetSingleInvoiceId(resource);
                    if (invoiceId != null
                        && invoiceDetails != null
                        && invoiceDetails.TryGetValue(invoiceId.Value, out var invoiceComment)
                        && !string.IsNullOrWhiteSpace(invoiceComment.Comment))
                    {
                        yield return PaymentValidationItem.CreateFromInvoiceComment(
                            resource.ResourceId,
                            invoiceComment);
                    }
                    break;

                // Needs exactly one invoice id, non-empty Content and a stored detail; unlike the
                // comment case, the detail's comment is not checked.
                case PaymentResourceType.Email:
                    var emailInvoiceId = GetSingleInvoiceId(resource);
                    if (emailInvoiceId != null && !string.IsNullOrEmpty(resource.Content)
                        && invoiceDetails != null
                        && invoiceDetails.TryGetValue(emailInvoiceId.Value, out var emailInvoiceDetail))
                    {
                        yield return PaymentValidationItem.CreateFromEmail(
                            resource.ResourceId,
                            resource.Content,
                            emailInvoiceDetail);
                    }
                    break;

                // The item is produced only if the template for this form id was loaded.
                case PaymentResourceType.CustomForm:
                    if (!string.IsNullOrEmpty(resource.Content) && customFormContents != null && customFormContents.TryGetValue(resource.Content, out var templateContent))
                    {
                        // Resolve available invoice details by RelatedRecordIds
                        var available = new List<PaymentValidationTransactionDetail>();
                        if (invoiceDetails != null)
                        {
                            // Ids without a stored detail are dropped. For example, ids [3,9] with
                            // only 3 loaded give one detail. If invoiceDetails is null, the list
                            // stays empty but the item is still yielded.
                            available = (resource.RelatedRecordIds ?? Array.Empty<int>())
                                .Select(rid => invoiceDetails.TryGetValue(rid, out var d) ? d : null)
                                .Where(d => d != null)
                                .ToList();
                        }

                        yield return PaymentValidationItem.CreateFromTemplateWithDetails(
                            resource.ResourceId,
                            templateContent,
                            available,
                            resource.Content);
                    }
                    break;

                default:
                    // Other resource types are not handled by this service
                    break;
            }
        }

        /// <summary>
        /// Returns null unless RelatedRecordIds holds exactly one id, so the comment and email
        /// cases skip resources linked to no invoice or to several.
        /// </summary>
        private static int? GetSingleInvoiceId(IPaymentIdentificationResource resource)
        {
            if (resource.RelatedRecordIds == null || resource.RelatedRecordIds.Count != 1)
                return null;
            return resource.RelatedRecordIds[0];
        }

        /// <summary>
        /// Records at most one error, for a null container or for a missing or empty Resources. Any
        /// error throws HuxleyValidationException, so the method can only return true.
        /// </summary>
        protected override bool ValidateContainer(IPaymentIdentificationContainer container)
        {
            var validationResults = new List<IValidationResult>();

            if (container == null)
            {
                var result = ARLiveDynamicType<IValidationResult>.NewInstance();
                result.Severity = Severity.Error;
                result.Code = ValidationCodes.PropertyIsNull;
                result.PropertyName = "container";
                result.BusinessObject = null;
                result.Parameters = null;
                validationResults.Add(result);
            }
            else if (container.Resources == null || !container.Resources.Any())
            {
                var result = ARLiveDynamicType<IValidationResult>.NewInstance();
                result.Severity = Severity.Error;
                result.Code = ValidationCodes.PropertyIsRequired;
                result.PropertyName = "Resources";
                result.BusinessObject = container;
                result.Parameters = null;
                validationResults.Add(result);
            }

            if (validationResults.Any())
                throw new HuxleyValidationException(validationResults, "Payment identification container validation failed");
            return true;
        }

        /// <summary>
        /// Returns an empty result without looking at the context; the outcome is built in
        /// ProcessBusinessOperationTree.
        /// </summary>
        protected override IPaymentValidationContainerResult ValidateBusinessOperations(
            IScopedDictionary context,
            IPaymentIdentificationContainer container)
        {
            return new PaymentValidationContainerResult();
        }

        public override IPaymentValidationContainerResult ProcessBusinessOperationTree(
            IPaymentIdentificationContainer container,
            IExecutionContext executionContext, 
            Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            var findOperationVisitor =
                new FindBusinessOperationVisitor<
                    PaymentValidationResultBusinessOperation, PaymentValidationResultBusinessOperation>(a => a);
            businessOperationTree.Apply(findOperationVisitor);
            // SingleOrDefault gives null when no result operation exists, which is handled as
            // NO_MATCH below; it throws if more than one is found.
            var validationResultOperation = findOperationVisitor.Results.SingleOrDefault();

            var result = new PaymentValidationContainerResult();

            if (validationResultOperation != null)
            {
                result.Status = validationResultOperation.Status;

                // Handle error status
                if (validationResultOperation.Status == PaymentIdentificationStatus.ERROR)
                {
                    // An ERROR status always yields a non-null message and discards any reasons.
                    result.ErrorMessage = validationResultOperation.ErrorMessage ?? "An error occurred during payment validation processing.";
                    result.Reasons = new List<VALNEVIK.Huxley.ApplicationServices.Container.API.IPaymentIdentificationReason>();
                }
                else
                {
                    // Other statuses pass the operation's reasons through and clear the message.
                    result.Reasons = validationResultOperation.Reasons;
                    result.ErrorMessage = null;
                }
            }
            else
            {
                // Default to NO_MATCH if no result found
                result.Status = PaymentIdentificationStatus.NO_MATCH;
                result.Reasons = new List<VALNEVIK.Huxley.ApplicationServices.Container.API.IPaymentIdentificationReason>();
                result.ErrorMessage = null;
            }

            return result;
        }

        protected override IPaymentValidationContainerResult MapBusinessEntityToResult(
            IPaymentIdentificationContainer container, 
            IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            // Return null as the result mapping is handled in ProcessBusinessOperationTree
            return null;
        }
    }
}
