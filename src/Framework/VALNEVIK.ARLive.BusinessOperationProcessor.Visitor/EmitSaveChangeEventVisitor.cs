/*
 * Turns operation-tree nodes into event payloads through the supplied converter, and emits each
 * non-null payload under one fixed event type and data file. The converter alone decides which
 * operations count; the visitor itself never checks the node's type.
 */
using System;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.EventEmitter;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Sends an event of the given type to the emitter for each aggregate that the tree saved or deleted.</summary>
    public class EmitSaveChangeEventVisitor : ApplyVisitor<IBusinessOperation>
    {
        private readonly BusinessOperationConverter converter;
        private readonly Guid dataFileGuid;
        private readonly string eventType;
        private readonly IEventEmitter emitter;

        public EmitSaveChangeEventVisitor(BusinessOperationConverter converter, Guid dataFileGuid, string eventType, IEventEmitter emitter)
        {
            this.converter = converter;
            this.dataFileGuid = dataFileGuid;
            this.eventType = eventType;
            this.emitter = emitter;
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            var payload = this.converter.Convert(node.Item);
            // A null payload means the converter does not map this node's operation, so no event
            // is sent for it.
            if (payload != null)
            {
                this.emitter.Emit(this.eventType, this.dataFileGuid, payload);
            }
        }
    }
}
