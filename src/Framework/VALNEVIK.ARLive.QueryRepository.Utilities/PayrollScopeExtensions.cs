/*
 * Provides typed getters for payroll data held in a scoped dictionary. Most getters go through
 * Get, which tries a list of keys in order. Get returns the value under the first key that holds a
 * non-null value, or default(T) when no key does. Two boolean getters fall back to a company
 * property, read through CompanyPropertyQueryRepository with the execution context held by the
 * scope, when the scope gives no answer. ToDictionaryAsEmployeeId rekeys details by employee id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.QueryRepository.Utilities
{
    /// <summary>The payroll values of a scope: services store the same data under different keys; a getter reads the first key held.</summary>
    public static class PayrollScopeExtensions
    {
        /// <summary>By detail id: the keys of the services that keep the details by employee under EmployeePayrollDetails come first.</summary>
        public static IDictionary<int, IEmployeePayrollDetailProjection> GetEmployeePayrollDetails(this IScopedDictionary scope)
        {
            // When none of the five keys holds a value, the result is null rather than an empty
            // dictionary.
            return Get<IDictionary<int, IEmployeePayrollDetailProjection>>(scope, ScopedValues.PayrollYearEmployeePayrollDetails,
                ScopedValues.EmployeePayrollDetailsForPayRun, ScopedValues.EmployeePayrollDetailCollectionFactory, ScopedValues.EmployeePayrollDetailProjections,
                ScopedValues.EmployeePayrollDetails);
        }

        public static IDictionary<int, IEmployeePayrollDetailProjection> GetEmployeePayrollDetailsByEmployeeId(this IScopedDictionary scope)
        {
            // Null when none of these four keys is set; a dictionary keyed by detail id can be
            // rekeyed with ToDictionaryAsEmployeeId instead.
            return Get<IDictionary<int, IEmployeePayrollDetailProjection>>(scope, ScopedValues.EmployeePayrollDetailsByEmployeeId,
                ScopedValues.EmployeePayrollDetailByEmployeeId, ScopedValues.EmployeePayrollDetailsDictionary, ScopedValues.EmployeePayrollDetailsAsDictionaryOfEmployeeId);
        }

        public static IPayrollSettingsProjection GetPayrollSettings(this IScopedDictionary scope)
        {
            // When both keys are set, PayrollSettings wins because it is tried first.
            return Get<IPayrollSettingsProjection>(scope, ScopedValues.PayrollSettings, ScopedValues.PayrollSettingsProjection);
        }

        public static IDictionary<int, ITaxTableProjection> GetTaxTables(this IScopedDictionary scope)
        {
            // TaxTables takes precedence over TaxTableProjection; null when neither is set.
            return Get<IDictionary<int, ITaxTableProjection>>(scope, ScopedValues.TaxTables, ScopedValues.TaxTableProjection);
        }

        public static IDictionary<int, IPayrollCategoryProjection> GetPayrollCategories(this IScopedDictionary scope)
        {
            return Get<IDictionary<int, IPayrollCategoryProjection>>(scope, ScopedValues.PayrollCategories, ScopedValues.PayrollCategoryProjection);
        }

        public static IList<IEmployeePayrollCategoryRegistersProjection> GetEmployeePayrollCategoryRegisters(this IScopedDictionary scope)
        {
            // A missing list gives null, so callers that iterate the result must check it first.
            return Get<IList<IEmployeePayrollCategoryRegistersProjection>>(scope, ScopedValues.EmployeePayrollCategoryRegisters,
                ScopedValues.EmployeePayrollCategoryRegistersProjection);
        }

        /// <summary>
        /// This reads the scope only; the repository method of the same name queries the database
        /// instead.
        /// </summary>
        public static IUserPreferencesProjection GetCurrentUserPreferences(this IScopedDictionary scope)
        {
            return Get<IUserPreferencesProjection>(scope, ScopedValues.UserPreferences, ScopedValues.UserPreferencesProjection);
        }

        public static IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> GetEmployeePayrollDetailsEntitlementAccrual(this IScopedDictionary scope)
        {
            return Get<IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection>>(scope, ScopedValues.EmployeePayrollDetailsEntitlementAccrual,
                ScopedValues.EmployeePayrollDetailsEntitlementAccrualProjection);
        }

        public static IDictionary<int, ILinkedPayrollCategoryMapProjection> GetLinkedIPayrollCategoryMap(this IScopedDictionary scope)
        {
            return Get<IDictionary<int, ILinkedPayrollCategoryMapProjection>>(scope, ScopedValues.LinkedPayrollCategoryMap, ScopedValues.LinkedPayrollCategoryMapProjection);
        }

        public static ICompanyPreferencesProjection GetCompanyPreferences(this IScopedDictionary scope)
        {
            return Get<ICompanyPreferencesProjection>(scope, ScopedValues.CompanyPreferencesProjection);
        }

        public static StpPhaseStatus? GetStpPhaseStatus(this IScopedDictionary scope)
        {
            // The result is nullable so that null can mean no phase is in scope, which is what
            // lets GetIsStpPhase2 fall back to the company file.
            return Get<StpPhaseStatus?>(scope, ScopedValues.StpPhaseStatus);
        }

        public static ILicenceProjection GetLicence(this IScopedDictionary scope)
        {
            return Get<ILicenceProjection>(scope, ScopedValues.Licence);
        }

        public static bool GetIsSuperContributionsCapEnabled(this IScopedDictionary scope)
        {
            // A missing key gives false, because default(bool) is false.
            return Get<bool>(scope, ScopedValues.IsSuperContributionsCapEnabled);
        }

        /// <summary>Whether the 2022 superannuation guarantee migration has been done: by the value in scope, else by the company file's MigratingSuperannuationGuarantee2022 property.</summary>
        public static bool GetIsMigratingSuperGuarantee2022(this IScopedDictionary scope)
        {
            // Reading the value as bool? lets an absent key give null so that ?? falls through to
            // the company property. A stored false stops the fallback: false in scope returns
            // false with no database read, while an empty scope triggers the property lookup.
            return Get<bool?>(scope, ScopedValues.IsMigratingSuperGuarantee2022, ScopedValues.MigratingSuperannuationGuarantee2022)
                ?? IsCompanyPropertyTrue(scope, KnownCompanyProperty.MigratingSuperannuationGuarantee2022);
        }

        public static IPayRun GetPayRun(this IScopedDictionary scope)
        {
            return Get<IPayRun>(scope, ScopedValues.PayRun);
        }

        public static IDictionary<int, IEmployeePayrollDetailProjection> ToDictionaryAsEmployeeId(this IDictionary<int, IEmployeePayrollDetailProjection> details)
        {
            // The values are the same projection objects, now keyed by EmployeeId; ToDictionary
            // throws if two details share an EmployeeId.
            return details.Values.ToDictionary(d => d.EmployeeId);
        }

        public static IList<Huxley.API.Entities.PayrollAU.IEmployeePayEvent> GetEmployeePayEvents(this IScopedDictionary scope)
        {
            return Get<IList<Huxley.API.Entities.PayrollAU.IEmployeePayEvent>>(scope, ScopedValues.EmployeePayEvents);
        }

        public static IPaymentSummaryCompanyDetailsProjection GetPaymentSummaryCompanyDetailsProjection(this IScopedDictionary scope)
        {
            return Get<IPaymentSummaryCompanyDetailsProjection>(scope, ScopedValues.PaymentSummaryCompanyDetailsProjection);
        }

        public static IPaymentSummaryCompanyContactDetailsProjection GetPaymentSummaryCompanyContactDetailsProjection(this IScopedDictionary scope)
        {
            return Get<IPaymentSummaryCompanyContactDetailsProjection>(scope, ScopedValues.PaymentSummaryCompanyContactDetailsProjection);
        }

        /// <summary>Whether the business reports in STP phase 2: by the phase in scope, else by the company file's StpPhase2Parameters property.</summary>
        public static bool GetIsStpPhase2(this IScopedDictionary scope)
        {
            // Only the StpPhaseStatus key counts here.
            var status = scope.GetStpPhaseStatus();
            if (status.HasValue)
            {
                // Any stored status other than Phase2 returns false without consulting the company
                // file.
                return status == StpPhaseStatus.Phase2;
            }

            return IsCompanyPropertyTrue(scope, KnownCompanyProperty.StpPhase2Parameters);
        }

        private static bool IsCompanyPropertyTrue(IScopedDictionary scope, KnownCompanyProperty property)
        {
            // The connection used for the lookup comes from the execution context stored in the
            // scope.
            var executionContext = Huxley.Utilities.Core.ExecutionContextExtensions.GetExecutionContext(scope);
            // The property is found by the string that GetEnumDescription gives for the enum
            // member.
            var name = Huxley.API.Extensions.EnumExtensions.GetEnumDescription(property);
            // The result is true when any returned property's Value equals bool.TrueString
            // ("True"). The string comparison is ordinal and case-sensitive, so a lower-case
            // "true" counts as false, and no matching property also gives false.
            return new Repositories.CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, name).Values.Any(p => p.Value == bool.TrueString);
        }

        private static T Get<T>(IScopedDictionary scope, params ScopedValues[] keys)
        {
            // Keys are tried in the order the caller passes them, so earlier keys take precedence.
            foreach (var key in keys)
            {
                // The probe reads the value as object, so a non-null value of any stored type
                // passes the check before the typed read.
                if (scope.GetScopedValue<ScopedValues, object>(key, false) != null)
                {
                    // Once a key holds a non-null value, the search ends and later keys are not
                    // tried.
                    return scope.GetScopedValue<ScopedValues, T>(key);
                }
            }

            // default(T) is null for references and nullables, and false for bool.
            return default(T);
        }

        /// <summary>The superannuation liabilities by pay line that a pay super event may pay: the unpaid ones, or a reversal's reversed event's.</summary>
        public static IDictionary<int, IPaySuperSummaryProjection> GetPaySuperSummaries(this IScopedDictionary scope)
        {
            // IPaySuperSummaryProjectionCollection is preferred over the other two keys when
            // several are set; the result is null when none is.
            return Get<IDictionary<int, IPaySuperSummaryProjection>>(scope, ScopedValues.IPaySuperSummaryProjectionCollection,
                ScopedValues.PaySuperSummaryEmployeePaymentLineIdDictionaryLazy, ScopedValues.PaySuperSummaries);
        }
    }
}
