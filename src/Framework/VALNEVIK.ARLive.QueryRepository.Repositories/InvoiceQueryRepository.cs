using System;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    /// <summary>Reads the saved invoice events of TEvent's type: sales or purchase bills.</summary>
    public abstract class InvoiceQueryRepository<TEvent> where TEvent : BusinessEvent, new()
    {
        /// <summary>The date of the last payment applied to the event; DateTime.MinValue when none is.</summary>
        public DateTime GetLastPaymentSettlementDate(IExecutionContext executionContext, int eventId)
        {
            return executionContext.Connection.Table<PaymentSettlementEntity>()
                .Where(s => s.BusinessEventId == eventId)
                .Select(s => s.DateOccurred)
                .DefaultIfEmpty(DateTime.MinValue)
                .Max();
        }

        /// <summary>The saved event of the id with its lines; null when the file has no such event of this type.</summary>
        protected TEvent GetEvent(IExecutionContext executionContext, int eventId)
        {
            var type = new TEvent().Type;
            return new BusinessEventQueryRepository().GetBusinessEventByEventIds(executionContext, new[] { eventId }).Values
                .Where(e => e.Type == type)
                .Select(e => BusinessEventMapper.Map<TEvent>(e, l => l.ItemId.HasValue ? new InvoiceItemLine { ItemId = l.ItemId, Quantity = l.Quantity } : new InvoiceLine()))
                .SingleOrDefault();
        }
    }
}
