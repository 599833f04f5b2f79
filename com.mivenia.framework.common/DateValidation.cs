/*
 * Range checks on a year, month and day that report failure as false plus a reason text instead of
 * throwing. The three values are fixed at construction and never change, so each check reads the
 * same triple. IsValid runs the year, month and day checks in that order and stops at the first
 * failure, so reason holds that check's message. IsValidDay uses DaysOfFebruary and NameOfMonth
 * for limits that depend on the month. To test one part alone, callers fill the other parts with
 * 1, for example new DateValidation(year, 1, 1).IsValidYear.
 */
namespace com.mivenia.framework.common
{
    /// <summary>
    /// Range checks for a date, each returning false with a readable reason instead of throwing.
    /// </summary>
    public class DateValidation
    {       
        /// <summary>
        /// Set only in the constructor, which accepts any int without checking it; a triple is
        /// judged only when one of the IsValid methods runs.
        /// </summary>
        readonly int _year;
        readonly int _month;
        readonly int _day;
        public DateValidation(int year, int month, int day)
        {
            _year = year;
            _month = month;
            _day = day;
        }

        /// <summary>
        /// Each sub-check first sets reason to an empty string, so a true result always comes with
        /// an empty reason; on false, only the first failing part is reported.
        /// </summary>
        public bool IsValid(out string reason)
        {
            if (!IsValidYear(out reason))
            {
                return false;
            }
            if (!IsValidMonth(out reason))
            {
                return false;
            }
            if (!IsValidDay(out reason))
            {
                return false;
            }
            return true;
        }

          /// <summary>
          /// The allowed year range is 1000..9999, so two-digit years must be widened before they
          /// are checked.
          /// </summary>
          public bool IsValidYear(out string reason)
        {
            // The out parameter is cleared first, so the success path returns an empty reason, not
            // whatever the caller passed in.
            reason = string.Empty;
            if (_year < 1000)
            {
                reason = "year in date must not be smaller than 1000 in Mivenia";
                return false;
            }
            if (_year > 9999)
            {
                reason = "year in date must not be greater than 9999 in Mivenia";
                return false;
            }

            return true;
            
        }

        public bool IsValidMonth(out string reason)
        {
            reason = string.Empty;
            if (_month < 1)
            {
                reason = "month in date must not be smaller than 1";
                return false;
            }
            if (_month > 12)
            {
                reason = "month in date must not be greater than 12";
                return false;
            }
            return true;

        }

        /// <summary>
        /// Days are tested as 1..31 first, then against the month; for months outside 1..12 only
        /// the 1..31 test applies.
        /// </summary>
        public bool IsValidDay(out string reason)
        {
            reason = string.Empty;
            if (_day < 1)
            {
                reason = "day in date must not be smaller than 1";
                return false;
            }
            if (_day > 31)
            {
                reason = "day in date must not be greater than 31";
                return false;
            }

            // Months 4, 6, 9 and 11 are capped at 30 and February at DaysOfFebruary; every other
            // month keeps the 31 limit already checked above. For example day 31 with month 4
            // fails.
            switch (_month)
            {
                case 04:
                case 06:
                case 09:
                case 11:
                    if (_day > 30)
                    {
                        reason = string.Format("there is no 31th of {0}", NameOfMonth());
                        return false;
                        
                    }
                    break;
                case 02:
                    // For year 2004 the limit is 29, so day 30 fails and the message names day 30
                    // and year 2004.
                    if (_day > DaysOfFebruary())
                    {
                        reason = string.Format("there is no {0}th of febraury in year {1}", _day, _year);
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Gregorian rule: every fourth year is a leap year, except centuries not divisible by 400.
        /// For example 1900 gives 28 and 2000 gives 29.
        /// </summary>
        public int DaysOfFebruary()
        {
            // Trace for 2004: 2004 % 4 is 0 and 2004 % 100 is 4, so neither 28 branch applies and
            // 29 is returned.
            if (_year % 4 > 0)
            {
                return 28;
            }
            if (_year % 100 == 0 && _year % 400 > 0)
            {
                return 28;
            }
            return 29;
        }

        /// <summary>
        /// Lowercase English month names for 1..12 and an empty string for any other month;
        /// IsValidDay only calls this for months 4, 6, 9 and 11.
        /// </summary>
        public string NameOfMonth()
        {
            switch (_month)
            {
                case 01:
                    return "january";
                case 02:
                    return "february";
                case 03:
                    return "march";
                case 04:
                    return "april";
                case 05:
                    return "may";
                case 06:
                    return "june";
                case 07:
                    return "july";
                case 08:
                    return "august";
                case 09:
                    return "september";
                case 10:
                    return "october";
                case 11:
                    return "november";
                case 12:
                    return "december";
                default:
                    return string.Empty;
            }
        }

    }
}
