/*
 * Declares a Single Touch Payroll pay run against a remote service in two phases. Before any
 * operation is built, it checks over HTTP that the business is registered and then that the user
 * is an authorised declarer, returning the errors of the first check that fails. The operation
 * tree then gets one DeclareStpPayRunBusinessOperation. Its declaration URL is built from the base
 * of the configured pay event status URL, the data file GUID and the pay run id. After the
 * visitors run, that operation's validation results become the container result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.DataModel;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.DataTransferObjects.Generated;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.ReportModelsLib;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container.API.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Core.Validation.Exceptions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.UserPreferences;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.Core.Validation;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.Services
{
    public class DeclareStpPayRunContainerService : ContainerService<VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer, IDeclareStpPayRunContainerResult>
    {
        /// <summary>
        /// Both validation methods call this factory afresh, so the default creates a new
        /// SingleTouchPayrollService for every HTTP check, and assigning another factory changes
        /// the service both checks use.
        /// </summary>
        public Func<ISingleTouchPayrollService> SingleTouchPayrollServiceFactory { get; set; } = () => new SingleTouchPayrollService();

        public override IList<Func<VALNEVIK.Huxley.Utilities.API.IVisitor<VALNEVIK.Huxley.API.Operations.IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new DeclareStpPayRunOperationVisitor());
            return visitors;
        }

        protected override bool ValidateContainer(VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer container)
        {
            // No local checks are made on the container; all validation happens in
            // ValidateBusinessOperations through the remote calls.
            return true;
        }

        protected override IDeclareStpPayRunContainerResult ValidateBusinessOperations(IScopedDictionary context, VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer container)
        {
            var executionContext = context.GetExecutionContext();
            // A missing data file GUID becomes Guid.Empty, so the URLs below carry an all-zero
            // GUID in the businesses segment rather than nothing.
            var globalId = executionContext.Licence.DataFileGuid ?? Guid.Empty;
            var httpTimeoutSeconds = executionContext.Configuration.HttpRequestTimeoutSeconds;
            var stpBaseUrl = GenerateStpBaseUrl(executionContext.Configuration.StpPayEventStatusUrl);

            // Registration is checked before user authorisation and returns early, so at most one
            // check's errors reach the result and the user endpoint is not called for an
            // unregistered business.
            var businessRegistrationErrors = ValidateBusinessRegistration(stpBaseUrl, globalId, container.AuthToken, httpTimeoutSeconds);
            if (businessRegistrationErrors.Any())
            {
                return new DeclareStpPayRunContainerResult(businessRegistrationErrors);
            }

            var userAuthorizationErrors = ValidateUserAuthorization(stpBaseUrl, globalId, container.AuthToken, httpTimeoutSeconds);
            if (userAuthorizationErrors.Any())
            {
                return new DeclareStpPayRunContainerResult(userAuthorizationErrors);
            }

            // Both checks returned empty lists, and a fresh dynamic instance is returned instead
            // of a DeclareStpPayRunContainerResult.
            return ARLiveDynamicType<IDeclareStpPayRunContainerResult>.NewInstance();
        }

        protected override IDeclareStpPayRunContainerResult MapBusinessEntityToResult(VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer container, IScopedDictionary context, VALNEVIK.ARLive.API.IExecutionContext executionContext)
        {
            // The mapped result carries no validation results; the declaration outcome is taken
            // from the operation in ProcessBusinessOperationTree.
            return new DeclareStpPayRunContainerResult(new List<IValidationResult>());
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            var globalId = executionContext.Licence.DataFileGuid ?? Guid.Empty;
            var stpBaseUrl = GenerateStpBaseUrl(executionContext.Configuration.StpPayEventStatusUrl);
            // Repeats the base URL derivation from ValidateBusinessOperations, so the declaration
            // targets the same base as the two checks.
            var declarationUrl = GenerateStpDeclarationUrl(stpBaseUrl, globalId, container.PayrunId);
            var operation = new DeclareStpPayRunBusinessOperation(globalId, container.PayrunId, container.AuthToken, container.DeclarerName, container.UserRole, declarationUrl, executionContext.Configuration.HttpRequestTimeoutSeconds);
            // Exactly one declaration operation is added, which ProcessBusinessOperationTree
            // relies on when it takes a single match.
            businessOperationTree.AddChild(operation);
            return businessOperationTree;
        }

        public override IDeclareStpPayRunContainerResult ProcessBusinessOperationTree(VALNEVIK.Huxley.ApplicationServices.Container.API.IDeclareStpPayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            // The selector a => a returns the matched operations themselves, so Results holds each
            // DeclareStpPayRunBusinessOperation found in the tree.
            var visitor = new FindBusinessOperationVisitor<DeclareStpPayRunBusinessOperation, DeclareStpPayRunBusinessOperation>(a => a);

            businessOperationTree.Apply(visitor);

            // SingleOrDefault gives null when no operation was found and throws when more than one
            // was found.
            var operation = visitor.Results.SingleOrDefault();

            // Returns null rather than an empty result when the tree had no declaration operation;
            // otherwise returns the operation's results without their NoError entries.
            return operation != null ? new DeclareStpPayRunContainerResult(operation.ValidationResults) : null;
        }

        private string GenerateStpDeclarationUrl(string stpBaseUrl, Guid? globalId, Guid? payrunId)
        {
            return $"{stpBaseUrl}/businesses/{globalId}/payruns/{payrunId}/declaration";
        }

        private string GenerateStpBusinessDetailsUrl(string stpBaseUrl, Guid? globalId)
        {
            return $"{stpBaseUrl}/businesses/{globalId}";
        }

        private string GenerateStpUserAuthorizationUrl(string stpBaseUrl, Guid? globalId)
        {
            return $"{stpBaseUrl}/businesses/{globalId}/users";
        }

        private string GenerateStpBaseUrl(string stpPayEventStatusUrl)
        {
            // Keeps only the text before the first /businesses/ segment: a configured value of
            // B/businesses/G/status yields B, and a value without that segment is returned whole.
            return stpPayEventStatusUrl.Split(new[] { "/businesses/" }, StringSplitOptions.None)[0];
        }

        /// <summary>
        /// Returns an empty list when the business is registered and otherwise one error; no
        /// exception escapes.
        /// </summary>
        private IEnumerable<IValidationResult> ValidateBusinessRegistration(string stpBaseUrl, Guid? globalId, string authToken, int timeoutSeconds)
        {
            var businessDetailsUrl = GenerateStpBusinessDetailsUrl(stpBaseUrl, globalId);
            try
            {
                var businessDetails = SingleTouchPayrollServiceFactory().GetBusinessDetails(businessDetailsUrl, authToken, timeoutSeconds, globalId);

                // A business returned without an STP phase is treated the same as one that was not
                // found.
                if (businessDetails == null || businessDetails.StpPhase == null)
                {
                    return Error(ValidationCodes.BusinessRegistrationNotFound);
                }
            }
            catch (RestClientException ex)
            {
                // Only a 404 counts as not registered; any other HTTP failure or other exception
                // is reported as a validation error instead.
                if (ex.StatusCode == (int)HttpStatusCode.NotFound)
                {
                    return Error(ValidationCodes.BusinessRegistrationNotFound);
                }
                return Error(ValidationCodes.BusinessRegistrationValidationError);
            }
            catch (Exception)
            {
                return Error(ValidationCodes.BusinessRegistrationValidationError);
            }
            return new List<IValidationResult>();
        }

        private IEnumerable<IValidationResult> ValidateUserAuthorization(string stpBaseUrl, Guid? globalId, string authToken, int timeoutSeconds)
        {
            var userUrl = GenerateStpUserAuthorizationUrl(stpBaseUrl, globalId);
            try
            {
                // A false answer and a 403 or 404 response both mean the user may not declare;
                // other failures yield UserAuthorizationError.
                if (!SingleTouchPayrollServiceFactory().ValidateUserIsAuthorizedDeclarer(userUrl, authToken, timeoutSeconds, globalId))
                {
                    return Error(ValidationCodes.UserAuthorizationValidationFailed);
                }
            }
            catch (RestClientException ex)
            {
                var statusCode = (HttpStatusCode)ex.StatusCode;
                if (statusCode == HttpStatusCode.Forbidden || statusCode == HttpStatusCode.NotFound)
                {
                    return Error(ValidationCodes.UserAuthorizationValidationFailed);
                }
                return Error(ValidationCodes.UserAuthorizationError);
            }
            catch (Exception)
            {
                return Error(ValidationCodes.UserAuthorizationError);
            }
            return new List<IValidationResult>();
        }

        /// <summary>
        /// Wraps a code into a one-element list with Error severity, leaving business object,
        /// property name and parameters unset.
        /// </summary>
        private static IEnumerable<IValidationResult> Error(ValidationCodes code)
        {
            return new List<IValidationResult> { new ValidationResult { Code = code, Severity = VALNEVIK.Huxley.API.Core.Validation.Severity.Error } };
        }

        /// <summary>
        /// Plain settable implementation of IValidationResult that Error uses to build the results
        /// of this service.
        /// </summary>
        [Serializable]
        public class ValidationResult : IValidationResult
        {
            public Severity Severity { get; set; }

            public object BusinessObject { get; set; }

            public string PropertyName { get; set; }

            public ValidationCodes Code { get; set; }

            public object[] Parameters { get; set; }
        }
    }
}
