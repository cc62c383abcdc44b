/*
 * Holds two UI helpers. IconButton is a button element that wraps a single path icon, 16×16 by
 * default. Its margin depends on the icon width and is rescaled when the DPI changes.
 * DataRangeTracker copies the numeric and DateTime values from an enumerable source and keeps
 * their minimum and maximum. When the source raises CollectionChanged, it rebuilds that snapshot
 * and invalidates its owning SparklineEngine.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;
using System.Globalization;
using C1.Framework;
using System.Collections.Specialized;

/// <summary>
/// Initializes a new instance of the <see cref="IconButton"/> class.
/// </summary>
internal class IconButton : ButtonElement
{
    /// <summary>
    /// Margin in unscaled units; kept so each DPI rescale starts from the base value.
    /// </summary>
    int _margin;
    PathIconElement _pathIcon;

    internal IconButton(string data, System.Drawing.Size size = default(System.Drawing.Size))
    {
        // default(Size) equals Size.Empty, so omitting size gives a 16×16 icon.
        var iconSize = size == System.Drawing.Size.Empty ? new System.Drawing.Size(16, 16) : size;
        var icon = new C1.Framework.C1PathIcon()
        {
            AllowSmoothing = true,
            Size = iconSize,
            Data = data
        };
        // Margin is 16 minus the icon width, or 1 when the width is exactly 16; e.g. width 12
        // gives 4.
        _margin = 16 - iconSize.Width == 0 ? 1 : 16 - iconSize.Width;
        _pathIcon = new PathIconElement(icon)
        {
            Style = new C1.Framework.Style { Margins = new C1.Framework.Thickness(_margin) },
        };
        Children.Add(_pathIcon);
    }

    protected override void RescaleConstantsForDpi(int oldDpiX, int oldDpiY)
    {
        base.RescaleConstantsForDpi(oldDpiX, oldDpiY);   
        // Scales from the stored unscaled margin, so repeated DPI changes do not compound.
        _pathIcon.Style.Margins = ScaleToDeviceDPI(_margin);
    }

    protected override void FinalizeUI()
    {
        _pathIcon.Style?.Dispose();
        base.FinalizeUI();
    }
}
internal class DataRangeTracker : IDisposable
{
    private object _dataSource;
    private double _maximum;
    private double _minimum;
    private List<Double> _list;
    private SparklineEngine _owner;
    bool _disposed = false;

    /// <summary>
    /// Subscribes to change notifications before taking the first snapshot.
    /// </summary>
    public DataRangeTracker(object source, SparklineEngine owner)
    {
        _dataSource = source;
        _owner = owner;

        var listener = source as INotifyCollectionChanged;
        if (listener != null)
        {
            listener.CollectionChanged += ListChanged;
        }
        this.Observe();
    }

    public double Maximum => _maximum;

    public double Minimum => _minimum;

    public List<double> Values => _list;

    /// <summary>
    /// The finalizer path only marks the tracker disposed; unsubscribing happens only through
    /// Dispose().
    /// </summary>
    ~DataRangeTracker()
    {
        Dispose(false);
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed) return;

        if (disposing)
        {
            var source = _dataSource as INotifyCollectionChanged;
            if (source != null)
            {
                source.CollectionChanged -= ListChanged;
            }
        }

        _disposed = true;
    }

    /// <summary>
    /// The list must be rebuilt before the minimum and maximum, which read it.
    /// </summary>
    private void Observe()
    {
        GetList();
        GetMinimum();
        GetMaximum();
    }

    private void GetList()
    {
        _list = new List<double>();
        System.Collections.IEnumerable enumerable = _dataSource as System.Collections.IEnumerable;
        if (null != enumerable)
        {
            foreach (object item in enumerable)
            {
                if (IsNumeric(item))
                {
                    // Converts with the invariant culture; items of any other type are skipped.
                    _list.Add(Convert.ToDouble(item, System.Globalization.CultureInfo.InvariantCulture));
                    continue;
                }
                // Yields a value only for a boxed DateTime. The tick count is stored, so dates
                // share the numeric scale.
                System.Nullable<DateTime> dt = item as System.Nullable<DateTime>;
                if (dt.HasValue)
                {
                    _list.Add(dt.Value.Ticks);
                }
            }
        }
    }

    private void GetMaximum()
    {
        // An empty list gives 0 for both Maximum and Minimum.
        if (_list.Count > 0)
        {
            _maximum = _list.Max();
        }
        else
        {
            _maximum = 0;
        }
    }

    private void GetMinimum()
    {
        if (_list.Count > 0)
        {
            _minimum = _list.Min();
        }
        else
        {
            _minimum = 0;
        }
    }

    /// <summary>
    /// Only boxed primitive numeric types and decimal pass; numeric strings do not.
    /// </summary>
    private static bool IsNumeric(object expression)
    {
        return
            expression is sbyte ||
            expression is byte ||
            expression is short ||
            expression is ushort ||
            expression is int ||
            expression is uint ||
            expression is long ||
            expression is ulong ||
            expression is float ||
            expression is double ||
            expression is decimal;
    }

    /// <summary>
    /// Every collection change rebuilds the whole snapshot, then asks the owner to redraw.
    /// </summary>
    private void ListChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        this.Observe();
        _owner.Invalidate();
    }
}
