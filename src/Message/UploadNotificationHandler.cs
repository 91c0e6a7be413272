/*
 * Handles the published notice of one pool report: the report goes as UTF-8 JSON through the
 * shared client to the UploadUrl setting, and the server's JSON answer is copied back onto the
 * notice, where the publisher reads it after Publish returns.
 */
using BriteNo.Properties;
using log4net;
using MediatR;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.Message
{
    public class UploadNotificationHandler : INotificationHandler<UploadNotificationMessage>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so every upload shares one client and its connections.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Uploads the report as JSON to the collecting server and keeps its reply in Code and
        /// Message. A failed upload is only logged.
        /// </summary>
        public async Task Handle(UploadNotificationMessage notification, CancellationToken cancellationToken)
        {
            try
            {
                // The same bytes are passed twice, once wrapped in a stream and once as the array.
                byte[] report = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(notification.Data));
                using (Stream reply = await client.HttpUploadAsync(Settings.Default.UploadUrl, notification.Data.PoolName, new MemoryStream(report), report))
                {
                    // A null stream leaves Code and Message as they were.
                    if (reply == null)
                    {
                        log.ErrorFormat("Upload of {0} refused by {1}", notification.Data.PoolName, Settings.Default.UploadUrl);
                        return;
                    }
                    var response = APHttpResponseMessage.FromStringContent(await new StreamReader(reply).ReadToEndAsync());
                    notification.Code = response.code.ToString();
                    notification.Message = response.message;
                }
            }
            catch (Exception e)
            {
                // With the exception swallowed, only an unchanged Code shows the caller that the
                // upload failed.
                log.ErrorFormat("Upload of {0} failed: {1}", notification.Data.PoolName, e.Message);
            }
        }
    }
}
