// Stand-in for the maker's optional expression plug-in (assembly C1.Win.ExpressionEditor), which
// the grid loads by name through AssemblyLoader and reaches only by reflection
// (DataSourceBinding, ReflectiveGridBinding, GroupExpression, FooterExpression,
// RowExpressionAliasProvider). It holds named expressions and evaluates them over the bound data
// with the NCalc evaluator (NuGet package NCalcSync).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using NCalc;
using NCalc.Handlers;

namespace C1.Win.ExpressionEditor
{
    /// <summary>
    /// A set of named expressions evaluated against the current item of a data source.
    /// </summary>
    /// <remarks>
    /// Expressions use NCalc syntax. An identifier (<c>Price</c>, or <c>[Unit Price]</c> when it holds
    /// spaces) names a field of <see cref="ItemContext"/>, an alias added with <see cref="AddAlias"/>, or
    /// another expression of the collection. The one-argument functions <c>Sum</c>, <c>Avg</c>
    /// (<c>Average</c>), <c>Min</c>, <c>Max</c> and <c>Count</c>, and <c>Count()</c>, aggregate their
    /// argument over all the items of <see cref="DataSource"/>.
    /// </remarks>
    public class ExpressionEditorCollection
    {
        private const ExpressionOptions Options = ExpressionOptions.IgnoreCaseAtBuiltInFunctions | ExpressionOptions.AllowNullParameter;

        // name -> expression text, in the order the names were added
        private readonly List<string> _names = new List<string>();
        private readonly Dictionary<string, string> _expressions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // alias -> name
        private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // names being evaluated, to stop expressions that refer to each other in a circle
        private readonly HashSet<string> _evaluating = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // item whose fields the identifiers read
        private object _current;
        private object _theme;

        /// <summary>
        /// Gets or sets the data source whose items the aggregate functions run over
        /// (a list, a <see cref="DataTable"/>, a <see cref="DataSet"/> or any enumerable).
        /// </summary>
        public object DataSource { get; set; }

        /// <summary>
        /// Gets or sets the table of a <see cref="DataSet"/> data source to use; the first table is used when no table has this name.
        /// </summary>
        public string DataMember { get; set; }

        /// <summary>
        /// Gets or sets the item (a data row, a row view or any object) whose fields the expressions read.
        /// </summary>
        public object ItemContext { get; set; }

        /// <summary>
        /// Gets the names of the expressions held, in the order they were added.
        /// </summary>
        public List<string> Columns
        {
            get { return new List<string>(_names); }
        }

        /// <summary>
        /// Sets the expression of <paramref name="name"/>, adding the name if it is new.
        /// </summary>
        public void Update(string name, string expression)
        {
            if (!_expressions.ContainsKey(name))
                _names.Add(name);
            _expressions[name] = expression ?? string.Empty;
        }

        /// <summary>
        /// Removes the expression of <paramref name="name"/> and the aliases of that name.
        /// </summary>
        /// <returns>True when the name was held.</returns>
        public bool Remove(string name)
        {
            if (!_expressions.Remove(name))
                return false;
            _names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            foreach (var alias in _aliases.Where(a => string.Equals(a.Value, name, StringComparison.OrdinalIgnoreCase)).Select(a => a.Key).ToList())
                _aliases.Remove(alias);
            return true;
        }

        /// <summary>
        /// Gives the expression of <paramref name="oldName"/> the name <paramref name="newName"/>; aliases of the old name follow.
        /// </summary>
        /// <returns>True when the old name was held.</returns>
        public bool Rename(string oldName, string newName)
        {
            string expression;
            if (!_expressions.TryGetValue(oldName, out expression))
                return false;
            _expressions.Remove(oldName);
            _expressions[newName] = expression;
            int i = _names.FindIndex(n => string.Equals(n, oldName, StringComparison.OrdinalIgnoreCase));
            _names[i] = newName;
            foreach (var alias in _aliases.Where(a => string.Equals(a.Value, oldName, StringComparison.OrdinalIgnoreCase)).Select(a => a.Key).ToList())
                _aliases[alias] = newName;
            return true;
        }

        /// <summary>
        /// Lets expressions call the field or expression <paramref name="name"/> also <paramref name="alias"/>.
        /// </summary>
        public void AddAlias(string name, string alias)
        {
            _aliases[alias] = name;
        }

