/*
 * Maps a send-pay-event operation and payroll employee details to the gateway's payload types.
 * Both methods are generic over a type with a parameterless constructor, so one mapping fills any
 * StpPayload or StpEmployee subtype. The caller then sets the fields of the subtype.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper
{
    /// <summary>Maps the company file's payroll data to the parts of the gateway's payloads.</summary>
    public class StpPayloadMapper
    {
        /// <summary>A payload with the operation's business, its payer and contact details, and the payroll categories.</summary>
        public T MapPayload<T>(SendPayEventBusinessOperation operation, IEnumerable<IPayrollCategoryProjection> payrollCategories) where T : StpPayload, new()
        {
            // Company and contact details may be null; the ?. reads then leave the matching
            // employer fields null instead of throwing.
            var company = operation.CompanyDetails;
            var contact = operation.CompanyContactDetails;
            // The address is built only when the company has an address line, so a suburb, state
            // or postcode without one is not sent. Each given category becomes one
            // StpPayrollCategory, with its Type written as the enum name, and the list is
            // materialised at once.
            return new T
            {
                BusinessId = operation.CompanyFileId,
                IsOnlineProduct = operation.IsOnlineProduct,
                Version = operation.Version,
                Region = operation.Region,
                IsStpPhase2 = operation.IsStpPhase2,
                EmployerDetails = new EmployerDetails
                {
                    Abn = company?.Abn,
                    BusinessName = company?.CompanyName,
                    Address = company?.Address == null
                        ? null
                        : new StpPayload.Address { Line1 = company.Address, Suburb = company.Suburb, State = company.State, Postcode = company.Postcode },
                    ContactName = contact?.ContactName,
                    ContactPhone = contact?.ContactPhone,
                    ContactEmail = contact?.ContactEmail
                },
                PayrollCategories = payrollCategories.Select(c => new StpPayrollCategory
                {
                    Id = c.Id,
                    Name = c.Name,
                    Type = c.Type.ToString(),
                    AtoReportingCategory = c.AtoReportingCategory
                }).ToList()
            };
        }

        /// <summary>
        /// Copies the employee's identity, tax file number and employment dates only; amounts are
        /// left to the caller. A null employee throws NullReferenceException.
        /// </summary>
        public T MapEmployee<T>(IEmployeePayrollDetailProjection employee) where T : StpEmployee, new()
        {
            return new T
            {
                EmployeeId = employee.EmployeeId,
                Name = employee.EmployeeName,
                TaxFileNumber = employee.TaxFileNumber,
                DateOfBirth = employee.DateOfBirth,
                StartDate = employee.StartDate,
                TerminationDate = employee.TerminationDate
            };
        }
    }
}
