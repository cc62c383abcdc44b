using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Condition defines a condition for filtering data in a grid column.
	/// </summary>
	public class Condition
	{
		ConditionFilter _owner;
		ConditionOperator _op;
		object _parm;

		/// <summary>
		/// All text comparisons, including Compare on string values, ignore case and use the
		/// current culture.
		/// </summary>
		const StringComparison _rule = StringComparison.CurrentCultureIgnoreCase;

		internal Condition(ConditionFilter owner, Condition src)
		{
			_owner = owner;
			if (src != null)
			{
				_parm = src.Parameter;
				_op = src.Operator;
			}
		}

		internal Condition(ConditionFilter owner)
			: this(owner, null)
		{
		}

		/// <summary>
		/// Gets a boolean value that indicates whether the condition is active (that is, whether it affects filtering).
		/// </summary>
		public bool IsActive
		{
			// Active only with both an operator and a parameter; DBNull counts as a parameter
			// here.
			get { return (_parm != null) && (_op != ConditionOperator.None); }
		}

		/// <summary>
		/// Gets or sets the condition operator.
		/// </summary>
		public ConditionOperator Operator
		{
			get { return _op; }
			set { _op = value; }
		}

		/// <summary>
		/// Gets or sets the parameter used in comparing column data with this condition's operator.
		/// </summary>
		public object Parameter
		{
			get { return _parm; }
			set { _parm = value; }
		}

		/// <summary>
		/// Clears the filter by assigning <see cref="ConditionOperator.None"/> and clearing the <see cref="Parameter"/> value.
		/// </summary>
		public void Clear()
		{
			Operator = ConditionOperator.None;
			Parameter = null;
		}

		/// <summary>
		/// Determines whether the value matches the <see cref="Operator"/> and <see cref="Parameter"/> criterias.
		/// </summary>
		/// <param name="value">The data item to check.</param>
		/// <returns><c>true</c> if the value matches the criteria, <c>false</c> otherwise.</returns>
		public bool Apply(object value)
		{
			// no condition
			if (_parm == null || _op == ConditionOperator.None)
				return true;

			bool valueIsNull = (value == null || value == DBNull.Value);
			// An empty-string parameter counts as null only against a null or DBNull value, so
			// Equals "" matches empty cells and NotEquals "" excludes them.
			bool parmIsNull = (_parm == null || _parm == DBNull.Value || (valueIsNull && object.Equals(_parm, string.Empty)));

			switch (_op)
			{
				case ConditionOperator.None:
					return true;
				case ConditionOperator.Equals:
					if (valueIsNull || parmIsNull)
						return (valueIsNull == parmIsNull);
					else
						return Compare(value, _parm) == 0;
				case ConditionOperator.NotEquals:
					if (valueIsNull || parmIsNull)
						return (valueIsNull != parmIsNull);
					else
						return Compare(value, _parm) != 0;
				case ConditionOperator.GreaterThan:
					if (valueIsNull || parmIsNull)
						return false;
					else
						return Compare(value, _parm) > 0;
				case ConditionOperator.LessThan:
					if (valueIsNull || parmIsNull)
						return false;
					else
						return Compare(value, _parm) < 0;
				// With a null on either side, the or-equal operators match only when both sides
				// are null.
				case ConditionOperator.GreaterThanOrEqualTo:
					if (valueIsNull || parmIsNull)
						return (valueIsNull == parmIsNull);
					else
						return Compare(value, _parm) >= 0;
				case ConditionOperator.LessThanOrEqualTo:
					if (valueIsNull || parmIsNull)
						return (valueIsNull == parmIsNull);
					else
						return Compare(value, _parm) <= 0;
				// Null values never pass any text operator, DoesNotContain included.
				case ConditionOperator.Contains:
					if (valueIsNull || parmIsNull)
						return false;
					return value.ToString().IndexOf(_parm.ToString(), _rule) > -1;
				case ConditionOperator.DoesNotContain:
					if (valueIsNull || parmIsNull)
						return false;
					return value.ToString().IndexOf(_parm.ToString(), _rule) < 0;
				case ConditionOperator.BeginsWith:
					if (valueIsNull || parmIsNull)
						return false;
					return value.ToString().StartsWith(_parm.ToString(), _rule);
				case ConditionOperator.EndsWith:
					if (valueIsNull || parmIsNull)
						return false;
					return value.ToString().EndsWith(_parm.ToString(), _rule);
			}
			// Operator values outside the cases above match every value.
			return true;
		}

		/// <summary>
		/// Strings compare as text against the parameter's ToString. Otherwise the parameter is
		/// converted to the value's type, failing that the value to the parameter's type; e.g. int
		/// 5 against "10" compares 5 with 10 and gives a negative result. If neither side can be
		/// compared, 0 is returned, which Equals treats as a match.
		/// </summary>
		private static int Compare(object o1, object o2)
		{
			if (o1 == null || o1 == DBNull.Value)
				o1 = string.Empty;
			string s1 = o1 as string;
			if (s1 != null)
			{
				return string.Compare(s1, o2.ToString(), _rule);
			}

			bool comparingError = false;
			try
			{
				o2 = Convert.ChangeType(o2, o1.GetType());
			}
			catch (Exception)
			{
				comparingError = true;
			}
			if (comparingError)
			{
				try
				{
					o1 = Convert.ChangeType(o1, o2.GetType());
				}
				catch (Exception)
				{
				}
			}
			try
			{
				return ((IComparable)o1).CompareTo(o2);
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
