/*
 * Looks up cards, keyed by record id and exposed as projections, in three ways: by a set of ids,
 * by one card type, or by one id limited to a set of types.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CardQueryRepository
    {
        public IDictionary<int, ICardProjection> GetByIds(IExecutionContext executionContext, int[] ids)
        {
            return executionContext.Connection.Table<CardEntity>()
                .Where(c => ids.Contains(c.RecordId))
                .ToDictionary(c => c.RecordId, c => (ICardProjection)c);
        }

        public IDictionary<int, ICardProjection> GetByCardType(IExecutionContext executionContext, CardType cardType)
        {
            return executionContext.Connection.Table<CardEntity>()
                .Where(c => c.CardType == cardType)
                .ToDictionary(c => c.RecordId, c => (ICardProjection)c);
        }

        public IDictionary<int, ICardProjection> GetCardByCardTypeAndId(IExecutionContext executionContext, CardType[] cardTypes, int id)
        {
            return executionContext.Connection.Table<CardEntity>()
                .Where(c => c.RecordId == id && cardTypes.Contains(c.CardType))
                .ToDictionary(c => c.RecordId, c => (ICardProjection)c);
        }
    }
}
