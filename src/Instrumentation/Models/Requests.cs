/*
 * Declares the usage events as property bags with no behaviour: each of the four classes
 * implements IRequest's two keys and version, then adds its own fields for one kind of event.
 * Every property is a settable string, and that includes the numeric amounts.
 */
namespace Instrumentation.Models
{
    /// <summary>
    /// An anonymous usage event, keyed by the instance id and the time of sending.
    /// </summary>
    public interface IRequest
    {
        string PartitionKey { get; set; }

        string RowKey { get; set; }

        string Version { get; set; }
    }

    public class StartupRequest : IRequest
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public string Version { get; set; }
        public string CountryCode { get; set; }
    }

    public class ConnectionRequest : IRequest
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public string Version { get; set; }
        public string ConnectionType { get; set; }
    }

    public class BuyOrderRequest : IRequest
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public string Version { get; set; }
        public string LoanId { get; set; }
        public string LoanKey { get; set; }
        public string Grade { get; set; }
        /// <summary>
        /// LoanAmount and Investment hold amounts as text. Whoever builds the request converts the
        /// numbers, and any reader that needs a number parses them back.
        /// </summary>
        public string LoanAmount { get; set; }
        public string Investment { get; set; }
    }

    public class ErrorMessageRequest : IRequest
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public string Version { get; set; }
        public string Message { get; set; }
    }
}
