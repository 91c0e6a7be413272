/*
 * Notification carrying one connectivity report for mediator publishing.
 */
using MediatR;

namespace BriteNo.Message
{
    public class UploadNotificationMessage : INotification
    {
        public ConnectivityReportDTO Data;
        public string Code;
        public string Message;
    }
}
