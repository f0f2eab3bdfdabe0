/*
 * Each factory only names, through ForEntityName, the entity class it is for, as a fixed string.
 */
namespace VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses
{
    public class BusinessEventEntityFactory
    {
        public string ForEntityName
        {
            get { return "BusinessEventEntity"; }
        }
    }

    public class ProfitSplitEntityFactory
    {
        public string ForEntityName
        {
            get { return "ProfitSplitEntity"; }
        }
    }

    public class SuperannuationFundEntityFactory
    {
        public string ForEntityName
        {
            get { return "SuperannuationFundEntity"; }
        }
    }
}