        /// <summary>
        /// Evaluates the expression of <paramref name="name"/> for the current <see cref="ItemContext"/>.
        /// </summary>
        /// <returns>The value, or null when the name holds no expression or the expression can't be evaluated
        /// (a syntax error, a name that is neither a field nor an expression, a circular reference).</returns>
        public object Evaluate(string name)
        {
            _current = ItemContext;
            _evaluating.Clear();
            try
            {
                return EvaluateNamed(name);
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the theme of the hosting control, used by the expression editor form.
        /// </summary>
        public void ThemeChanged(object theme)
        {
            _theme = theme;
        }

        /// <summary>
        /// Shows the expression editor for <paramref name="name"/> at <paramref name="location"/> (screen coordinates).
        /// When the user confirms, the edited expression is stored under the name.
        /// </summary>
        /// <param name="name">Name of the expression to edit.</param>
        /// <param name="title">Caption of the editor window.</param>
        /// <param name="readOnly">True to show the expression without letting it be changed.</param>
        /// <param name="location">Where the editor window opens.</param>
        /// <returns>The expression the user confirmed, or null when the editor was cancelled.</returns>
        public string OpenExpressionEditorForm(string name, string title, bool readOnly, Point location)
        {
            string expression;
            _expressions.TryGetValue(name, out expression);
            var fields = FieldNames().Concat(_aliases.Keys).Concat(_names)
                .Where(f => !string.Equals(f, name, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            using (var form = new ExpressionEditorForm(title, expression ?? string.Empty, fields, readOnly, _theme))
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = location;
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                if (!readOnly)
                    Update(name, form.Expression);
                return form.Expression;
            }
        }

        /// <summary>
        /// Tells whether <paramref name="expression"/> parses; <paramref name="error"/> gets the parser's message when it doesn't.
        /// </summary>
        internal static bool TryParse(string expression, out string error)
        {
            var e = new Expression(expression, (ExpressionConfiguration)Options);
            if (e.HasErrors())
            {
                error = e.Error?.Message;
                return false;
            }
            error = null;
            return true;
        }

        private object EvaluateNamed(string name)
        {
            string text;
            if (!_expressions.TryGetValue(name, out text) || string.IsNullOrWhiteSpace(text))
                return null;
            if (!_evaluating.Add(name))
                throw new InvalidOperationException("Circular reference to the expression " + name + ".");
            try
            {
                var e = new Expression(text, (ExpressionConfiguration)Options, cultureInfo: CultureInfo.InvariantCulture);
                e.EvaluateParameter += OnEvaluateParameter;
                e.EvaluateFunction += OnEvaluateFunction;
                return Normalize(e.Evaluate());
            }
            finally
            {
                _evaluating.Remove(name);
            }
        }

        // Identifier: a field of the current item, an alias, or another expression.
        private void OnEvaluateParameter(string name, ParameterEventArgs args)
        {
            string target;
            if (!_aliases.TryGetValue(name, out target))
                target = name;
            object value;
            if (TryGetField(_current, target, out value) || (target != name && TryGetField(_current, name, out value)))
            {
                args.Result = Normalize(value);
                return;
            }
            if (_expressions.ContainsKey(target))
            {
                args.Result = EvaluateNamed(target);
                return;
            }
            throw new ArgumentException("Unknown name in expression: " + name);
        }

        // Aggregates over the items of the data source.
        private void OnEvaluateFunction(string name, FunctionEventArgs args)
        {
            var data = args.Parameters;
            string fn = name.ToLowerInvariant();
            if (fn == "count" && data.Count == 0)
            {
                args.Result = Items().Cast<object>().Count();
                return;
            }
            if (data.Count != 1 || !(fn == "sum" || fn == "avg" || fn == "average" || fn == "min" || fn == "max" || fn == "count"))
                return;

            var values = new List<object>();
            object saved = _current;
            try
            {
                foreach (object item in Items())
                {
                    _current = item;
                    object v = Normalize(data.Evaluate(0));
                    if (v != null)
                        values.Add(v);
                }
            }
            finally
            {
                _current = saved;
            }

            switch (fn)
            {
                case "count":
                    args.Result = values.Count;
                    break;
                case "sum":
                    args.Result = values.Sum(v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
                    break;
                case "avg":
                case "average":
                    args.Result = values.Count == 0 ? (object)null : values.Average(v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
                    break;
                case "min":
                    args.Result = values.Count == 0 ? null : values.Aggregate((a, b) => Comparer.Default.Compare(b, a) < 0 ? b : a);
                    break;
                case "max":
                    args.Result = values.Count == 0 ? null : values.Aggregate((a, b) => Comparer.Default.Compare(b, a) > 0 ? b : a);
                    break;
            }
        }

        // The items of the data source: the rows of a table (the table named DataMember of a data set),
        // the list of a list source, or the items of an enumerable.
        private IEnumerable Items()
        {
            object source = DataSource;
            var ds = source as DataSet;
            if (ds != null)
            {
                if (ds.Tables.Count == 0)
                    return Enumerable.Empty<object>();
                var table = !string.IsNullOrEmpty(DataMember) && ds.Tables.Contains(DataMember) ? ds.Tables[DataMember] : ds.Tables[0];
                return table.DefaultView;
            }
            var listSource = source as IListSource;
            if (listSource != null)
                return listSource.GetList();
            return source as IEnumerable ?? Enumerable.Empty<object>();
        }

        // Field names of the data source's items, offered by the editor form.
        private IEnumerable<string> FieldNames()
        {
            var items = Items();
            var typed = items as ITypedList;
            PropertyDescriptorCollection props = typed != null ? typed.GetItemProperties(null) : null;
            if (props == null)
            {
                object first = items.Cast<object>().FirstOrDefault(i => i != null) ?? ItemContext;
                props = first != null ? TypeDescriptor.GetProperties(first) : null;
            }
            return props == null ? Enumerable.Empty<string>() : props.Cast<PropertyDescriptor>().Select(p => p.Name);
        }

        private static bool TryGetField(object item, string name, out object value)
        {
            value = null;
            if (item == null)
                return false;

            var rowView = item as DataRowView;
            if (rowView != null)
            {
                if (!rowView.Row.Table.Columns.Contains(name))
                    return false;
                value = rowView[name];
                return true;
            }
            var row = item as DataRow;
            if (row != null)
            {
                if (!row.Table.Columns.Contains(name))
                    return false;
                value = row[name];
                return true;
            }
            var dictionary = item as IDictionary;
            if (dictionary != null)
            {
                if (!dictionary.Contains(name))
                    return false;
                value = dictionary[name];
                return true;
            }
            var prop = TypeDescriptor.GetProperties(item).Find(name, true);
            if (prop != null)
            {
                value = prop.GetValue(item);
                return true;
            }
            // objects with a by-name indexer, e.g. the grid's own rows
            var indexer = item.GetType().GetProperty("Item", new[] { typeof(string) });
            if (indexer != null)
            {
                try
                {
                    value = indexer.GetValue(item, new object[] { name });
                    return true;
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    return false;
                }
            }
            return false;
        }

        private static object Normalize(object value)
        {
            return value is DBNull ? null : value;
        }
    }
}
