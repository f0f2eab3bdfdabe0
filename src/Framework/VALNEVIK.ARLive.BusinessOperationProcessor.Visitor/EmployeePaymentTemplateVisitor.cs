/*
 * Collects the Template of every EmployeePaymentTemplateOperation in the tree through the generic
 * find visitor, and exposes the results as a list.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    public class EmployeePaymentTemplateVisitor : FindBusinessOperationVisitor<EmployeePaymentTemplateOperation, IEmployeePaymentTemplate>
    {
        public EmployeePaymentTemplateVisitor() : base(o => o.Template)
        {
        }

        public IList<IEmployeePaymentTemplate> EmployeePaymentTemplates
        {
            // A new list is built on each read, so adding to or removing from it does not change
            // the collected results.
            get { return new List<IEmployeePaymentTemplate>(this.Results); }
        }
    }
}
