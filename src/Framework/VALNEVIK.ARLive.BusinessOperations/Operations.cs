using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Stores a supplier's ABN (Australia) or NZBN (New Zealand) on its card; a number given as null is left as it is.</summary>
    public class SupplierAbnUpdateBusinessOperation : IBusinessOperation
    {
        public SupplierAbnUpdateBusinessOperation(int cardId, string abn, string nzBusinessNumber)
        {
            this.CardId = cardId;
            this.Abn = abn;
            this.NzBusinessNumber = nzBusinessNumber;
        }

        public int CardId { get; }

        public string Abn { get; }

        public string NzBusinessNumber { get; }
    }
}
