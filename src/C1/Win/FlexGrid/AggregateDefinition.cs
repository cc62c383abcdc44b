using System.ComponentModel;
using System.Drawing.Design;
using C1.Win.FlexGrid.Util;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Description of column or cell for footer.
    /// </summary>
    [TypeConverter(typeof(DisablePropConverter))]
    public class AggregateDefinition
    {
        int _columnIndex = -1;
        string _caption = "";
        string _propertyName = "";
        string _expression = "";
        AggregateEnum _aggregate = AggregateEnum.None;

        /// <summary>
        /// Tells footer what its owner <see cref="C1FlexGridBase"/>.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1FlexGridBase View { get; set; }

        #region PropertyName
        /// <summary>
        /// Gets or sets the name of column should be used. 
        /// It is used if Column property is not filled (equals -1).
        /// </summary>
        [C1Description("FootersAggregateDefPropName", "Gets or sets the name of column should be used. It is used if Column property is not filled (equals -1).")]
        [C1Category("Column")]
        [DefaultValue("")]
        public string PropertyName
        {
            get
            {
                return _propertyName ?? "";
            }
            set
            {
                // Comparison uses the raw field, so setting null over "" counts as a change and
                // triggers a refresh even though the getter returns "" both times.
                if (_propertyName != value)
                {
                    _propertyName = value;
                    // Every setter in this class follows the same rule: refresh footers only on a
                    // real change and only when a View is attached; detached definitions change
                    // silently.
                    if(View != null)
                        View.UpdateFooters();
                }
            }
        }

        /// <summary>
        /// PropertyName is read-only in the designer once Column holds an index of 0 or more; -1
        /// means the column is chosen by name instead.
        /// </summary>
        internal bool IsPropertyNameReadOnly()
        {
            return Column > -1;
        }
        #endregion

        #region Column
        /// <summary>
        /// Gets or sets the index of column should be used.
        /// </summary>
        [C1Description("FootersAggregateDefColumn", "Gets or sets the index of column should be used.")]
        [C1Category("Column")]
        [DefaultValue(-1)]
        public int Column
        {
            get
            {
                // -1 is the unset marker; any value from 0 upward makes PropertyName ignored, per
                // IsPropertyNameReadOnly.
                return _columnIndex;
            }
            set
            {
                if (_columnIndex != value)
                {
                    _columnIndex = value;
                    if (View != null)
                        View.UpdateFooters();
                }
            }
        }
        #endregion

        #region Caption
        /// <summary>
        /// Gets or sets a caption for the cell.
        /// </summary>
        [C1Description("FootersAggregateDefCaption", "Gets or sets a caption for the cell.")]
        [C1Category("Data")]
        [DefaultValue("")]
        public string Caption
        {
            get
            {
                return _caption ?? "";
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    if(View != null)
                        View.UpdateFooters();
                }
            }
        }
        #endregion

        #region Aggregate
        /// <summary>
        /// Gets or sets an aggregate for the cell.
        /// </summary>
        [C1Description("FootersAggregateDefAggregate", "Gets or sets an aggregate for the cell.")]
        [C1Category("Data")]
        [DefaultValue(AggregateEnum.None)]
        public AggregateEnum Aggregate
        {
            get
            {
                return _aggregate;
            }
            set
            {
                if (_aggregate != value)
                {
                    _aggregate = value;
                    if(View != null)
                        View.UpdateFooters();
                }
            }
        }
        #endregion

        #region Expression
        /// <summary>
        /// Gets or sets en expression for the cell. 
        /// It is used if the Aggregate property is not set (equals AggregateEnum.None).
        /// </summary>
        [C1Description("FootersAggregateDefExpression", "Gets or sets en expression for the cell. It is used if the Aggregate property is not set (equals AggregateEnum.None).")]
        [C1Category("Data")]
        [DefaultValue("")]
        [Browsable(true)]      
        [Editor("C1.Win.FlexGrid.Design.ExpressionEditor", typeof(UITypeEditor))]
        public string Expression
        {
            get
            {
                // Unlike the other string getters, this returns the field as is, so a null
                // assigned here reads back as null.
                return _expression;
            }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    if(View != null)
                        View.UpdateFooters();
                }
            }
        }

        /// <summary>
        /// Expression is read-only in the designer while any aggregate other than None is set,
        /// matching the rule that the expression applies only when Aggregate is None.
        /// </summary>
        internal bool IsExpressionReadOnly()
        {
            return Aggregate != AggregateEnum.None;
        }
        #endregion

    }
}
