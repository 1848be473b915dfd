/*
 * Reads the loan details HTML, embedded as a manifest resource, from the executing assembly and
 * returns it as text.
 */
using System.IO;
using System.Reflection;

namespace LCAutoInvestor.Resources
{
    public class ResourceHelper
    {
        public static string GetLoanDetailsHeader() => GetJsonFromEmbeddedResource(@"LCAutoInvestor.Resources.LoanDetails_1.html");

        private static Assembly GetExecutingAssembly() => Assembly.GetExecutingAssembly();

        private static string GetJsonFromEmbeddedResource(string resourceName)
        {
            // The resource name must match in full, including the namespace prefix. An unknown
            // name gives a null stream, which StreamReader rejects with an exception.
            using (var reader = new StreamReader(GetExecutingAssembly().GetManifestResourceStream(resourceName)))
                return reader.ReadToEnd();
        }
    }
}
