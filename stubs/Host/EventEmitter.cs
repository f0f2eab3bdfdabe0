// Stand-in for the host's event stream: the emitter interface the execution context hands in, and an emitter that records what it is sent.
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.EventEmitter
{
    public interface IEventEmitter
    {
        void Emit(string eventType, Guid dataFileGuid, string payload);
    }

    public class RecordingEventEmitter : IEventEmitter
    {
        public List<(string EventType, Guid DataFileGuid, string Payload)> Events { get; } = new List<(string, Guid, string)>();

        public void Emit(string eventType, Guid dataFileGuid, string payload)
        {
            this.Events.Add((eventType, dataFileGuid, payload));
        }
    }
}
