using C1.Win.FlexGrid.MultiRow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.FlexGrid.View
{
    /// <summary>
    /// Represents a base class for external views which can be used in C1FlexGrid.
    /// </summary>
    public abstract class C1FlexGridExternalViewBase : Component, IFlexGridView
    {
        private C1FlexGrid _flexGrid;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; zero means no update is held and UpdateGrid may push
        /// changes to the grid.
        /// </summary>
        private int _updating;

        /// <summary>
        /// This property cannot be changed. IExternal view property.
        /// </summary>
        protected virtual bool UseScrollWindow
        {
            get { return false; }
        }

        /// <summary>
        /// This method updates the C1FlexGrid after the properties of this view changed.
        /// </summary>
        protected virtual void UpdateGrid()
        {
            // While an update is held this does nothing, so EndUpdate must reach zero for the grid
            // to receive the view's settings.
            if (!IsUpdating && _flexGrid != null)
            {
                _flexGrid.UseScrollWindow = UseScrollWindow;
            }
        }

        protected virtual void OnEndUpdate()
        {
            UpdateGrid();
        }

        #region Events
        /// <summary>
        /// Occurs before FlexGrid property is changed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1FlexGridExternalView.FlexGridChanging", "Occurs before FlexGrid property is changed.")]
        public event EventHandler FlexGridChanging;
        /// <summary>
        /// Fires the FlexGridChanging event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnFlexGridChanging(EventArgs e)
        {
            if (FlexGridChanging != null)
            {
                FlexGridChanging(this, e);
            }
        }

        /// <summary>
        /// Occurs when FlexGrid property is changed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1FlexGridExternalView.FlexGridChanged", "Occurs when FlexGrid property is changed.")]
        public event EventHandler FlexGridChanged;
        /// <summary>
        /// Fires the FlexGridChanged event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnFlexGridChanged(EventArgs e)
        {
            // The grid is refreshed before listeners run, so FlexGridChanged handlers already see
            // the new grid configured by this view.
            UpdateGrid();
            if (FlexGridChanged != null)
            {
                FlexGridChanged(this, e);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// C1FlexGrid that is connected to this view. IExternal view property.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1FlexGridExternalView.FlexGrid", "C1FlexGrid that is connected to this view.")]
        [DefaultValue(null)]
        public C1FlexGrid FlexGrid
        {
            get
            {
                return _flexGrid;
            }
            set
            {
                if (_flexGrid != value)
                {
                    // Changing is raised while the old grid is still assigned, so handlers can
                    // detach from it.
                    OnFlexGridChanging(EventArgs.Empty);

                    // Detach runs on the old grid before the field is cleared; switching to
                    // another non-null grid does not detach the old one.
                    if (value == null)
                    {
                        this._flexGrid.Detach();
                    }

                    _flexGrid = value;

                    OnFlexGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is in the middle of an update.
        /// </summary>
        [Browsable(false)]
        public bool IsUpdating
        {
            get { return _updating != 0; }
        }

        /// <summary>
        /// This method disables the updating of grid until EndUpdate method of this component is called.
        /// </summary>
        public void BeginUpdate()
        {
            ++_updating;
        }

        /// <summary>
        /// Ends an update started with BeginUpdate.
        /// When all held updates are finished the grid is updated.
        /// </summary>
        public void EndUpdate()
        {
            // Only the outermost EndUpdate triggers OnEndUpdate; with two BeginUpdate calls the
            // first EndUpdate leaves the count at 1 and does nothing.
            if (--_updating == 0)
            {
                OnEndUpdate();
            }

            // An unmatched EndUpdate drops the count below zero; it is clamped back to zero so a
            // later BeginUpdate/EndUpdate pair still reaches zero.
            if (_updating < 0)
            {
                _updating = 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a base class for multirow external views that extends
    /// the "C1FlexGridExternalViewBase" abstract class.
    /// </summary>
    public abstract class C1FlexGridMultiRowViewBase : C1FlexGridExternalViewBase
    {
        protected abstract ReadOnlyCollection<IMultiRowFieldInfo> Headers { get; }
        protected abstract ReadOnlyCollection<IMultiRowFieldInfo> DataFields { get; }

        /// <summary>
        /// This method updates the C1FlexGrid after the properties of this view changed.
        /// </summary>
        protected override void UpdateGrid()
        {
            // The grid's own update is held across the whole layout push so headers and fields
            // repaint once; the matching EndUpdate runs even when this view is updating.
            this.FlexGrid?.BeginUpdate();
            base.UpdateGrid();
            if (!IsUpdating && this.FlexGrid != null)
            {
                // Assumes the connected grid implements IFlexGridMultiRow; otherwise fg is null
                // and the assignments below throw.
                var fg = this.FlexGrid as IFlexGridMultiRow;

                // Headers and fields are copied into fresh arrays so the grid never holds the
                // view's read-only collections.
                var headers = new IMultiRowFieldInfo[Headers.Count];
                var dataFields = new IMultiRowFieldInfo[DataFields.Count];
                Headers.CopyTo(headers, 0);
                DataFields.CopyTo(dataFields, 0);

                // Headers and DataFields are set inside one multi-row update so the layout is not
                // rebuilt between the two assignments.
                this.FlexGrid.gridLayout.BeginUpdate();
                fg.Headers = headers;
                fg.DataFields = dataFields;
                this.FlexGrid.gridLayout.EndUpdate();
            }
            this.FlexGrid?.EndUpdate();
        }
    }
}
