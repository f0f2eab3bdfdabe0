// Stand-in for the maker's cloud services (super portal, STP gateway, e-mail and invoice gateway, merchant and payment
// services, feature flags, queues): one HTTP server on 127.0.0.1 and a free port, one handler per service, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VALNEVIK.CloudServices.Stubs
{
    public interface IServiceHandler
    {
        /// <summary>The path prefix the handler answers, e.g. "/features/".</summary>
        string PathPrefix { get; }

        /// <summary>Answers a request with a status code and a JSON body; the query holds the Authorization header's bearer token too, as "BearerToken".</summary>
        (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body);
    }

    public class CloudServicesServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<IServiceHandler> handlers = new List<IServiceHandler>();
        private readonly Thread thread;

        public CloudServicesServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.Url = "http://127.0.0.1:" + port + "/";
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            this.handlers.Add(this.FeatureFlags);
            this.handlers.Add(this.Popeye);
            this.handlers.Add(this.Merchant);
            this.handlers.Add(this.PaymentIdentification);
            this.handlers.Add(this.EmailQueue);
            this.handlers.Add(this.Stp);
            this.handlers.Add(this.MSuper);
            this.handlers.Add(this.AuditNotificationQueue);
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
        }

        public string Url { get; }

        public FeatureFlagHandler FeatureFlags { get; } = new FeatureFlagHandler();

        public MSuperHandler MSuper { get; } = new MSuperHandler();

        public AuditNotificationQueueHandler AuditNotificationQueue { get; } = new AuditNotificationQueueHandler();

        public PopeyeHandler Popeye { get; } = new PopeyeHandler();

        public MerchantHandler Merchant { get; } = new MerchantHandler();

        public PaymentIdentificationHandler PaymentIdentification { get; } = new PaymentIdentificationHandler();

        public OnlineEmailQueueHandler EmailQueue { get; } = new OnlineEmailQueueHandler();

        public StpGatewayHandler Stp { get; } = new StpGatewayHandler();

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => this.Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var query = request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => request.QueryString[k]);
            query["BearerToken"] = request.Headers["Authorization"]?.Substring("Bearer ".Length);
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var handler = this.handlers.FirstOrDefault(h => path.StartsWith(h.PathPrefix, StringComparison.OrdinalIgnoreCase));
            var answer = handler == null ? (404, "{\"error\":\"no service at " + path + "\"}") : handler.Handle(request.HttpMethod, path, query, body);
            var bytes = Encoding.UTF8.GetBytes(answer.Item2 ?? string.Empty);
            context.Response.StatusCode = answer.Item1;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
