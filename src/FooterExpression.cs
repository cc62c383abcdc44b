using System.Collections;
using System.Collections.Generic;
using C1.Win.FlexGrid;

// ExpressionAliasProvider for tree footer expression conversion.
// - Using Group RowView
// - Expression Data Type
//     String : Using DataType.
//     internalItemData : Judging by the value of the grid.
// - TreeFooter : external items (out_item).
//     Using IEnumerable<out_item>
internal class FooterExpression : DataSourceBinding
{
    private GridContext _accessor;
    private const string FOOTER_NAME = "Footer";

    public FooterExpression(GridContext gridAccesor)
    {
        _accessor = gridAccesor;
        Name = FOOTER_NAME;
    }

    public string Name { get; private set; }


    // TreeFooter (IEnumerable<external item>)
    // 
    protected override object DataSourceObject
    {
        get 
        {
            // A grid data source takes priority; only an unbound grid falls back to its own data
            // rows.
            return _accessor.GetDataSource() ?? GetTreeFooterDataSource();
        }
    }

    // (TreeFooter) Design Name 
    // 
    protected override string DataMemberName
    {
        get { return _accessor.GetGridDesignName(); }
    }

    // (TreeFooter) Design Name is "Footer"
    // 
    public override void SetTarget(object target)
    {
        // The footer name is prefixed with the grid name, so a grid named "fg" gives "fgFooter";
        // without a grid it stays "Footer".
        Name = _accessor?.Grid == null ? FOOTER_NAME : _accessor.Grid.Name + FOOTER_NAME;
        base.SetTarget(target);
    }

    // TreeFooter (IEnumerable<external item>)
    // 
    private IEnumerable GetTreeFooterDataSource()
    {
        int rowIndex = 0;
        foreach (Row row in _accessor.Rows)
        {
            // Fixed rows, node rows and internal rows are skipped so totals cover only the
            // scrollable data rows.
            if (rowIndex >= _accessor.Grid.Rows.Fixed && !row.IsNode && !row.IsInternal)
            {
                yield return row;
            }
            rowIndex++;
        }
    }

    public object Evaluate(object itemContext, string expression)
    {
        // With no target the expression collection is loaded; otherwise the current source and
        // member are reapplied so rows added since the last call are seen.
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
