/*
 * Accumulates one running aggregate over a stream of cell values and reports it as a decimal.
 * Tally is called once per value with the aggregate function; it skips null and DBNull and updates
 * only the fields that function uses, and Value later derives the result from them. Sum, Average
 * and the variance functions share _sum and _cnt, so mixing functions on one instance mixes their
 * totals, and Value must be asked for the function that was tallied. Being a struct, a copy keeps
 * its own totals but shares the distinct-value set once that set exists.
 */
using System;
using System.Collections.Generic;

namespace C1.Win.FlexGrid
{
    internal struct GridTally
    {
        private decimal _sum;   // sum of all tallied values
        private decimal _cnt;   // count of all tallied values
        private decimal? _max;  // max tallied value
        private decimal? _min;  // min tallied value
        private double _sum2;   // sum of all tallied values squared

        // unique values
        private HashSet<string> _values;

        // utility method to convert a value into a decimal
        private bool TryConvertToDecimal(object value, out decimal decimalValue)
        {
            double doubleValue = 0;
            return TryConvertToDecimal(value, out doubleValue, out decimalValue);
        }
        /// <summary>
        /// Values that coerce to NaN or infinity are rejected; a finite double beyond decimal's
        /// range makes the cast throw OverflowException.
        /// </summary>
        private bool TryConvertToDecimal(object value, out double doubleValue, out decimal decimalValue)
        {
            doubleValue = Util.Types.CoerceDouble(value);
            decimalValue = default(decimal);
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
                return false;
            decimalValue = (decimal)doubleValue;
            return true;
        }

        // update the tally by taking the given value
        public void Tally(AggregateEnum function, object data)
        {
            Double doubleData;
            decimal decimalData;
            // Omit null and DBNull.Value
            if (data == null || data == DBNull.Value) return;
            switch (function)
            { 
                case AggregateEnum.Sum:
                    if (TryConvertToDecimal(data, out decimalData))
                    {
                        _sum += decimalData;
                    }
                    break;
                // Count takes every non-null value, numeric or not, whereas Average counts only
                // values that convert.
                case AggregateEnum.Count:
                    _cnt++;
                    break;
                case AggregateEnum.CountDistinct:
                    {
                        if (_values == null)
                            _values = new HashSet<string>();
                        // Distinctness is by string form, so the number 1 and the text "1" count
                        // once.
                        var s = data.ToString();
                        if (!_values.Contains(s))
                            _values.Add(s);
                    }
                    break;
                case AggregateEnum.Average:
                    if (TryConvertToDecimal(data, out decimalData))
                    {
                        _sum += decimalData;
                        _cnt++;
                    }
                    break;
                case AggregateEnum.Max:
                    if (TryConvertToDecimal(data, out decimalData))
                    {
                        if (_max == null || decimalData > _max)
                            _max = decimalData;
                    }
                    break;
                case AggregateEnum.Min:
                    if (TryConvertToDecimal(data, out decimalData))
                    {
                        if (_min == null || decimalData < _min)
                            _min = decimalData;
                    }
                    break;
                case AggregateEnum.Std:
                case AggregateEnum.Var:
                case AggregateEnum.StdPop:
                case AggregateEnum.VarPop:
                    if (TryConvertToDecimal(data, out doubleData, out decimalData))
                    {
                        _sum += decimalData;
                        // The sum of squares is kept as a double, so it has double precision even
                        // though the plain sum is decimal.
                        _sum2 += doubleData * doubleData;
                        _cnt++;
                    }
                    break;
            }
        }

        // retrieve the value of the tally
        public decimal Value(AggregateEnum function)
        {
            switch (function)
            {
                case AggregateEnum.Sum:
                    return _sum;
                case AggregateEnum.Count:
                    return _cnt;
                case AggregateEnum.CountDistinct:
                    return _values == null ? 0 : _values.Count;
                case AggregateEnum.Average:
                    return _cnt != 0 ? _sum / _cnt : 0;
                case AggregateEnum.Max:
                    return (_max != null) ? _max.Value : 0;
                case AggregateEnum.Min:
                    return (_min != null) ? _min.Value : 0;
                case AggregateEnum.VarPop:
                    // Population variance is mean of squares minus square of mean; values 2 and 4
                    // give 20/2 - 3*3 = 1. A single value returns 0.
                    if (_cnt <= 1) return 0;
                    decimal avg = _sum / _cnt;
                    return (decimal)_sum2 / _cnt - avg * avg;
                case AggregateEnum.StdPop:
                    if (_cnt <= 1) return 0;
                    return (decimal)Math.Sqrt((double)this.Value(AggregateEnum.VarPop));
                case AggregateEnum.Var:
                    if (_cnt <= 1) return 0;
                    // Sample variance rescales by n/(n-1); for 2 and 4 that is 1 * 2 / 1 = 2, and
                    // Std is then its square root.
                    return this.Value(AggregateEnum.VarPop) * _cnt / (_cnt - 1);
                case AggregateEnum.Std:
                    if (_cnt <= 1) return 0;
                    return (decimal)Math.Sqrt((double)this.Value(AggregateEnum.Var));
                default:
                    return 0;
            }
        }
    }
}
