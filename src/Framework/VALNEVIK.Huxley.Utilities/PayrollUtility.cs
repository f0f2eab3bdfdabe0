namespace VALNEVIK.Huxley.Utilities
{
    public static class PayrollUtility
    {
        /// <summary>The ATO superannuation guarantee rate (percent) of a payroll year (the year in which it ends, on 30 June).</summary>
        public static decimal GetAtoDefaultSuperannuationRateFromYear(this int year)
        {
            return year <= 2021 ? 9.5m : System.Math.Min(12m, 10m + (year - 2022) * 0.5m);
        }
    }
}
