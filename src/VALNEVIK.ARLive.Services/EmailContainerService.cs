/*
 * Sends one email message through the base container pipeline. The message is validated, and one
 * send-request operation is added to the operation tree. An extra visitor is also registered to
 * act on that operation. After the visitors run over the tree, the result is read from the one
 * send-response operation found there, or is null when there is none. Building the tree requires
 * the execution context's licence to carry a data file GUID.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.Linq;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class EmailContainerService : ContainerService<IEmailContainer, IEmailContainerResult>, IEmailContainerService
    {
        /// <summary>
        /// Keeps the list from the base class and appends one more factory; each time the factory
        /// is invoked it creates a new SendEmailOperationVisitor.
        /// </summary>
        public override IList<System.Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new SendEmailOperationVisitor());

            return visitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
                                                                               IEmailContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            // The request operation takes DataFileGuid.Value, so the licence and its GUID must
            // both be present; without this check, .Value would throw InvalidOperationException
            // with no message about the licence.
            if (executionContext.Licence == null || !executionContext.Licence.DataFileGuid.HasValue)
            {
                throw new HuxleyApplicationException("Cannot find Licence.DataFileGuid when used by Popeye");
            }

            businessOperationTree.AddChild(new SendEmailRequestBusinessOperation(executionContext.Configuration,
                                                                                 container,
                                                                                 executionContext.Licence.DataFileGuid.Value,
                                                                                 executionContext.Licence.ProductVersion));
            return businessOperationTree;
        }

        /// <summary>
        /// No check is made at container level; the message content is checked in
        /// ValidateBusinessOperations.
        /// </summary>
        protected override bool ValidateContainer(IEmailContainer container)
        {
            return true;
        }

        protected override IEmailContainerResult ValidateBusinessOperations(IScopedDictionary context,
                                                                            IEmailContainer container)
        {
            var emailMessageValidators = new EmailMessageValidator();

            // The results go to EmailContainerResult, which drops AllOk entries, so an empty
            // ValidationResults means that no problem was reported.
            var validatorResults = emailMessageValidators.ValidateAggregate(context, container.EmailMessage);
            return new EmailContainerResult(validatorResults);
        }

        protected override IEmailContainerResult MapBusinessEntityToResult(IEmailContainer container,
                                                                           IScopedDictionary entity,
                                                                           API.IExecutionContext executionContext)
        {
            // Returns an empty result, with no validation results, IsAccepted false and MessageUid
            // null; ProcessBusinessOperationTree supplies the result that carries the send
            // outcome.
            return new EmailContainerResult();
        }

        public override IEmailContainerResult ProcessBusinessOperationTree(IEmailContainer container,
                                                                           API.IExecutionContext executionContext,
                                                                           Tree<IBusinessOperation> businessOperationTree)
        {
            // Visitors are applied before the search, so any response operation they add to the
            // tree is found below.
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            var findBusinessOperationVisitor =
                    new FindBusinessOperationVisitor<SendEmailResponseViaPopeyeBusinessOperation,
                            SendEmailResponseViaPopeyeBusinessOperation>(c => c);
            businessOperationTree.Apply(findBusinessOperationVisitor);
            // SingleOrDefault gives null when no response operation exists and throws
            // InvalidOperationException when more than one is found.
            var sendEmailResponseOperation = findBusinessOperationVisitor.Results.SingleOrDefault();

            if (sendEmailResponseOperation != null)
            {
                return sendEmailResponseOperation.ContainerResult;
            }
            else
            {
                // When no response operation was produced, callers receive null rather than an
                // empty result.
                return null;
            }
        }
    }
}
