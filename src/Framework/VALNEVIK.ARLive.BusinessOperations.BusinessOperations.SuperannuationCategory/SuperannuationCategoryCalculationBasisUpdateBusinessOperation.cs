/*
 * Sets the calculation basis of one payroll category. When its database operations are enumerated,
 * it loads the category's row by PayrollCategoryId, changes CalculationBasis and yields one save
 * of that row.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessOperationProcessor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.BusinessOperations.BusinessOperations.SuperannuationCategory
{
    public class SuperannuationCategoryCalculationBasisUpdateBusinessOperation : IMapsToDatabaseOperations
    {
        public SuperannuationCategoryCalculationBasisUpdateBusinessOperation(int payrollCategoryId, decimal calculationBasis)
        {
            this.PayrollCategoryId = payrollCategoryId;
            this.CalculationBasis = calculationBasis;
        }

        public int PayrollCategoryId { get; }

        public decimal CalculationBasis { get; }

        public IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext)
        {
            // Because this method is an iterator, the lookup runs only when the result is
            // enumerated. Single throws if no category, or more than one, has the id.
            var category = executionContext.Connection.Table<PayrollCategoryEntity>().Single(c => c.RecordId == this.PayrollCategoryId);
            // Other columns keep the values just loaded, so only the calculation basis changes in
            // the save.
            category.CalculationBasis = this.CalculationBasis;
            yield return new SaveEntityOperation<PayrollCategoryEntity>(category);
        }
    }
}
