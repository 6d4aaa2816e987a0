using System;
using System.Data;
using System.Globalization;

namespace touch.tools
{
    public static class Utils
    {
        /// <summary>The number in s, or 0 when s is empty or not a number.</summary>
        public static double toDouble(string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>The number in s, or 0 when s is empty or not a number.</summary>
        public static decimal toDecimal(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static decimal ToDecimal(this string s)
        {
            return toDecimal(s);
        }

        public static decimal ToDecimal(this double d)
        {
            return Convert.ToDecimal(d);
        }

        public static string Reverse(string s)
        {
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>Rounds away from zero to the given number of decimals.</summary>
        public static decimal RoundUp(decimal d, sbyte decimals)
        {
            decimal scale = Pow10(decimals);
            return Math.Sign(d) * Math.Ceiling(Math.Abs(d) * scale) / scale;
        }

        /// <summary>Cuts towards zero at the given number of decimals.</summary>
        public static decimal RoundDown(decimal d, sbyte decimals)
        {
            decimal scale = Pow10(decimals);
            return Math.Truncate(d * scale) / scale;
        }

        /// <summary>Rounds half away from zero, as people do by hand.</summary>
        public static decimal RoundEx(decimal d, sbyte decimals)
        {
            return Math.Round(d, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>The value of an arithmetic expression such as "3600*5/(150*100)".</summary>
        public static object Eval(string expression)
        {
            return new DataTable().Compute(expression, "");
        }

        private static decimal Pow10(sbyte decimals)
        {
            decimal scale = 1;
            for (int i = 0; i < decimals; i++)
                scale *= 10;
            return scale;
        }
    }
}
