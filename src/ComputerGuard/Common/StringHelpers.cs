/*
 * Joins integers with a separator. For example, {1, 2, 3} with ", " gives "1, 2, 3", and an empty
 * array gives "".
 */
using System.Linq;
using System.Text;

namespace ComputerGuard.Common
{
    public class StringHelpers
    {
        public static string Join(int[] nums, string separator)
        {
            StringBuilder sb = new StringBuilder();
            foreach (int i in nums)
            {
                // This works because every appended int is non-empty, so a nonzero length means an
                // element has already been written.
                if (sb.Length > 0)
                {
                    sb.Append(separator);
                }
                sb.Append(i);
            }
            return sb.ToString();
        }
    }
}
