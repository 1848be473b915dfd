/*
 * Enumerates connection outcomes such as login failure, invalid session, maintenance and no
 * internet; Unknown is the default value.
 */
namespace LCAutoInvestor.Internal
{
    public enum ConnectionStatus
    {
        Unknown,
        LoginFailed,
        Online,
        Offline,
        InvalidSession,
        HostDownForMaintenance,
        NoInternet,
        BadResponse
    }
}
