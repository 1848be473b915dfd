/*
 * Declares the agent's operations: a cancellable Start, account detail lookup, loan parsing, loan
 * evaluation and filter checks, buying, REST requests through RestSharp, activity logging and
 * Dispose.
 */
using LCAutoInvestor.Internal.Loan;
using LCAutoInvestor.Internal.PlatformHost;
using LoanFilterControl;
using NLog;
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LCAutoInvestor.Internal
{
    /// <summary>
    /// Primary functional interface responsible for evaluating and purchasing loans via platform host.
    /// </summary>
    public interface ILendingCrowdAgent
    {
        Task Start(CancellationToken token);

        void GetInvestmentAccountDetails(bool checkAvailableCashThreshold = true);

        bool EvaluateLoan(LoanNote loan);

        void UpdateActivityLog(LogLevel logLevel, string message, bool bold = false);

        IRestResponse DoSecureRequest(Method method, string route, object body = null);

        bool ParseLoans(object jsonResponse);

        /// <summary>
        /// Returns three values in one tuple: a bool, a message string and a decimal. The interface
        /// itself does not name them.
        /// </summary>
        Tuple<bool, string, decimal> CheckLoanAgainstFilter(LoanNote loan, FilterOptions filterOptions);

        Task<bool> BuyLoan(LoanNote loan, FilterOptions filter);

        void Dispose();
    }
}
