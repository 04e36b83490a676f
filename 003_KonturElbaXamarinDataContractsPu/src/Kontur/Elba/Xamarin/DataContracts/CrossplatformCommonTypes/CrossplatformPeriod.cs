using System;
using System.Runtime.Serialization;
using System.Text;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformWorkCalendar;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformCommonTypes
{
    /// <summary>
    /// A date period with both ends inclusive. Only the dates are kept, since the constructor drops
    /// any time of day.
    /// </summary>
    [DataContract]
    public class CrossplatformPeriod : IEquatable<CrossplatformPeriod>
    {
        // Пустой период. Даты начала и окончания перепутаны — любая попытка включить в некоторый период какую-либо дату невалидна
        public static readonly CrossplatformPeriod Empty = new CrossplatformPeriod(DateTime.MaxValue, DateTime.MinValue);

        /// <summary>
        /// The ends are not ordered. A start later than the end gives an empty period.
        /// </summary>
        public CrossplatformPeriod(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate.Date;
            EndDate = endDate.Date;
        }

        /// <summary>
        /// Дата начала периода
        /// </summary>
        [DataMember]
        public DateTime StartDate { get; private set; }

        /// <summary>
        /// Дата конца периода
        /// </summary>
        [DataMember]
        public DateTime EndDate { get; private set; }

        /// <summary>
        /// Длина периода в месяцах
        /// Считается по формуле:
        /// (первое неполное месяца) + (кол-во полных месяцев) + (последний неполный месяц), где:
        /// первое неполный месяц = (кол-во дней в месяце от StartDate до конца) / (кол-во дней в месяце)
        /// последний неполный месяц = (кол-во дней в месяце о начала до EndDate) / (кол-во дней в месяце)
        /// </summary>
        public decimal LengthInMonths
        {
            get
            {
                if (IsEmpty) return decimal.Zero;
                // The whole months strictly between the ends, plus fractional edge months. For Jan
                // 1 to Mar 31: 3-1-1 gives 1, plus 31/31 and 31/31, for 3 in all. Within one month
                // the -1 is offset by DaysDiff: for Jan 10 to Jan 20 it is -1 + (22+20)/31, which
                // is 11/31.
                return (decimal) (((EndDate.Year - StartDate.Year)*12) + EndDate.Month - StartDate.Month - 1) + DaysDiff();
            }
        }

        private decimal DaysDiff()
        {
            // The days from StartDate through the end of its month, inclusive.
            var startMonthLength = DateTime.DaysInMonth(StartDate.Year, StartDate.Month) - StartDate.Day + 1;
            var endMonthLength = EndDate.Day;

            var startMonthLengthTotal = DateTime.DaysInMonth(StartDate.Year, StartDate.Month);
            var endMonthLengthTotal = DateTime.DaysInMonth(EndDate.Year, EndDate.Month);

            if (StartDate.Month != EndDate.Month)
            {
                return startMonthLength/(decimal)startMonthLengthTotal + endMonthLength/(decimal)endMonthLengthTotal;
            }
            // Same-month case: both partial counts are divided by that month's length.
            return (startMonthLength + endMonthLength)/(decimal) startMonthLengthTotal;
        }

        /// <summary>
        /// Является ли период пустым
        /// </summary>
        public bool IsEmpty
        {
            get { return StartDate > EndDate; }
        }

        /// <summary>
        /// Длина периода в днях, включая дату начала и конца
        /// </summary>
        public int Length
        {
            // This count is inclusive. For example, Jan 1 to Jan 1 has length 1.
            get { return (EndDate - StartDate).Days + 1; }
        }

        public bool Equals(CrossplatformPeriod other)
        {
            if ((object) other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return other.StartDate.Equals(StartDate) && other.EndDate.Equals(EndDate);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj is CrossplatformPeriod && Equals((CrossplatformPeriod) obj);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because only the two dates take part in it.
            return StartDate.GetHashCode()*397 ^ EndDate.GetHashCode();
        }

        /// <summary>
        /// Оператор сравнения, дублирующий метод Equals. См. Equals
        /// </summary>
        public static bool operator ==(CrossplatformPeriod left, CrossplatformPeriod right)
        {
            // This calls static object.Equals, so two nulls compare as equal and a single null
            // compares as unequal.
            return Equals(left, right);
        }

        /// <summary>
        /// Оператор сравнения, дублирующий метод Equals. См. Equals
        /// </summary>
        public static bool operator !=(CrossplatformPeriod left, CrossplatformPeriod right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"[{StartDate:dd.MM.yyyy}-{EndDate:dd.MM.yyyy}]";
        }

        /// <summary>
        /// Создать период по классу квартала и годя
        /// </summary>
        public static CrossplatformPeriod ForQuarter(int year, CrossplatformQuarter quarter)
        {
            return new CrossplatformPeriod(new DateTime(year, quarter.FirstMonth(), 1), new DateTime(year, quarter.LastMonth(), DateTime.DaysInMonth(year, quarter.LastMonth())));
        }

        public static CrossplatformPeriod ForQuarterOf(DateTime date)
        {
            return ForQuarter(date.Year, date.QuarterByDate());
        }

        public static CrossplatformPeriod ForMonth(int year, int month)
        {
            return new CrossplatformPeriod(new DateTime(year, month, 1), new DateTime(year, month, DateTime.DaysInMonth(year, month)));
        }

        public static CrossplatformPeriod ForDaysRange(int year, int month, int startDay, int finishDay)
        {
            return new CrossplatformPeriod(new DateTime(year, month, startDay), new DateTime(year, month, finishDay));
        }

        /// <summary>
        /// For example, length 7 ending on the 10th gives the 4th through the 10th.
        /// </summary>
        public static CrossplatformPeriod ByLastDateAndLength(DateTime lastDate, int length)
        {
            return new CrossplatformPeriod(lastDate.AddDays(-length + 1), lastDate);
        }

        /// <summary>
        /// Период, который длжится вечно
        /// </summary>
        public static CrossplatformPeriod Forever()
        {
            return new CrossplatformPeriod(DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Пустой период
        /// </summary>
        public static CrossplatformPeriod Never()
        {
            // Has the same bounds as Empty but is a new instance. The two are equal by value, not
            // by reference.
            return new CrossplatformPeriod(DateTime.MaxValue, DateTime.MinValue);
        }

        /// <summary>
        /// "Период времени" в sql-сервере. Т.к. в sql ничего кроме "дата/время"/>
        /// + крайние значения ("минус бесконечность" и "плюс бесконечность"), диапазон этих дат - от 1 января 1753 г./>
        /// до 31 декабря 9999 г./>
        /// </summary>
        public static CrossplatformPeriod SqlForever()
        {
            // Bounded to the SQL Server datetime range.
            return new CrossplatformPeriod(new DateTime(1753, 1, 1), new DateTime(9999, 12, 31));
        }

        public static CrossplatformPeriod QuarterContaining(DateTime date)
        {
            var quarter = date.QuarterByDate();
            return CrossplatformPeriod.ForQuarter(date.Year, quarter);
        }

        public static CrossplatformPeriod ForMonthsRange(int year, int startMonth, int finishMonth)
        {
            return new CrossplatformPeriod(new DateTime(year, startMonth, 1), new DateTime(year, finishMonth, DateTime.DaysInMonth(year, finishMonth)));
        }

        public static CrossplatformPeriod ForYearsRange(int startYear, int finishYear)
        {
            return new CrossplatformPeriod(new DateTime(startYear, 1, 1), new DateTime(finishYear, 12, 31));
        }

        public static CrossplatformPeriod ForYear(int year)
        {
            return new CrossplatformPeriod(new DateTime(year, 1, 1), new DateTime(year, 12, 31));
        }

        public static CrossplatformPeriod Since(int year)
        {
            return Since(new DateTime(year, 1, 1));
        }

        public static CrossplatformPeriod Since(DateTime date)
        {
            // The end is the last date of the SQL-compatible range rather than DateTime.MaxValue.
            return new CrossplatformPeriod(date.Date, new DateTime(9999, 12, 31));
        }

        public static CrossplatformPeriod PriorTo(int year)
        {
            return PriorTo(new DateTime(year, 12, 31));
        }

        public static CrossplatformPeriod PriorTo(DateTime date)
        {
            return new CrossplatformPeriod(new DateTime(1753, 1, 1), date);
        }

        public int MonthCount
        {
            // Counts calendar months inclusively. For Nov 2020 to Feb 2021: 2021*12+2 -
            // (2020*12+11) + 1 gives 4.
            get { return EndDate.Year*12 + LastMonthNumber - (StartDate.Year*12 + FirstMonthNumber) + 1; }
        }

        public int FirstMonthNumber
        {
            get { return StartDate.Month; }
        }

        public CrossplatformMonth FirstMonth
        {
            get { return (CrossplatformMonth) FirstMonthNumber; }
        }

        public int LastMonthNumber
        {
            get { return EndDate.Month; }
        }

        public CrossplatformMonth LastMonth
        {
            get { return (CrossplatformMonth) LastMonthNumber; }
        }

        public bool NeedSerialize => true;

        public void Serialize(StringBuilder builder)
        {
        }

        /// <summary>
        /// Taken from StartDate only.
        /// </summary>
        public virtual int Year { get { return StartDate.Year; } }
    }
}
