/*
 * Holds minimum and maximum refresh periods for day and evening; the evening minimum equals the
 * day maximum.
 */
namespace LCAutoInvestor.Internal
{
    public struct OperationalHours
    {
        public const int MinRefreshPeriodDay = 60000;
        public const int MaxRefreshPeriodDay = 90000;
        public const int MinRefreshPeriodEvening = 90000;
        public const int MaxRefreshPeriodEvening = 180000;
    }
}
