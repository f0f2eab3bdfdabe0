using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Puts messages on the online e-mail queue: the queue's name is its URL, its credentials the access signature sent as the query string.</summary>
    public abstract class OnlineEmailQueueService
    {
        private readonly RestClient queue;
        private readonly string messagesPath;

        protected OnlineEmailQueueService(string queueName, string queueCredentials)
        {
            this.queue = new RestClient(queueName);
            this.messagesPath = "/messages?" + queueCredentials;
        }

        protected void Enqueue(object message)
        {
            this.queue.Post<object>(this.messagesPath, message);
        }
    }
}
