/*
 * Holds a date that may be partial (year, or year and month, or a full date) and converts it to
 * and from text. There are two text forms: a "#"-joined form read by the string constructor and
 * produced by AsInformation, and free user text read by TryParse. For free text, SplitDateElements
 * first puts the parts in day, month, year order, and then TryParseYear, TryParseMonth and
 * TryParseDay check each part. DateInformationTypeConverter sends string conversions through
 * TryParse and writes values back with the culture's date patterns. A value with no year counts as
 * empty, and ordering compares dates built from the parts that are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Links the class to DateInformationTypeConverter, so conversions that go through
    /// TypeDescriptor.GetConverter use the converter defined at the end of this file.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DateInformationTypeConverter))]
    public class DateInformation
    {
        /// <summary>
        /// Each part is nullable. A missing year means the whole value is empty, whatever month and
        /// day hold (see IsNull).
        /// </summary>
        private int? _month;
        private int? _day;
        private int? _year;

        public DateInformation(int? year, int? month, int? day)
        {
            _year = year;
            _month = month;
            _day = day;
        }

        public DateInformation(DateTime dateTime)
        {
            _year = dateTime.Year;
            _month = dateTime.Month;
            _day = dateTime.Day;
        }

        /// <summary>
        /// Reads the "#" form that AsInformation writes. Parts are taken left to right and parsing
        /// stops at the first part that is missing or fails validation, so earlier parts are kept;
        /// "2020#x#5", for example, keeps only the year 2020.
        /// </summary>
        public DateInformation(string info)
            : this(null, null, null)
        {
            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            var infos = info.Split('#');
            var year = 0;
            var month = 0;
            var day = 0;
            string reason;
            if (infos.Length > 0 && int.TryParse(infos[0], out year) && new DateValidation(year, 01, 01).IsValidYear(out reason))
            {
                _year = year;
            }
            else
            {
                return;
            }

            // The month is validated against the parsed year with day 1, so that the day cannot
            // affect the month check.
            if (infos.Length > 1 && int.TryParse(infos[1], out month) && new DateValidation(year, month, 01).IsValidMonth(out reason))
            {
                _month = month;
            }
            else
            {
                return;
            }

            if (infos.Length > 2 && int.TryParse(infos[2], out day) && new DateValidation(year, month, day).IsValidDay(out reason))
            {
                _day = day;
                return;
            }
        }

        public DateInformation()
        {
        }


        public static bool IsValid(int year, int month, int day, out string reason)
        {
            return new DateValidation(year, month, day).IsValid(out reason);
        }

        /// <summary>
        /// A full date on b wins outright, so this returns false even when a is also full.
        /// Otherwise a full a wins, and in all other cases the count of present parts decides.
        /// </summary>
        public static bool IsMoreDetailled(DateInformation a, DateInformation b)
        {
            if (b.PreciseDate != null)
            {
                return false;
            }
            if (a.PreciseDate != null)
            {
                return true;
            }
            return a.NumberOfPartsAvailable > b.NumberOfPartsAvailable;
        }

        /// <summary>
        /// Returns false when either side is null or has no year. Full dates are compared exactly,
        /// and any other pair is compared through ApproximatedDate, so 2020 &lt; 2020#5 compares
        /// 2020-01-01 with 2020-05-01 and gives true.
        /// </summary>
        public static bool operator <(DateInformation d1, DateInformation d2)
        {
            if (d1 == null || d1.IsNull || d2 == null || d2.IsNull)
            {
                return false;
            }
            if (d1.PreciseDate != null && d2.PreciseDate != null)
            {
                return d1.PreciseDate.Value < d2.PreciseDate.Value;
            }
            // Reached when at least one side is partial, or when a PreciseDate is null. If either
            // approximation is null, neither operator reports an order.
            if(d1.ApproximatedDate  != null && d2.ApproximatedDate != null)
            {
                return d1.ApproximatedDate.Value < d2.ApproximatedDate.Value;
            }
            return false;
        }

        public static bool operator > (DateInformation d1, DateInformation d2)
        {
            if (d1 == null || d1.IsNull || d2 == null || d2.IsNull)
            {
                return false;
            }
            if (d1.PreciseDate != null && d2.PreciseDate != null)
            {
                return d1.PreciseDate.Value > d2.PreciseDate.Value;
            }
            if (d1.ApproximatedDate != null && d2.ApproximatedDate != null)
            {
                return d1.ApproximatedDate.Value > d2.ApproximatedDate.Value;
            }
            return false;
        }


        /// <summary>
        /// Builds a new empty instance on every read instead of returning a shared one.
        /// </summary>
        public static DateInformation None
        {
            get { return new DateInformation(null, null, null); }
        }

        public int NumberOfPartsAvailable
        {
            get
            {
                var count = 0;
                if (Year != null)
                {
                    count++;
                }
                if (Month != null)
                {
                    count++;
                }
                if (Day != null)
                {
                    count++;
                }
                return count;
            }
        }

        public int? Year
        {
            get
            {
                return _year;
            }
        }

        public int? Month
        {
            get
            {
                return _month;
            }
        }

        public int? Day
        {
            get
            {
                return _day;
            }
        }

        /// <summary>
        /// Only the year is checked, so an instance with a month but no year still counts as empty.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return !_year.HasValue;
            }
        }

        /// <summary>
        /// The day is written only when the month is present, which keeps the output readable by
        /// the string constructor. With year 2021 and day 7 but no month, the result is "2021".
        /// </summary>
        public string AsInformation
        {
            get 
            {
                if (!_year.HasValue)
                {
                    return string.Empty;
                }
                var list = new List<string>{_year.Value.ToString()};
                if(_month.HasValue)
                    list.Add(_month.Value.ToString());
                if(_month.HasValue && _day.HasValue)
                    list.Add(_day.Value.ToString());

                return string.Join("#", list.ToArray());
            }
        }

        /// <summary>
        /// Missing month and day become 1, so a bare 1999 becomes 1999-01-01. Returns null when the
        /// filled-in parts fail IsValid instead of letting the DateTime constructor throw.
        /// </summary>
        public DateTime? ApproximatedDate
        {
            get
            {
                if (!_year.HasValue)
                {
                    return null;
                }
                var month = Month ?? 1;
                var day = Day ?? 1;
                var year = _year.Value;
                string reason;
                if (IsValid(year, month, day, out reason))
                {
                    return new DateTime(year, month, day);
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the DateTime directly, without validation. Parts from the int? constructor that
        /// do not form a real date make the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public DateTime? PreciseDate
        {
            get
            {
                if (!_year.HasValue || !_month.HasValue || !_day.HasValue)
                {
                    return null;
                }
                return new DateTime(_year.Value, _month.Value, _day.Value);
            }
        }

        /// <summary>
        /// Empty or null text counts as a successful parse that yields None. The split parts arrive
        /// as [day, month, year], which is why the year is read from the last index in each case.
        /// </summary>
        public static bool TryParse(string text, out DateInformation dateInformation)
        {
            if (string.IsNullOrEmpty(text))
            {
                dateInformation = None;
                return true;
            }

            int? year = null;
            int? month = null;
            int? day = null;


            var date = text;
            var success = !string.IsNullOrEmpty(date);
            if (success)
            {
                var elements = SplitDateElements(date);
                switch (elements.Count())
                {
                    case 1:
                        success = TryParseYear(elements[0], out year);
                        break;
                    case 2:
                        success = TryParseYear(elements[1], out year) && TryParseMonth(elements[0], out month);
                        break;
                    case 3:
                        string reason;
                        // The individual parsers only check ranges; this DateValidation call
                        // checks the combination, such as a day 31 in a 30-day month.
                        success = TryParseYear(elements[2], out year) && TryParseMonth(elements[1], out month) && TryParseDay(elements[0], out day)
                                  && new DateValidation(year.Value, month.Value, day.Value).IsValid(out reason);
                        break;
                }
            }

            dateInformation = success ? new DateInformation(year, month, day) : None;
            return success;
        }

        /// <summary>
        /// Reorders the split parts into day, month, year order when another order fits better; if
        /// no order fits, the parts come back unchanged. The out value is not used, and each
        /// TryParse call serves only as a test.
        /// </summary>
        private static string[] SplitDateElements(string sDate)
        {
            int? iValue;
            var separators = new string[] { ".", "/", "\\", "#", " ", ",", "-", "ter" };
            var elements = sDate.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            switch (elements.Count())
            {
                case 2:
                    // A pair normally reads month then year ("3/2021"). When that reading fails
                    // but year then month fits ("2021/3"), the pair is swapped to give
                    // ["3","2021"].
                    if (!TryParseMonth(elements[0], out iValue) || !TryParseYear(elements[1], out iValue))
                    {
                        if (TryParseMonth(elements[1], out iValue) && TryParseYear(elements[0], out iValue))
                            return new[] { elements[1], elements[0] };
                    }
                    break;

                case 3:
                    // The three-part case tries up to three layouts: the culture's own order with
                    // the year last, then year first, then the other order with the year last. For
                    // "13/05/2021" under a pattern that starts with "M", the first try takes "13"
                    // as the month and fails, the second takes "2021" as the day and fails, and
                    // the third gives ["13","05","2021"].
                    var usMonthFirst = Converter.MyCultureInfo.DateTimeFormat.ShortDatePattern.StartsWith("M");
                    if (TryParseDay(elements[(usMonthFirst ? 1 : 0)], out iValue))
                    {
                        if (TryParseMonth(elements[(usMonthFirst ? 0 : 1)], out iValue) && TryParseYear(elements[2], out iValue))
                            return new[] { elements[(usMonthFirst ? 1 : 0)], elements[(usMonthFirst ? 0 : 1)], elements[2] };
                    }
                    if (TryParseDay(elements[2], out iValue) && TryParseMonth(elements[1], out iValue) && TryParseYear(elements[0], out iValue))
                    {
                        return new[] { elements[2], elements[1], elements[0] };
                    }
                    if (TryParseDay(elements[(usMonthFirst ? 0 : 1)], out iValue))
                    {
                        if (TryParseMonth(elements[(usMonthFirst ? 1 : 0)], out iValue) && TryParseYear(elements[2], out iValue))
                            return new[] { elements[(usMonthFirst ? 0 : 1)], elements[(usMonthFirst ? 1 : 0)], elements[2] };
                    }
                    break;
            }
            return elements;
        }

        private static bool TryParseYear(string sYear, out int? iYear)
        {
            int iValue;
            string reason;
            if (int.TryParse(sYear, out iValue))
            {
                // A one- or two-digit year is placed in the current century unless it is greater
                // than the current two-digit year, in which case the previous century is used. In
                // 2024, "30" becomes 1930 and "24" becomes 2024.
                if (sYear.Length <= 2)
                {
                    /* If less than 100, fill up with centuries out of the system date */
                    int iYearNow, iYearCent, iYearBase;
                    iYearNow = DateTime.Now.Year;                   // Current year (Example: 2004)
                    iYearCent = iYearNow % 100;                     // Last two digits of current year (Example: 04)
                    iYearBase = (iYearNow / 100 - (iValue > iYearCent ? 1 : 0)) * 100;  // Pre-base of the year (Example: 2000)
                    iValue = iValue + iYearBase;                    // Add the year
                }
                if (new DateValidation(iValue, 1, 1).IsValidYear(out reason))
                {
                    iYear = iValue;
                    return true;
                }
            }

            iYear = null;
            return false;
        }

        private static bool TryParseMonth(string sMonth, out int? iMonth)
        {
            int iValue;
            string reason;
            // Numeric months are checked first. Otherwise the text is looked up by abbreviated or
            // full month name in Converter.MyCultureInfo, ignoring case.
            if (int.TryParse(sMonth, out iValue) && new DateValidation(2000, iValue, 1).IsValidMonth(out reason))
            {
                iMonth = iValue;
                return true;
            }

            // The name table is rebuilt on every call. Both the "MMM" and the "MMMM" spellings map
            // to the same month number.
            var dict = new Dictionary<string, int>();
            for (var i = 1; i <= 12; i++)
            {
                var dt = new DateTime(2000, i, 1);
                var shortName = dt.ToString("MMM", Converter.MyCultureInfo).ToLower();
                dict[shortName] = i;
                var longName = dt.ToString("MMMM", Converter.MyCultureInfo).ToLower();
                dict[longName] = i;
            }
            if (dict.TryGetValue(sMonth.ToLower(), out iValue))
            {
                iMonth = iValue;
                return true;
            }

            iMonth = null;
            return false;
        }

        private static bool TryParseDay(string sDay, out int? iDay)
        {
            int iValue;
            if (int.TryParse(sDay, out iValue))
            {
                // Only the range 1 to 31 is checked here; whether the day fits its month is left
                // to the caller's DateValidation check.
                if (iValue >= 1 && iValue <= 31)
                {
                    iDay = iValue;
                    return true;
                }
            }
            iDay = null;
            return false;
        }
    }

    class DateInformationTypeConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings go through TryParse, and text that cannot be parsed becomes an empty value
            // instead of raising an error; any other source type goes to the base converter.
            var sValue = value as string;
            if (sValue != null)
            {
                DateInformation result;
                if (!DateInformation.TryParse(sValue, out result))
                {
                    return DateInformation.None;
                }

                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Returns a value that is already of the requested type as it is, including a
            // DateInformation asked for as DateInformation.
            if (destinationType.IsInstanceOfType(value))
            {
                return value;
            }

            var di = value as DateInformation;
            if (di != null && destinationType == typeof(string))
            {                
                // The output grows with the parts present: a year alone is written as a plain
                // number, a year and month use the culture's YearMonthPattern, and a full date
                // uses its ShortDatePattern.
                if (di.Year == null)
                {
                    return string.Empty;
                }
                if (di.Month == null)
                {
                    return di.Year.ToString();
                }
                if (di.Day == null)
                {
                    var dt = new DateTime(di.Year.Value, di.Month.Value, 1);
                    return dt.ToString(culture.DateTimeFormat.YearMonthPattern, culture);
                }
                else
                {
                    var dt = new DateTime(di.Year.Value, di.Month.Value, di.Day.Value);
                    return dt.ToString(culture.DateTimeFormat.ShortDatePattern, culture);

                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }        
    }
}
