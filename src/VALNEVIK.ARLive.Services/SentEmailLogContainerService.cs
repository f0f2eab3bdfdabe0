/*
 * Fetches the log of sent emails for the licence's data file through the business operation tree.
 * BuildBusinessOperationTree adds a single GetSentEmailsLogBusinessOperation built from the
 * configuration and the licence's DataFileGuid, and fails early when no licence or GUID is
 * present. ProcessBusinessOperationTree then applies the visitors, including the added
 * SendEmailOperationVisitor. It returns the ContainerResult of the
 * GetEmailLogViaPopeyeBusinessOperation found in the tree. Validation and mapping contribute only
 * empty results.
 */
namespace VALNEVIK.ARLive.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.ARLive.API;
    using VALNEVIK.ARLive.API.Container.Services;
    using VALNEVIK.ARLive.API.Container.Services.Base;
    using VALNEVIK.ARLive.API.Database.EntityImplementationsADStd;
    using VALNEVIK.ARLive.API.DatabaseOperations;
    using VALNEVIK.ARLive.API.Events;
    using VALNEVIK.ARLive.API.Operations.BusinessOperations;
    using VALNEVIK.ARLive.API.Projections;
    using VALNEVIK.ARLive.API.Projections.Base;
    using VALNEVIK.ARLive.API.Sets;
    using VALNEVIK.ARLive.API.Utilities;
    using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.System;
    using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
    using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
    using VALNEVIK.ARLive.BusinessOperations;
    using VALNEVIK.ARLive.BusinessOperations.DatabaseOperations;
    using VALNEVIK.ARLive.BusinessOperations.DatabaseOperations.Base;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.Interface;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.LabelPrinter;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.SendEmail;
    using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.ARLive.PayrollEngine;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperationFilters;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperationFilters.LLBLGen;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperations;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperations.LLBLGen;
    using VALNEVIK.ARLive.QueryRepository.Repositories;
    using VALNEVIK.ARLive.QueryRepository.Utilities;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.Core.Configuration;
    using VALNEVIK.Huxley.API.Core.Utilities;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Database.EntityImplementationsADStd;
    using VALNEVIK.Huxley.API.Operations;
    using VALNEVIK.Huxley.API.Operations.BusinessOperations;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.Domain.API;
    using VALNEVIK.Huxley.Services.API;
    using VALNEVIK.Huxley.Services.API.Events;
    using VALNEVIK.Huxley.Services.API.IAPI;
    using VALNEVIK.Huxley.Services.API.Sets;
    using VALNEVIK.Huxley.Services.API.Utilities;
    using VALNEVIK.Huxley.Utilities.API;
    using VALNEVIK.Huxley.Utilities.Core;
    using VALNEVIK.Trinity.SDK;
    using SD.LLBLGen.Pro.ORMSupportClasses;

    #endregion Using Directives

    public class SentEmailLogContainerService
        : ContainerService<ISentEmailLogContainer, ISentEmailLogContainerResult>,
          ISentEmailLogContainerService,
          IContainerService<ISentEmailLogContainer, ISentEmailLogContainerResult>
    {
        #region Abstract Method Implementation

        /// <summary>
        /// Extends the base visitor list with a factory, so a new SendEmailOperationVisitor is
        /// created each time the factory is invoked rather than one instance being shared.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<Func<IVisitor<IBusinessOperation>>> visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new SendEmailOperationVisitor());
            return visitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
                                                                               ISentEmailLogContainer container)
        {
            IExecutionContext executionContext = businessOperationTree.GetExecutionContext();

            // Both the licence and its DataFileGuid are required. Without this check, a null
            // Licence would fail on member access, and a missing GUID would be passed on as an
            // empty string by ToString.
            if (executionContext.Licence == null || !executionContext.Licence.DataFileGuid.HasValue)
            {
                throw new HuxleyApplicationException("Cannot find Licence.DataFileGuid when used by Popeye");
            }

            // DataFileGuid is a nullable Guid. Because HasValue was checked above, ToString gives
            // the GUID text here.
            businessOperationTree.AddChild(new GetSentEmailsLogBusinessOperation(executionContext.Configuration, executionContext.Licence.DataFileGuid.ToString(), container));
            // no required entity set descriptors
            // no required business entity set descriptors
            
            return businessOperationTree;
        }

        protected override bool ValidateContainer(ISentEmailLogContainer container)
        {
            return true;
        }

        protected override ISentEmailLogContainerResult ValidateBusinessOperations(IScopedDictionary context,
                                                                                            ISentEmailLogContainer container)
        {
            // No validation runs for this container, so the result always has no validation
            // results and no projections.
            return new SentEmailLogContainerResult();
        }

        protected override ISentEmailLogContainerResult MapBusinessEntityToResult(ISentEmailLogContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // Carries no projections. The email log reaches callers through
            // ProcessBusinessOperationTree instead.
            return new SentEmailLogContainerResult();
        }
        /// <summary>
        /// Replaces the base processing without calling it. The visitors are applied, and the
        /// result is then taken straight from the operation found in the tree.
        /// </summary>
        public override ISentEmailLogContainerResult ProcessBusinessOperationTree(
            ISentEmailLogContainer container
            , IExecutionContext executionContext
            , Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = this.ApplyBusinessOperationVisitors(businessOperationTree);
            // The search runs after the visitors so it also sees any operation they added to the
            // tree. The identity selector returns each matching operation as it is found.
            var findEmailLogVisitor = new FindBusinessOperationVisitor<GetEmailLogViaPopeyeBusinessOperation, GetEmailLogViaPopeyeBusinessOperation>(a => a);
            businessOperationTree.Apply(findEmailLogVisitor);
            // SingleOrDefault throws if more than one such operation is found and gives null when
            // there is none.
            GetEmailLogViaPopeyeBusinessOperation businessOperation = findEmailLogVisitor.Results.SingleOrDefault();
            if (businessOperation != null)
            {
                return businessOperation.ContainerResult;
            }

            // Without a matching operation the caller receives null, not an empty
            // SentEmailLogContainerResult.
            return null;
        }

        #endregion
    }
}
