/*
 * Reads back the saved entities that LLBLGenOperationMappingVisitor recorded under its
 * persisted-entities key.
 */
using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    public static class ScopedDictionaryExtensions
    {
        /// <summary>The entities of the given entity name that the database operation tree saved.</summary>
        public static IEnumerable<TEntity> GetBusinessEntities<TEntity>(this IScopedDictionary scope, string entityName)
        {
            var persisted = scope.GetScopedValue<string, Dictionary<string, List<IEntity2>>>(LLBLGenOperationMappingVisitor.PersistedEntitiesKey, false);
            // Gives an empty sequence when nothing was saved or no entity has that name; OfType
            // drops entities of other types and ToList copies the result.
            return persisted != null && persisted.TryGetValue(entityName, out var entities)
                ? entities.OfType<TEntity>().ToList()
                : Enumerable.Empty<TEntity>();
        }
    }
}
