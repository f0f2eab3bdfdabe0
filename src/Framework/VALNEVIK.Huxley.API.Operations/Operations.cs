namespace VALNEVIK.Huxley.API.Operations
{
    /// <summary>A node of the business operation tree.</summary>
    public interface IBusinessOperation
    {
    }

    /// <summary>A node of the database operation tree, executed by LLBLGenOperationMappingVisitor.</summary>
    public interface IDatabaseCommandOperation
    {
    }
}
