/*
 * Represents a fee or discount made of a percentage part and an optional fixed Price part, tagged
 * with a source fee id, a group index and a fee type, and serializable through both protobuf and
 * data contracts. The full constructor is private, so callers go through the Create factories,
 * Clone or the parameterless empty fee. Applying a fee to a Price scales by the percentage first
 * and then adds the fixed part, and subtraction undoes that in reverse order. Fees can be summed,
 * split into positive and negative parts, moved to another currency, or restated against a base
 * price as a pure percentage or a pure fixed amount, which Price uses to turn fee lists into
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using System.Web.Script.Serialization;

namespace Coffee.Data
{
    [ProtoContract]
    [DataContract]
    public class AppliedFee
    {
        #region FeeDataID
        [DataMember]
        [ProtoMember(1)]
        public ulong FeeDataID { get; private set; }
        #endregion

        #region Name
        [ProtoMember(2)]
        [DataMember]
        public string Name { get; set; }
        #endregion

        #region PercentageValue
        [DataMember]
        [ProtoMember(3)]
        public decimal PercentageValue { get; set; }
        #endregion

        #region FixedValue
        [DataMember]
        [ProtoMember(4)]
        public Price FixedValue { get; set; }
        #endregion

        #region GroupIndex
        /// <summary>
        /// Orders fee application: Price's array operators sum fees that share a group index and
        /// apply groups in ascending index order, so a later group compounds on the result of
        /// earlier groups.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public uint GroupIndex { get; private set; }
        #endregion

        #region FeeType
        [ProtoMember(6)]
        [DataMember]
        public FeeTypes Type { get; private set; }
        #endregion

        #region PositiveFee
        /// <summary>
        /// Keeps only the parts above zero: a negative percentage becomes 0 and a fixed part that
        /// is not positive is dropped, so -5% with fixed 3 gives 0% with fixed 3. Id, group, type
        /// and name are kept.
        /// </summary>
        [ScriptIgnore]
        public AppliedFee PositiveFee
        {
            get
            { return new AppliedFee(FeeDataID, GroupIndex, Type, Name, PercentageValue > 0 ? PercentageValue : 0, FixedValue != null && FixedValue.Value > 0 ? FixedValue : null); }
        }
        #endregion
        #region NegativeFee
        /// <summary>
        /// Mirror of PositiveFee keeping only the parts below zero, so -5% with fixed 3 gives -5%
        /// with no fixed part; adding the two halves with operator + gives back the original
        /// amounts.
        /// </summary>
        [ScriptIgnore]
        public AppliedFee NegativeFee
        {
            get
            { return new AppliedFee(FeeDataID, GroupIndex, Type, Name, PercentageValue < 0 ? PercentageValue : 0, FixedValue != null && FixedValue.Value < 0 ? FixedValue : null); }
        }
        #endregion

        #region Create
        /// <summary>
        /// Returns null for null input. The name gets a suffix describing the amounts: the
        /// percentage with group separators and at most two decimals, the fixed part in its
        /// currency format, joined by " &amp; " when both are non-zero, or "0%" when neither is;
        /// for example name Service with 10 percent becomes "Service (10%)".
        /// </summary>
        public static AppliedFee Create(FeeData feeData)
        {
            if (feeData == null)
                return null;
            string postFix = null;
            if (feeData.PercentageValue != 0)
                postFix = feeData.PercentageValue.ToString("##,0.##") + "%";
            if (feeData.FixedValue != null && feeData.FixedValue.Value != 0)
                postFix = postFix == null ? feeData.FixedValue.ToString() : postFix + " & " + feeData.FixedValue.ToString();
            if (postFix == null)
                postFix = "0%";
            return new AppliedFee(feeData.ID, feeData.GroupIndex, feeData.Type, feeData.Name + " (" + postFix + ")", feeData.PercentageValue, feeData.FixedValue);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Builds the same amount text that Create appends to the name, without the name or
        /// parentheses; a fee whose fixed part is 0 and percentage is 0 still prints "0%".
        /// </summary>
        public override string ToString()
        {
            string postFix = null;
            if (PercentageValue != 0)
                postFix = PercentageValue.ToString("##,0.##") + "%";
            if (FixedValue != null && FixedValue.Value != 0)
                postFix = postFix == null ? FixedValue.ToString() : postFix + " & " + FixedValue.ToString();
            if (postFix == null)
                postFix = "0%";
            return postFix;
        }
        #endregion

        #region Value
        /// <summary>
        /// A fee with a fixed part reports that amount even if it also has a percentage; the
        /// percentage is returned only when the fixed part is null, so the meaning of this number
        /// depends on which part exists.
        /// </summary>
        [ScriptIgnore]
        public decimal Value
        {
            get
            {
                if (FixedValue != null)
                    return FixedValue.Value;
                return PercentageValue;
            }
        }
        #endregion

        #region Create
        /// <summary>
        /// Percentage-only fee with no fixed part; this overload never returns null.
        /// </summary>
        public static AppliedFee Create(ulong feeDataID, uint groupIndex, FeeTypes type, string name, decimal percent)
        {
            return new AppliedFee(feeDataID, groupIndex, type, name, percent, null);
        }
        /// <summary>
        /// Fixed-only fee; a null value gives null rather than an empty fee.
        /// </summary>
        public static AppliedFee Create(ulong feeDataID, uint groupIndex, FeeTypes type, string name, Price value)
        {
            if (value == null)
                return null;
            return new AppliedFee(feeDataID, groupIndex, type, name, 0, value);
        }
        /// <summary>
        /// Fixed fee with no source id, group 0 and Unknown type; a null value gives null.
        /// </summary>
        public static AppliedFee Create(string name, Price value)
        {
            if (value == null)
                return null;
            return new AppliedFee(0, 0, FeeTypes.Unknown, name, 0, value);
        }
        public static AppliedFee Create(string name, decimal percent)
        {
            return AppliedFee.Create(0, 0, FeeTypes.Unknown, name, percent);
        }
        public static AppliedFee Create(Price value)
        {
            return Create(string.Empty, value);
        }
        public static AppliedFee Create(decimal percent)
        {
            return Create(string.Empty, percent);

        }
        #endregion

        #region Clone
        /// <summary>
        /// Copies the fixed part through Price.Clone, so changing the clone's amount or currency
        /// leaves the source fee untouched.
        /// </summary>
        public static AppliedFee Clone(AppliedFee fee)
        {
            if (fee == null)
                return null;
            return new AppliedFee(fee.FeeDataID, fee.GroupIndex, fee.Type, fee.Name, fee.PercentageValue, Price.Clone(fee.FixedValue));
        }
        public AppliedFee Clone()
        {
            return Clone(this);
        }
        #endregion

        #region IsEmpty
        /// <summary>
        /// Measures the fee against a base price of 1: it is empty when applying it leaves that
        /// price unchanged, as with 0% and no fixed part, while 10% changes 1 by 0.1 and is not
        /// empty.
        /// </summary>
        public bool IsEmpty { get { return ToFixed(Price.Create(1)).Value == 0; } }
        #endregion


        #region Operators

        #region Price
        /// <summary>
        /// Percentage first, then the fixed part: 100 with 10% and fixed 5 gives 100 × 1.1 + 5 =
        /// 115. Price addition converts the fixed part into the price's currency. A null fee
        /// returns a copy of the price, so the caller never gets the input instance back.
        /// </summary>
        public static Price operator +(Price price, AppliedFee fee)
        {
            if (fee == null)
                return Price.Clone(price);
            price *= ((100 + fee.PercentageValue) / 100);
            if (fee.FixedValue != null)
                price += fee.FixedValue;
            return price;
        }
        public static Price operator +(AppliedFee fee, Price price)
        {
            return price + fee;
        }
        /// <summary>
        /// Undoes operator + in reverse order, removing the fixed part before dividing out the
        /// percentage: 115 minus the same fee gives (115 − 5) × 100 / 110 = 100.
        /// </summary>
        public static Price operator -(Price price, AppliedFee fee)
        {
            if (fee == null)
                return Price.Clone(price);
            if (fee.FixedValue != null)
                price -= fee.FixedValue;
            // A -100% fee would make the divisor zero, so in that case the price is left unscaled.
            price *= 100 / (fee.PercentageValue == -100 ? 100 : 100 + fee.PercentageValue);
            return price;
        }
        #endregion

        #region AppliedFee
        /// <summary>
        /// Percentages add rather than compound, so 10% plus 10% gives 20%, and fixed parts sum in
        /// fee1's currency. The result keeps fee1's group index but resets id, type and name; a
        /// null side yields a clone of the other.
        /// </summary>
        public static AppliedFee operator +(AppliedFee fee1, AppliedFee fee2)
        {
            if (fee1 == null)
                return AppliedFee.Clone(fee2);
            if (fee2 == null)
                return AppliedFee.Clone(fee1);
            return new AppliedFee(0, fee1.GroupIndex, FeeTypes.Unknown, string.Empty, fee1.PercentageValue + fee2.PercentageValue, fee1.FixedValue + fee2.FixedValue);
        }
        /// <summary>
        /// Both array forms build a new array, put the single fee in front or at the end, and skip
        /// a null fee or null array; the inputs are not modified.
        /// </summary>
        public static AppliedFee[] operator +(AppliedFee fee, AppliedFee[] fees)
        {
            List<AppliedFee> resultContainer = new List<AppliedFee>();
            if (fee != null)
                resultContainer.Add(fee);
            if (fees != null)
                resultContainer.AddRange(fees);
            return resultContainer.ToArray();
        }
        public static AppliedFee[] operator +(AppliedFee[] fees, AppliedFee fee)
        {
            List<AppliedFee> resultContainer = new List<AppliedFee>();
            if (fees != null)
                resultContainer.AddRange(fees);
            if (fee != null)
                resultContainer.Add(fee);
            return resultContainer.ToArray();
        }
        #endregion

        #region ^ change currency
        /// <summary>
        /// Works on a clone, so the source fee keeps its currency; ChangeTo rescales the clone's
        /// fixed amount by the ratio of the two conversion factors and leaves it as it is if either
        /// factor is zero.
        /// </summary>
        public static AppliedFee operator ^(AppliedFee fee, CurrencyData currency)
        {
            if (fee == null)
                return null;
            fee = AppliedFee.Clone(fee);
            if (fee.FixedValue != null)
                fee.FixedValue.ChangeTo(currency);
            return fee;
        }
        #endregion

        #region Convert
        /// <summary>
        /// The explicit conversions pick out one part only: to decimal gives the percentage (0 for
        /// null), and to Price gives the fixed part itself (null for null); the string conversion
        /// gives ToString, or "0%" for null.
        /// </summary>
        public static explicit operator decimal(AppliedFee fee)
        {
            if (fee == null)
                return 0;
            return fee.PercentageValue;
        }
        public static explicit operator Price(AppliedFee fee)
        {
            if (fee == null)
                return null;
            return fee.FixedValue;
        }
        public static implicit operator string(AppliedFee fee)
        {
            if (fee != null)
                return fee.ToString();
            return "0%";
        }
        public static explicit operator AppliedFee(decimal percent)
        {
            return Create(percent);
        }
        #endregion

        #endregion


        /// <summary>
        /// Expresses the whole fee as one percentage of the given base: 200 with 10% and fixed 20
        /// becomes 200 × 1.1 + 20 = 240, and 240 × 100 / 200 − 100 = 20%. The result has no name,
        /// id, group or type; a null or zero base gives an empty fee.
        /// </summary>
        public AppliedFee ToPercentage(Price price)
        {
            if (price == null || price == 0)
                return new AppliedFee();
            Price result = price + this;
            return Create(result.Value * 100 / price.Value - 100);
        }
        /// <summary>
        /// Expresses the fee as the fixed amount it adds to the given base, in the base's currency:
        /// 200 with 10% and fixed 20 gives 40. Only the name is kept, while id, group and type
        /// reset.
        /// </summary>
        public AppliedFee ToFixed(Price price)
        {
            Price result = price + this;
            return (result - price).ToAppliedFee(Name);
        }

        #region Constructors
        private AppliedFee(ulong feeDataID, uint groupIndex, FeeTypes type, string name, decimal percentageValue, Price fixedValue)
        {
            FeeDataID = feeDataID;
            Name = name;
            PercentageValue = percentageValue;
            FixedValue = fixedValue;
            GroupIndex = groupIndex;
            Type = type;
        }
        /// <summary>
        /// Empty fee: 0%, no fixed part, group 0, Unknown type and an empty name.
        /// </summary>
        public AppliedFee()
        {
            FeeDataID = 0;
            Name = string.Empty;
            PercentageValue = 0;
            FixedValue = null;
            GroupIndex = 0;
            Type = FeeTypes.Unknown;
        }
        #endregion
    }
}
