/*
 * Models a monetary amount with an optional currency, where each currency's Conversion factor
 * relates it to a common base and a null currency counts as factor 1. Arithmetic and comparison
 * operators against another Price first convert the right operand into the left operand's
 * currency, and the result keeps the left currency, while operators against a decimal use the raw
 * Value. Fee arrays are grouped by GroupIndex, summed per group with AppliedFee addition, then
 * applied in ascending group order or removed in descending order, so removal reverses
 * application. Text output follows the currency's format string, and short forms with K, M, B and
 * T suffixes can be produced and parsed back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using ProtoBuf;
using Coffee.Common;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class Price
    {
        [ProtoMember(1)]
        [DataMember]
        public decimal Value { get; private set; }
        [ProtoMember(2)]
        [DataMember]
        public CurrencyData Currency { get; private set; }

        #region ChangeCurrency
        /// <summary>
        /// Returns a new Price whose amount is Value × old factor / new factor; for example 10 at
        /// factor 2 into a currency at factor 4 gives 5. It returns null when either factor is
        /// zero, so callers must handle a null result.
        /// </summary>
        public Price ConvertTo(CurrencyData currency)
        {
            decimal newConversion = currency == null ? 1 : currency.Conversion;
            decimal oldConversion = Currency == null ? 1 : Currency.Conversion;
            if (newConversion == 0 || oldConversion == 0)
                return null;
            return Price.Create(Value * oldConversion / newConversion, currency);
        }
        /// <summary>
        /// Same rescaling as ConvertTo but applied to this instance in place; returns false and
        /// leaves it unchanged when either factor is zero.
        /// </summary>
        public bool ChangeTo(CurrencyData currency)
        {
            decimal newConversion = currency == null ? 1 : currency.Conversion;
            decimal oldConversion = Currency == null ? 1 : Currency.Conversion;
            if (newConversion == 0 || oldConversion == 0)
                return false;

            Value = Value * oldConversion / newConversion;
            Currency = currency;
            return true;
        }
        #endregion

        #region Clone
        public static Price Clone(Price price)
        {
            if (price == null)
                return null;
            return Price.Create(price.Value, price.Currency);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Uses the currency's format string, or the global default when there is no currency,
        /// together with the global number format instead of the current culture.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString(Currency == null ? GlobalSettings.DefaultCurrencyFormat : Currency.FormatString, GlobalSettings.NumberFormat);
        }
        /// <summary>
        /// Without the currency, formats with only the first run of digit placeholder, comma and
        /// dot characters found in the currency format, falling back to "##,0.##" when the format
        /// has no such run.
        /// </summary>
        public string ToString(bool currencyIncluded)
        {
            if (currencyIncluded)
                return ToString();
            else
            {
                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Currency == null ? GlobalSettings.DefaultCurrencyFormat : Currency.FormatString, @"([0#,\.]+)");
                if (!match.Success)
                    return Value.ToString("##,0.##", GlobalSettings.NumberFormat);
                else
                    return Value.ToString(match.Groups[1].Value, GlobalSettings.NumberFormat);
            }
        }
        /// <summary>
        /// Chooses the scale by absolute value but divides the signed Value, so negatives keep
        /// their sign; 1,234,567 with two decimal digits becomes 1.23 followed by the million
        /// suffix. The built pattern ends with the suffix and a space, and when the currency is
        /// included it replaces the numeric run inside the currency format.
        /// </summary>
        public string ToShortString(int decimalDigits = 11, bool currencyIncluded = true, string ThousandReplacer = "K", string MillionReplacer = "M", string BillionReplacer = "B", string TrillionReplacer = "T")
        {
            string suffix;
            decimal value = Math.Abs(Value);

            if (value >=1000000000000)
            {
                suffix = TrillionReplacer;
                value = Value / 1000000000000;
            }
            else if (value >=1000000000)
            {
                suffix = BillionReplacer;
                value = Value / 1000000000;
            }
            else if (value >= 1000000)
            {
                suffix = MillionReplacer;
                value = Value / 1000000;
            }
            else if (value >= 1000)
            {
                suffix = ThousandReplacer;
                value = Value / 1000;
            }
            else
            {
                suffix = "";
                value = Value;
            }
            // With decimalDigits 0 the string stays ".", so the pattern gets no fractional part
            // and the value is rounded to a whole number.
            string decimals = ".";
            for (int i = 0; i < decimalDigits; i++)
                decimals += "#";
            suffix = "##,0" + (decimals.Length > 1 ? decimals : "") + suffix + " ";
            return value.ToString(currencyIncluded ? Regex.Replace(Currency == null ? GlobalSettings.DefaultCurrencyFormat : Currency.FormatString, @"([0#,\.]+)", suffix) : suffix, GlobalSettings.NumberFormat);
        }
        #endregion

        #region Parse
        /// <summary>
        /// Strips every character that is not a sign, digit, comma, dot or a character of a
        /// replacer string, then reads the last character as a scale suffix: "1.5K" becomes 1.5 ×
        /// 1000 = 1500. Without a suffix the whole cleaned text is parsed, and decimal.Parse throws
        /// on text it cannot read. The given currency is attached without conversion.
        /// </summary>
        public static Price Parse(string input, CurrencyData currency, string ThousandReplacer = "K", string MillionReplacer = "M", string BillionReplacer = "B", string TrillionReplacer = "T")
        {
            input = Regex.Replace(input, @"([^\+\-0-9,\." + ThousandReplacer + MillionReplacer + BillionReplacer + TrillionReplacer + "])", "");
            string end = input.Substring(input.Length - 1);
            string text = input.Length > 1 ? input.Substring(0, input.Length - 1) : "";
            Price price = new Price();
            if (end == TrillionReplacer)
                price.Value = decimal.Parse(text, GlobalSettings.NumberFormat) * 1000000000000;
            else if (end == BillionReplacer)
                price.Value = decimal.Parse(text, GlobalSettings.NumberFormat) * 1000000000;
            else if (end == MillionReplacer)
                price.Value = decimal.Parse(text, GlobalSettings.NumberFormat) * 1000000;
            else if (end == ThousandReplacer)
                price.Value = decimal.Parse(text, GlobalSettings.NumberFormat) * 1000;
            else
                price.Value = decimal.Parse(text + end, GlobalSettings.NumberFormat);
            price.Currency = currency;
            return price;
        }
        #endregion

        #region ToString
        /// <summary>
        /// Converts into the given currency before formatting, so the text shows the equivalent
        /// amount in that currency.
        /// </summary>
        public string ToString(CurrencyData currency)
        {
            return ConvertTo(currency).ToString();
        }
        #endregion

        #region Clone
        public Price Clone()
        {
            return Price.Clone(this);
        }
        #endregion

        #region Calculate
        /// <summary>
        /// Each group starts from an empty percentage fee carrying its own index, so the summed fee
        /// keeps that index. Within a group amounts add, and across groups they compound: 100 with
        /// 10% in group 0 and 10% in group 1 gives 110 then 121, whereas both in one group give
        /// 120.
        /// </summary>
        public static Price operator +(Price price, AppliedFee[] fees)
        {
            Dictionary<uint, AppliedFee> container = new Dictionary<uint, AppliedFee>();
            for (int i = 0; i < fees.Length; i++)
            {
                if (!container.ContainsKey(fees[i].GroupIndex))
                    container[fees[i].GroupIndex] = AppliedFee.Create(0, fees[i].GroupIndex, FeeTypes.Unknown, string.Empty, 0);
                container[fees[i].GroupIndex] += fees[i];
            }
            fees = new AppliedFee[container.Count];
            container.Values.CopyTo(fees, 0);
            // Sorts the group sums by ascending index so lower groups are applied first.
            for (int i = 0; i < fees.Length - 1; i++)
                for (int j = i + 1; j < fees.Length; j++)
                    if (fees[i].GroupIndex > fees[j].GroupIndex)
                    {
                        AppliedFee test = fees[i];
                        fees[i] = fees[j];
                        fees[j] = test;
                    }


            for (int i = 0; i < fees.Length; i++)
                price += fees[i];
            return price;
        }
        /// <summary>
        /// Inverse of the array + operator: the same grouping, but groups are removed from the
        /// highest index down, so 121 minus the two-group fees above returns 100.
        /// </summary>
        public static Price operator -(Price price, AppliedFee[] fees)
        {
            Dictionary<uint, AppliedFee> container = new Dictionary<uint, AppliedFee>();
            for (int i = 0; i < fees.Length; i++)
            {
                if (!container.ContainsKey(fees[i].GroupIndex))
                    container[fees[i].GroupIndex] = AppliedFee.Create(0, fees[i].GroupIndex, FeeTypes.Unknown, string.Empty, 0);
                container[fees[i].GroupIndex] += fees[i];
            }
            fees = new AppliedFee[container.Count];
            container.Values.CopyTo(fees, 0);
            for (int i = 0; i < fees.Length - 1; i++)
                for (int j = i + 1; j < fees.Length; j++)
                    if (fees[i].GroupIndex < fees[j].GroupIndex)
                    {
                        AppliedFee test = fees[i];
                        fees[i] = fees[j];
                        fees[j] = test;
                    }


            for (int i = 0; i < fees.Length; i++)
                price -= fees[i];
            return price;
        }
        /// <summary>
        /// Returns one fixed fee per input fee, ordered by group, each measured against the running
        /// price reached after all lower groups: base 100 with 10% and 5% in group 0 and 10% in
        /// group 1 gives fixed 10, 5 and 11.5. Fees within a group share one base, and the running
        /// price grows by the group's summed fee only after the whole group is processed; this
        /// Price itself is not changed.
        /// </summary>
        public AppliedFee[] GetFixedFees(AppliedFee[] fees)
        {
            Dictionary<uint, List<AppliedFee>> containers = new Dictionary<uint, List<AppliedFee>>();
            for (int i = 0; i < fees.Length; i++)
            {
                if (!containers.ContainsKey(fees[i].GroupIndex))
                    containers[fees[i].GroupIndex] = new List<AppliedFee>();
                containers[fees[i].GroupIndex].Add(fees[i]);
            }

            List<AppliedFee>[] arr = new List<AppliedFee>[containers.Count];
            containers.Values.CopyTo(arr, 0);

            for (int i = 0; i < arr.Length - 1; i++)
                for (int j = i + 1; j < arr.Length; j++)
                    if (arr[i][0].GroupIndex > arr[j][0].GroupIndex)
                    {
                        List<AppliedFee> test = arr[i];
                        arr[i] = arr[j];
                        arr[j] = test;
                    }

            List<AppliedFee> result = new List<AppliedFee>();
            Price current = this.Clone();
            for (int i = 0; i < arr.Length; i++)
            {
                AppliedFee temp = new AppliedFee();
                for (int j = 0; j < arr[i].Count; j++)
                {
                    result.Add(arr[i][j].ToFixed(current));
                    temp += arr[i][j];
                }
                current += temp;
            }

            return result.ToArray();
        }
        #endregion

        #region Operators

        #region Price
        /// <summary>
        /// The result is in obj1's currency. A null operand yields a copy of the other one, and if
        /// obj2 cannot be converted because a factor is zero, obj2 is ignored and a copy of obj1 is
        /// returned.
        /// </summary>
        public static Price operator +(Price obj1, Price obj2)
        {
            if (obj1 == null)
                return Price.Clone(obj2);
            if (obj2 == null)
                return Price.Clone(obj1);
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return Price.Clone(obj1);
            return Price.Create(obj1.Value + temp.Value, obj1.Currency);
        }
        public static Price operator -(Price obj1, Price obj2)
        {
            if (obj1 == null)
                return Price.Clone(obj2);
            if (obj2 == null)
                return Price.Clone(obj1);
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return Price.Clone(obj1);
            return Price.Create(obj1.Value - temp.Value, obj1.Currency);
        }
        #endregion

        #region decimal
        /// <summary>
        /// A decimal operand is taken as an amount in the Price's own currency and the currency is
        /// kept; a null Price gives null.
        /// </summary>
        public static Price operator +(Price obj, decimal value)
        {
            if (obj == null)
                return null;
            return Price.Create(obj.Value + value, obj.Currency);
        }
        public static Price operator -(Price obj, decimal value)
        {
            return obj + (-value);
        }
        public static Price operator *(Price obj, decimal value)
        {
            if ((object)obj == null)
                return null;
            return Price.Create(obj.Value * value, obj.Currency);
        }
        /// <summary>
        /// Division and remainder by zero return null instead of throwing.
        /// </summary>
        public static Price operator /(Price obj, decimal value)
        {
            if (obj == null || value == 0)
                return null;
            return Price.Create(obj.Value / value, obj.Currency);
        }
        public static Price operator %(Price obj, decimal value)
        {
            if (obj == null || value == 0)
                return null;
            return Price.Create(obj.Value % value, obj.Currency);
        }
        public static Price operator +(decimal value, Price obj)
        {
            return obj + value;
        }
        public static Price operator -(decimal value, Price obj)
        {
            if (obj == null)
                return null;
            return Price.Create(value - obj.Value, obj.Currency);
        }
        public static Price operator *(decimal value, Price obj)
        {
            return obj * value;
        }
        #endregion

        #region One Side
        /// <summary>
        /// Unlike the other operators, increment and decrement change this instance in place and
        /// return it.
        /// </summary>
        public static Price operator ++(Price obj)
        {
            if (obj == null)
                return null;
            obj.Value++;
            return obj;
        }
        public static Price operator --(Price obj)
        {
            if (obj == null)
                return null;
            obj.Value--;
            return obj;
        }
        #endregion

        #region Compare

        #region Price
        /// <summary>
        /// Compares after converting obj2 into obj1's currency; the object casts keep the null
        /// checks from calling this operator again. Prices that cannot be converted count as
        /// unequal.
        /// </summary>
        public static bool operator ==(Price obj1, Price obj2)
        {
            if ((object)obj1 == null && (object)obj2 == null)
                return true;
            if ((object)obj1 == null || (object)obj2 == null)
                return false;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return false;
            return obj1.Value == temp.Value;
        }
        public static bool operator !=(Price obj1, Price obj2)
        {
            if (obj1 == null && obj2 == null)
                return false;
            if (obj1 == null || obj2 == null)
                return true;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return true;
            return obj1.Value != temp.Value;
        }
        #endregion

        #region decimal
        /// <summary>
        /// Compares the raw Value with no currency conversion, so a Price equals 5 whenever its
        /// amount is 5 in any currency; a null Price never equals a decimal.
        /// </summary>
        public static bool operator ==(Price obj, decimal value)
        {
            if (obj == null)
                return false;
            return obj.Value == value;
        }
        public static bool operator !=(Price obj, decimal value)
        {
            if (obj == null)
                return true;
            return obj.Value != value;
        }
        public static bool operator ==(decimal value, Price obj)
        {
            return obj == value;
        }
        public static bool operator !=(decimal value, Price obj)
        {
            return obj != value;
        }
        #endregion

        #region < >
        /// <summary>
        /// Ordering comparisons return false whenever an operand is null or conversion fails, so
        /// for such pairs both a &lt; b and a &gt;= b are false.
        /// </summary>
        public static bool operator >(Price obj1, Price obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return false;
            return obj1.Value > temp.Value;
        }
        public static bool operator <(Price obj1, Price obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return false;
            return obj1.Value < temp.Value;
        }
        public static bool operator >=(Price obj1, Price obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return false;
            return obj1.Value >= temp.Value;
        }
        public static bool operator <=(Price obj1, Price obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            Price temp = obj2.ConvertTo(obj1.Currency);
            if (temp == null)
                return false;
            return obj1.Value <= temp.Value;
        }
        public static bool operator >(Price obj, decimal value)
        {
            if (obj == null)
                return false;
            return obj.Value > value;
        }
        public static bool operator <(Price obj, decimal value)
        {
            if (obj == null)
                return false;
            return obj.Value < value;
        }
        public static bool operator >=(Price obj, decimal value)
        {
            if (obj == null)
                return false;
            return obj.Value >= value;
        }
        public static bool operator <=(Price obj, decimal value)
        {
            if (obj == null)
                return false;
            return obj.Value <= value;
        }
        /// <summary>
        /// Reversed-operand forms swap the comparison so the Price stays on the left.
        /// </summary>
        public static bool operator >(decimal value, Price obj)
        {
            return obj < value;
        }
        public static bool operator <(decimal value, Price obj)
        {
            return obj > value;
        }
        public static bool operator >=(decimal value, Price obj)
        {
            return obj <= value;
        }
        public static bool operator <=(decimal value, Price obj)
        {
            return obj >= value;
        }
        #endregion

        #region ^ change currency
        /// <summary>
        /// Returns a converted copy, or null when either currency factor is zero; the left price is
        /// not changed.
        /// </summary>
        public static Price operator ^(Price price, CurrencyData currency)
        {
            if ((object)price == null)
                return null;
            return price.ConvertTo(currency);
        }
        #endregion

        #endregion

        #endregion

        #region Others
        /// <summary>
        /// Delegates to the Price or decimal equality operators; any other type, including a boxed
        /// int, fails the unboxing to decimal and is treated as not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj is Price)
                return this == (Price)obj;
            try
            {
                return this == (decimal)obj;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
        /// <summary>
        /// Hashes the amount expressed at factor 1, so the same amount held in two currencies maps
        /// to one hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ConvertTo(null).Value.GetHashCode();
        }
        #endregion
        #region Create
        /// <summary>
        /// The parameterless constructor gives 0 with no currency; these factories set both the
        /// amount and the currency.
        /// </summary>
        public static Price Create(decimal value, CurrencyData currency)
        {
            Price result = new Price();
            result.Value = value;
            result.Currency = currency;
            return result;
        }
        public static Price Create(decimal value)
        {
            return Price.Create(value, null);
        }
        public Price()
        {
            Value = 0;
            Currency = null;
        }
        #endregion

        #region Convert
        /// <summary>
        /// Wraps this Price as a fixed-only fee with group 0 and Unknown type.
        /// </summary>
        public AppliedFee ToAppliedFee(string name)
        {
            return AppliedFee.Create(name, this);
        }
        public AppliedFee ToAppliedFee()
        {
            return AppliedFee.Create(this);
        }
        public static explicit operator AppliedFee(Price data)
        {
            return AppliedFee.Create(data);
        }
        /// <summary>
        /// A null Price converts to an empty string instead of throwing.
        /// </summary>
        public static implicit operator string(Price data)
        {
            if ((object)data == null)
                return string.Empty;
            return data.ToString();
        }
        #endregion
    }
}
