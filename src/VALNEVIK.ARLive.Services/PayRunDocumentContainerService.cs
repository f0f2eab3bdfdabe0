/*
 * Builds, deletes and loads the pay run document through the generic container-service pipeline.
 * When a document is built, the new business-operation tree gets default payroll setup for the
 * container's payment date. Then one document, filled from the container's pay run data, is
 * inserted through PayRunDocumentService. Container checks, validation and result mapping all
 * return fixed results, so this path never reports validation messages. DeletePayRunDocument and
 * LoadPayRunDocument build their own trees outside the pipeline. Delete runs its tree inside a
 * transaction scope, while load registers a lazy projection and reads the one document back
 * through a visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.DTO;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.ARLive.API.Data;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.DTO.TimesheetData;
using VALNEVIK.Huxley.API.Entities.AU;
using VALNEVIK.Huxley.API.Fields;
using VALNEVIK.ARLive.API.Payroll;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Framework.Utilities;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen.Visitor;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.Utilities.API;
using ChangeType = VALNEVIK.Huxley.API.Entities.ChangeType;

namespace VALNEVIK.ARLive.Services
{
	public class PayRunDocumentContainerService : ContainerService<IPayRunContainer, IPayRunDocumentContainerResult>, IPayRunDocumentContainerService
	{
		public const string ScopeKeyPayRunDocument = "PayRunDocument";

		protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IPayRunContainer container)
		{
			// The base tree is built first; the payroll defaults are then layered on using the
			// container's payment date.
			return base.InitializeNewBusinessOperationTree(executionContext, container).InitializeDefaultPayrollOperationTree(executionContext, container.PayRunParameters.PaymentDate);
		}

		protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IPayRunContainer container)
		{
			var service = new PayRunDocumentService();
			// The fresh document copies the container's pay run data by reference. InsertItem adds
			// its insert operation to the same tree that is handed back to the pipeline.
			var payRunDocument = ARLiveDynamicType<IPayRunDocument>.NewInstance();
			payRunDocument.PayRunParameters = container.PayRunParameters;
			payRunDocument.PayRun = container.PayRun;
			payRunDocument.EmployeePaymentTemplates = container.EmployeePaymentTemplates;
			payRunDocument.UnprocessedTimesheetSelections = container.UnprocessedTimesheetSelections;
			payRunDocument.ReferenceDataContainer = container.ReferenceDataContainer;
			payRunDocument.PayRunUIOnlyData = container.PayRunUIOnlyData;
			service.InsertItem(businessOperationTree, payRunDocument);

			return businessOperationTree;
		}

		/// <summary>
		/// Always true, so no container is rejected before its tree is built.
		/// </summary>
		protected override bool ValidateContainer(IPayRunContainer container)
		{
			return true;
		}

		protected override IPayRunDocumentContainerResult ValidateBusinessOperations(IScopedDictionary context, IPayRunContainer container)
		{
			// Ignores the context and returns a result whose ValidationResults is empty.
			return new PayRunDocumentContainerResult();
		}

		protected override IPayRunDocumentContainerResult MapBusinessEntityToResult(IPayRunContainer container, IScopedDictionary entity, IExecutionContext executionContext)
		{
			// Nothing is read from the processed tree, so callers get only an empty validation
			// list.
			return new PayRunDocumentContainerResult();
		}

		public void DeletePayRunDocument(IExecutionContext executionContext)
		{
			using (var transactionScope = new HuxleyTransactionScope(executionContext.Connection))
			{
				var operationTree =
					new Tree<IBusinessOperation>(new RootBusinessOperation()).InitializeDefaultOperationTree(executionContext)
						.InitializeDefaultPayrollOperationTree(executionContext);
				operationTree = new PayRunDocumentService().DeletePayRunDocument(operationTree);
				// There is no container for a delete, so null is passed. Complete is reached only
				// if processing returns without throwing.
				ProcessBusinessOperationTree(null, executionContext, operationTree);
				transactionScope.Complete();
			}
		}

		public IPayRunDocument LoadPayRunDocument(IExecutionContext executionContext)
		{
			var operationTree = new Tree<IBusinessOperation>(new RootBusinessOperation()).InitializeDefaultOperationTree(executionContext)
				.InitializeDefaultPayrollOperationTree(executionContext);

			// The Lazy defers the repository query until an operation actually reads the
			// projection.
			operationTree.SetScopedValue<string, IPayRunDocumentProjection>(
				"PayRunDocumentProjection",
				new Lazy<IPayRunDocumentProjection>(() => new PayRunDocumentQueryRepository().GetAll(executionContext)));

			operationTree = new PayRunDocumentService().LoadPayRunDocument(operationTree);

			// The visitor collects the document from each PayRunDocumentOperation. SingleOrDefault
			// returns null when none is found and throws if more than one is.
			return operationTree
				.Apply(new FindBusinessOperationVisitor<PayRunDocumentOperation, IPayRunDocument>(a => a.Instance), a => a.Results)
				.SingleOrDefault();
		}

		#region IContainerResult

		private class PayRunDocumentContainerResult : IPayRunDocumentContainerResult
		{
			public PayRunDocumentContainerResult()
			{
				// Starts with an empty sequence so callers can enumerate without a null check.
				ValidationResults = Enumerable.Empty<IValidationResult>();
			}

			public IEnumerable<IValidationResult> ValidationResults { get; set; }
		}


		#endregion
	}
}
