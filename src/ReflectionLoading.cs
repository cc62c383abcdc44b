/*
 * Adapts objects of unknown type to IBoundControl and IVisibleRowScroller by looking up public
 * methods by name and signature through reflection and invoking them on the wrapped object. Each
 * adapter resolves its MethodInfo fields once in a private constructor, and its static factory
 * returns null unless all of them were found, so callers test for null rather than catching
 * errors. Exceptions thrown by the target reach the caller wrapped in TargetInvocationException.
 */
using System;
using System.Reflection;

internal class BoundControlAdapter : IBoundControl
{

    /// <summary>
    /// Calls a public parameterless GetDataSource on obj and wraps its result; returns null when
    /// obj lacks that method, the method returns null, or the result lacks any of the four methods.
    /// </summary>
    public static BoundControlAdapter GetDataSource(
        object obj)
    {
        MethodInfo method = obj.GetType().GetMethod("GetDataSource", new Type[0]);
        if (method == null)
            return null;
        var dataSource = method.Invoke(obj, null);
        if (dataSource == null)
            return null;

        BoundControlAdapter adapter = new BoundControlAdapter(dataSource);

        if (adapter.m_boundControlScrolledMethod == null || adapter.m_getVirtualSegmentSize == null ||
                adapter.m_setBoundControlMethod == null || adapter.m_setVisibleRowCount == null)
            {
                return null;
            }
        return adapter;
    }


    private object m_proxy;
    private MethodInfo m_setBoundControlMethod;
    private MethodInfo m_getVirtualSegmentSize;
    private MethodInfo m_setVisibleRowCount;
    private MethodInfo m_boundControlScrolledMethod;

    /// <summary>
    /// GetMethod with a name only, as for SetBoundControl, accepts any parameter list but throws
    /// AmbiguousMatchException if the type has several public overloads of that name.
    /// </summary>
    private BoundControlAdapter(object proxy)
    {
        m_proxy = proxy;
        m_setBoundControlMethod = m_proxy.GetType().GetMethod("SetBoundControl");
        m_getVirtualSegmentSize = m_proxy.GetType().GetMethod("GetVirtualSegmentSize", new Type[0]);
        m_setVisibleRowCount = m_proxy.GetType().GetMethod("SetVisibleRowCount", new Type[] { typeof(int), typeof(string) });
        m_boundControlScrolledMethod = m_proxy.GetType().GetMethod("BoundControlScrolled", new Type[0]);
    }

    void IBoundControl.SetBoundControl(object ctrl, string bindingPath)
    {
        if (m_setBoundControlMethod == null)
            return;
        object[] parameters = new object[] {
            ctrl,
            bindingPath
        };
        m_setBoundControlMethod.Invoke(m_proxy, parameters);
    }

    int IBoundControl.GetVirtualSegmentSize()
    {
        if (m_getVirtualSegmentSize == null)
            return 0;
        // The unboxing cast requires the target method to return exactly int; any other return
        // type throws InvalidCastException.
        return (int)m_getVirtualSegmentSize.Invoke(m_proxy, null);
    }

    void IBoundControl.SetVisibleRowCount(int count, string bindingPath)
    {
        if (m_setVisibleRowCount == null)
            return;
        object[] parameters = new object[] {
            count,
            bindingPath
        };
        m_setVisibleRowCount.Invoke(m_proxy, parameters);
    }

    void IBoundControl.BoundControlScrolled()
    {
        if (m_boundControlScrolledMethod == null)
            return;
        m_boundControlScrolledMethod.Invoke(m_proxy, null);
    }
}

internal class VisibleRowAdapter : IVisibleRowScroller
{

    private object m_proxy;
    private MethodInfo m_getFirstVisibleRow;
    private MethodInfo m_getVisibleRowCount;
    private MethodInfo m_scrollToRow;

    /// <summary>
    /// Returns null unless obj has public parameterless GetFirstVisibleRow and GetVisibleRowCount
    /// and a ScrollToRow taking two ints.
    /// </summary>
    public static VisibleRowAdapter Create(
        object obj)
    {
        VisibleRowAdapter adapter = new VisibleRowAdapter(obj);
        if (adapter.m_getFirstVisibleRow == null || adapter.m_getVisibleRowCount == null || adapter.m_scrollToRow == null)
            return null;
        return adapter;
    }

    private VisibleRowAdapter(object proxy)
    {
        m_proxy = proxy;
        this.m_getFirstVisibleRow = this.m_proxy.GetType().GetMethod("GetFirstVisibleRow", new Type[0]);
        this.m_getVisibleRowCount = this.m_proxy.GetType().GetMethod("GetVisibleRowCount", new Type[0]);
        this.m_scrollToRow = this.m_proxy.GetType().GetMethod("ScrollToRow", new Type[] { typeof(int), typeof(int) });
    }

    int IVisibleRowScroller.GetFirstVisibleRow()
    {
        if (m_getFirstVisibleRow == null)
            return -1;
        return (int)m_getFirstVisibleRow.Invoke(m_proxy, null);
    }

    int IVisibleRowScroller.GetVisibleRowCount()
    {
        if (m_getVisibleRowCount == null)
            return 0;
        return (int)m_getVisibleRowCount.Invoke(m_proxy, null);
    }

    void IVisibleRowScroller.ScrollToRow(int row, int delta)
    {
        if (m_scrollToRow == null)
            return;
        // row and delta are boxed in that order and passed as the target's two int arguments.
        object[] parameters = new object[] {
            row,
            delta
        };
        m_scrollToRow.Invoke(m_proxy, parameters);
    }
}
