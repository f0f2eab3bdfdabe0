using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class RegisterEmployeesWithSuperService
    {
        /// <summary>An employee that the file has not registered with the super portal is to be registered; anyone else needs nothing.</summary>
        public EmployeeRegistrationSyncOutcome GetOutcome(IPaySuperEmployeeRegistrationProjection employee)
        {
            return employee != null && employee.LiveCardRegistrationProjection == null
                ? EmployeeRegistrationSyncOutcome.Registered
                : EmployeeRegistrationSyncOutcome.NotRequired;
        }

        /// <summary>Adds the registration of those of the employees who are to be registered.</summary>
        public Tree<IBusinessOperation> GetRegisterEmployeeBusinessOperation(Tree<IBusinessOperation> tree, List<IPaySuperEmployeeRegistrationProjection> employees,
            string liveSuperApiUrl, string applicationVersion, Guid? dataFileGuid, string authenticationToken)
        {
            tree.AddChild(new RegisterEmployeesWithSuperBusinessOperation(
                employees.Where(e => this.GetOutcome(e) == EmployeeRegistrationSyncOutcome.Registered).ToList(),
                liveSuperApiUrl, applicationVersion, authenticationToken, dataFileGuid));
            return tree;
        }
    }
}
