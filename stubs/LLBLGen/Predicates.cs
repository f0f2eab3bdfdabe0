// Stand-in for the LLBLGen Pro runtime (SD.LLBLGen.Pro.ORMSupportClasses): the filters that the code builds, evaluated on in-memory rows.
namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    public interface IPredicate
    {
        bool Matches(IEntity2 entity);
    }

    public interface IRelationPredicateBucket
    {
        IPredicate PredicateExpression { get; }
    }

    public class RelationPredicateBucket : IRelationPredicateBucket
    {
        public RelationPredicateBucket(IPredicate filter)
        {
            this.PredicateExpression = filter;
        }

        public IPredicate PredicateExpression { get; }
    }

    /// <summary>field = value.</summary>
    public class FieldCompareValuePredicate : IPredicate
    {
        private readonly string fieldName;
        private readonly object value;

        /// <summary>
        /// LLBLGen's own constructor takes an entity field and a ComparisonOperator; this stub
        /// takes a property name and tests only equality, by reflection.
        /// </summary>
        public FieldCompareValuePredicate(string fieldName, object value)
        {
            this.fieldName = fieldName;
            this.value = value;
        }

        public bool Matches(IEntity2 entity)
        {
            return Equals(entity.GetType().GetProperty(this.fieldName).GetValue(entity), this.value);
        }
    }
}
