namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>The previous-financial-year marking for a tree that saves many business events at once.</summary>
    public class BulkPreviousFinancialYearVisitor : PreviousFinancialYearVisitor
    {
    }
}
