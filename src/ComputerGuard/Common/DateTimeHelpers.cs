/*
 * Date helpers that format a date in the sortable invariant pattern, add a DateSpan to a date, and
 * replace "{format}" placeholders in text with the current local time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace ComputerGuard.Common
{
    public static class DateTimeHelpers
    {
        public static string ToISOString(DateTime date)
        {
            // The "s" pattern with the invariant culture gives a yyyy-MM-ddTHH:mm:ss form, with no
            // fractional seconds and no zone offset.
            string str = date.ToString("s", CultureInfo.InvariantCulture);
            return str;
        }

        public static DateTime Add(this DateTime date, DateSpan span)
        {
            DateTime dt;
            // The order is days, then months, then years. AddMonths clamps to the end of the
            // month, so from the 31st of a 31-day month, adding one month lands on the last day of
            // a shorter next month.
            dt = date.AddDays(span.Days);
            dt = dt.AddMonths(span.Months);
            dt = dt.AddYears(span.Years);
            return dt;
        }

        public static string Interpolate(string expr)
        {
            StringBuilder sb = new StringBuilder(expr);
            int pos = 0;
            int offset = 0;
            while (pos < expr.Length)
            {
                int start = expr.IndexOf("{", pos);
                if (start == -1)
                {
                    break;
                }

                int end = expr.IndexOf("}", start + 1);
                if (end == -1)
                {
                    break;
                }

                // offset is how far earlier replacements have shifted the builder away from expr.
                // Replacing "{yyyy}" (6 characters) with a 4-digit year makes offset -2. Text
                // after an unmatched "{" or "}" is left as it is, and each placeholder reads
                // DateTime.Now again.
                string frmtStr = expr.Substring(start + 1, end - start - 1);
                var time = DateTime.Now;
                var value = time.ToString(frmtStr);
                sb.Remove(offset + start, end - start + 1);
                sb.Insert(offset + start, value);

                offset += (value.Length - (end - start + 1));
                pos = end + 1;
            }
            return sb.ToString();
        }
    }
}
