/*
 * Converts Json.NET objects into LoanNote instances, either from the object itself or from its
 * "obj" property.
 */
using LCAutoInvestor.Internal.Loan;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LCAutoInvestor.Extensions
{
    public static class JObjectExtensions
    {
        public static LoanNote GetLoanNoteSimple(this JObject jsonResponse)
        {
            return jsonResponse.ToObject<LoanNote>();
        }

        public static LoanNote GetLoanNoteFull(this JObject jsonResponse)
        {
            // If the "obj" key is absent the indexer yields null, and the ToObject call on it
            // throws.
            return jsonResponse["obj"].ToObject<LoanNote>();
        }
    }
}
