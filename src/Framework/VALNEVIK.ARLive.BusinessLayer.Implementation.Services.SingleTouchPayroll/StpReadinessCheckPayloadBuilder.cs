/*
 * Fills the shared payload fields through the mapper from the operation and its payroll
 * categories. It then adds the phase 2 transition flag and one employee for each payroll detail.
 */
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
using VALNEVIK.ARLive.BusinessOperations;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    public class StpReadinessCheckPayloadBuilder : IStpReadinessCheckPayloadBuilder
    {
        private readonly StpPayloadMapper mapper;

        public StpReadinessCheckPayloadBuilder(StpPayloadMapper mapper)
        {
            this.mapper = mapper;
        }

        public StpReadinessCheckPayload Build(StpReadinessCheckBusinessOperation operation)
        {
            var payload = this.mapper.MapPayload<StpReadinessCheckPayload>(operation, operation.PayrollCategories.Values);
            payload.IsTransitioningToPhase2 = operation.IsTransitioningToPhase2;
            // This list replaces the empty default. The employees follow the order of the details
            // dictionary's values.
            payload.Employees = operation.EmployeePayrollDetails.Values.Select(this.mapper.MapEmployee<StpEmployee>).ToList();
            return payload;
        }
    }
}
