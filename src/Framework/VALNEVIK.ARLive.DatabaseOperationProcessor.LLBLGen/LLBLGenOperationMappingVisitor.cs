/*
 * Executes entity operations against the open company file connection. Deletes are applied
 * directly, while saves first take their parent's key and are then saved and listed by entity name
 * on the tree root.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>
    /// Executes the database operations on the company file in tree order and records every saved entity in the
    /// tree's scope, where GetBusinessEntities finds them.
    /// </summary>
    public class LLBLGenOperationMappingVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        /// <summary>
        /// Shared with ScopedDictionaryExtensions, which reads the same dictionary.
        /// </summary>
        internal const string PersistedEntitiesKey = "PersistedEntities";

        private readonly IExecutionContext executionContext;

        public LLBLGenOperationMappingVisitor(IExecutionContext executionContext)
        {
            this.executionContext = executionContext;
        }

        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            if (!(node.Item is IEntityOperation operation))
            {
                return;
            }

            var connection = this.executionContext.Connection ?? throw new InvalidOperationException("No company file is open");
            var entity = (EntityBase2)operation.Target;
            // Deletes are executed and return before the foreign key step, so deleted entities
            // never appear in the saved-entities dictionary.
            if (node.Item.GetType().GetGenericTypeDefinition() == typeof(DeleteEntityOperation<>))
            {
                connection.Delete(entity);
                return;
            }

            if (node.Parent?.Item is IEntityOperation parent)
            {
                // Finds the foreign key by naming. Under a BusinessEventEntity parent, the child's
                // BusinessEventId is set to the parent's RecordId; with no such property, nothing
                // is set. The parent must already be saved for its RecordId to hold its key.
                var foreignKey = entity.GetType().GetProperty(parent.Target.GetType().Name.Replace("Entity", string.Empty) + "Id");
                foreignKey?.SetValue(entity, parent.Target.GetType().GetProperty("RecordId").GetValue(parent.Target));
            }

            connection.Save(entity);
            // Created on the tree's first save and stored on the root, so every node of the tree
            // adds to the same dictionary.
            var persisted = node.Root.GetScopedValue<string, Dictionary<string, List<IEntity2>>>(PersistedEntitiesKey, false);
            if (persisted == null)
            {
                persisted = new Dictionary<string, List<IEntity2>>();
                node.Root.SetScopedValue(PersistedEntitiesKey, persisted);
            }

            if (!persisted.TryGetValue(entity.LLBLGenProEntityName, out var entities))
            {
                persisted[entity.LLBLGenProEntityName] = entities = new List<IEntity2>();
            }

            entities.Add(entity);
        }
    }
}
