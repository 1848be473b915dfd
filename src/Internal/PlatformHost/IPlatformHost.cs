namespace LCAutoInvestor.Internal.PlatformHost
{
    /// <summary>
    /// Describes the lending platform host.
    /// </summary>
    public interface IPlatformHost
    {
        /// <summary>
        /// Represents a HTTP header value unique to the host.
        /// </summary>
        string XLcRvtHeader { get; }

        /// <summary>
        /// Host url
        /// </summary>
        string HostUrl { get; }
    }
}
