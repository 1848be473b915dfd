/*
 * An empty public class that defines no members.
 */
namespace LCAutoInvestor.Internal
{
    public class RequestHandler
    {
    }
}
