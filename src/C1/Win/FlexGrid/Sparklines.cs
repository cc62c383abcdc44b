// C1FlexGridBase.EngineCalls.cs imports this namespace. The sparkline types the grid uses are declared in
// C1.Win.FlexGrid itself (Sparkline, SparklineStyles, SparklineKind): inside C1.Win.FlexGrid a
// type named Sparkline declared anywhere else would be hidden by the namespace C1.Win.Sparkline.
namespace C1.Win.FlexGrid.Sparklines
{
}
