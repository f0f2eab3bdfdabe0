// Stand-in for the online e-mail queue: keeps the messages put on each queue, in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class OnlineEmailQueueHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, ConcurrentQueue<JsonElement>> queues = new ConcurrentDictionary<string, ConcurrentQueue<JsonElement>>();

        public string PathPrefix
        {
            get { return "/queues/"; }
        }

        public IList<JsonElement> Messages(string queue)
        {
            return this.queues.TryGetValue(queue, out var messages) ? messages.ToList() : new List<JsonElement>();
        }

        /// <summary>POST /queues/{queue}/messages: puts the body on the queue and answers its message id.</summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var queue = path.Substring(this.PathPrefix.Length).Split('/')[0];
            this.queues.GetOrAdd(queue, _ => new ConcurrentQueue<JsonElement>()).Enqueue(JsonDocument.Parse(body).RootElement.Clone());
            return (201, JsonSerializer.Serialize(new { MessageId = Guid.NewGuid() }));
        }
    }
}
