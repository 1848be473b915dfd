/*
 * Supplies the current date-time and date through an interface instead of static DateTime calls.
 */
using System;

namespace LCAutoInvestor.Internal
{
    public interface IDateTimeProvider
    {
        DateTime Now();

        DateTime Today();
    }
}
