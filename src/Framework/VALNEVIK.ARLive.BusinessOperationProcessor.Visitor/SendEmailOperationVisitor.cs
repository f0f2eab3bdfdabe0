/*
 * Handles two e-mail requests against the configured gateway URL. A send request posts the message
 * and product version to the data file's emails path and adds the answer as a response child. A
 * log request reads a list from the same path, exposes each entry through ISentEmailLogProjection
 * via a private type, and adds the list as a log response child. Other nodes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Services;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Sends the e-mails of the tree through the "Popeye" e-mail service and gets the sent-e-mail logs from it, adding
    /// each answer as a response operation under its request.
    /// </summary>
    public class SendEmailOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            switch (node.Item)
            {
                case SendEmailRequestBusinessOperation request:
                    var answer = new RestClient(request.Configuration.PopeyeApiUrl).Post<EmailContainerResult>(
                        EmailsPath(request.DataFileGuid.ToString()), new { request.Container.EmailMessage, request.ProductVersion });
                    node.AddChild(new SendEmailResponseViaPopeyeBusinessOperation(answer));
                    break;
                case GetSentEmailsLogBusinessOperation request:
                    var log = new RestClient(request.Configuration.PopeyeApiUrl).Get<List<SentEmail>>(EmailsPath(request.DataFileGuid));
                    node.AddChild(new GetEmailLogViaPopeyeBusinessOperation(new SentEmailLogContainerResult(log.Cast<ISentEmailLogProjection>().ToList())));
                    break;
            }
        }

        /// <summary>
        /// Both cases use this path, so sending and reading the log address the same resource for
        /// each data file.
        /// </summary>
        private static string EmailsPath(string dataFileGuid)
        {
            return "/popeye/datafiles/" + dataFileGuid + "/emails";
        }

        /// <summary>
        /// The shape the log answer is read into; it exists only to satisfy the projection
        /// interface.
        /// </summary>
        private class SentEmail : ISentEmailLogProjection
        {
            public string MessageUid { get; set; }

            public IList<string> To { get; set; }

            public string Subject { get; set; }

            public DateTime DateSent { get; set; }
        }
    }
}
