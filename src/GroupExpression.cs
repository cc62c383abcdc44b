using System;
using System.Collections;
using System.Collections.Generic;
using C1.Win.FlexGrid;

// ExpressionAliasProvider for Tree subitems expression conversion.
// - Using Group RowView
// - Expression Data Type
//     String : Using DataType.
//     internalItemData : Judging by the value of the grid.
// - Tree subitems : external items (out_item).
//     Using IEnumerable<out_item> for Sum(param, _fromCol,  _toCol , fuction)
internal class GroupExpression : DataSourceBinding
{
    private GridContext _accessor;
    private const string ITEM_NAME = "Group";
    /// <summary>
    /// -1 means no range is set and the whole row collection is used as the source.
    /// </summary>
    private int _itemFrom = -1;
    private int _itemTo = -1;

    public GroupExpression(GridContext gridAccesor)
    {
        _accessor = gridAccesor;
        Name = ITEM_NAME;
    }

    public string Name { get; private set; }


    // Tree subitems (IEnumerable<external item>)
    // 
    protected override object DataSourceObject
    {
        get
        {
            // Once EvaluateRange has set a range, it stays in effect for later reads of the data
            // source.
            if (_itemFrom != -1)
                return GroupItems(_accessor.Rows);
            return _accessor.Rows;
        }
    }

    protected override string DataMemberName
    {
        get { return null; }
    }

    // Tree subitems Design Name is "Group"
    // 
    public override void SetTarget(object target)
    {
        if (_accessor == null || _accessor.Grid == null)
        {
            Name = ITEM_NAME;
        }
        else
        {
            Name = _accessor.Grid.Name + ITEM_NAME;
        }
        base.SetTarget(target);
    }


    // Tree subitems (IEnumerable<external item>) using for Sum(param, _fromCol,  _toCol , fuction)
    // 
    internal IEnumerable GroupItems(object source)
    {
        IEnumerable enumerableSource = source as IEnumerable;
        if (enumerableSource == null)
        {
            // A non-enumerable source yields a single null item rather than an empty sequence.
            yield return null;
        }
        else
        {
            int rowIndex = 0;
            foreach (object item in enumerableSource)
            {
                // Both bounds are inclusive: from 2 to 4 yields the items at positions 2, 3 and 4.
                if (rowIndex >= _itemFrom && rowIndex <= _itemTo)
                {
                    // OutlineRow(Row) -> (Row) Data (DataView Data)
                    Row subRow = item as Row;
                    // Rows bound to data yield their underlying record; unbound rows and non-row
                    // items are yielded as they are.
                    if (subRow != null && subRow.DataIndex > -1)
                    {
                        yield return subRow.DataSource;
                    }
                    else
                    {
                        yield return item;
                    }
                }
                rowIndex++;
            }
        }
        yield break;
    }

    public object EvaluateRange(object itemContext, string expression, int fromIndex, int toIndex)
    {
        // The range must be set before the data source is applied, because DataSourceObject reads
        // it.
        _itemFrom = fromIndex;
        _itemTo = toIndex;
        if (Target == null)
        {
            LoadExpressionCollection();
        }
        else
        {
            ApplyDataSource();
            ApplyDataMember();
        }
        InvokeUpdate(Name, expression);
        SetProperty("ItemContext", itemContext);
        return InvokeEvaluate(Name);
    }
}
