/*
 * Holds separate counts of days, months and years. Parse reads them from "d/m/y" text, and
 * DateTimeHelpers.Add applies them to a date.
 */
using System;

namespace ComputerGuard.Common
{
    public class DateSpan
    {
        private int days;
        private int months;
        private int years;

        public DateSpan(int days, int months, int years)
        {
            this.days = days;
            this.months = months;
            this.years = years;
        }
        
        public int Days
        {
            get { return days; }
        }

        public int Months
        {
            get { return months; }
        }

        public int Years
        {
            get { return years; }
        }

        public static DateSpan Parse(string str)
        {
            // Splitting on '/' must give exactly three parts, so "1/2" and "1/2/3/4" are rejected;
            // "5/0/1" gives 5 days, 0 months and 1 year.
            string[] vals = str.Split('/');
            if (vals.Length != 3)
            {
                throw new Exception("Invalid time span string: " + str);
            }

            // Any parse failure, including non-digits or overflow, is rethrown with the same
            // message naming the whole input; negative numbers are accepted.
            try
            {
                int days = int.Parse(vals[0]);
                int months = int.Parse(vals[1]);
                int years = int.Parse(vals[2]);
                return new DateSpan(days, months, years);
            }
            catch (Exception)
            {
                throw new Exception("Invalid time span string: " + str);
            }
        }
    }
}
