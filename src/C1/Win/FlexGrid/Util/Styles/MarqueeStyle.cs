using C1.Win.FlexGrid.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;

namespace C1.Win.FlexGrid.Util.Styles
{
    /// <summary>
    /// Represents a marquee style.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MarqueeStyle : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The pens are built up front for the default colors, so drawing code finds them already
        /// set.
        /// </summary>
        internal MarqueeStyle()
        {
            _backgroundPadding = System.Windows.Forms.Padding.Empty;
            _backgroundPaddingColor = Color.Transparent;
            _borderAlign = BorderAlign.Inside;
            _borderMode = MarqueeBorderMode.None;
            _color = Color.Black;
            _width = 1;
            _penMarquee = new Pen(_color);
            _grayPenMarquee = ImagePainter.ToGrayscalePen(_penMarquee);
            _penBackgroundPadding = new Pen(_backgroundPaddingColor);
            _grayPenBackgroundPadding = ImagePainter.ToGrayscalePen(_penBackgroundPadding);
        }

        #region IDisposable

        /// <summary>
        /// Internal Dispose.
        /// </summary>
        public void Dispose()
        {
            DisposeResources(true);
        }

        /// <summary>
        /// Safe to call more than once. Nothing is released when disposing is false.
        /// </summary>
        internal void DisposeResources(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                if (_penMarquee != null) _penMarquee.Dispose();
                if (_grayPenMarquee != null) _grayPenMarquee.Dispose();
                if (_penBackgroundPadding != null) _penBackgroundPadding.Dispose();
                if (_grayPenBackgroundPadding != null) _grayPenBackgroundPadding.Dispose();
            }
            _disposed = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the padding between the border and the background color.
        /// </summary>
        public Padding BackgroundPadding
        {
            get
            {
                return _backgroundPadding;
            }
            set
            {
                SetField(ref _backgroundPadding, value);
            }
        }

        /// <summary>
        /// Gets or sets the background color of the padding.
        /// </summary>
        public Color BackgroundPaddingColor
        {
            get
            {
                return _backgroundPaddingColor;
            }
            set
            {
                SetField(ref _backgroundPaddingColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the border align.
        /// </summary>
        [DefaultValue(BorderAlign.Inside)]
        public BorderAlign BorderAlign
        {
            get
            {
                return _borderAlign;
            }

            set
            {
                SetField(ref _borderAlign, value);
            }
        }

        /// <summary>
        /// Gets or sets the border mode.
        /// </summary>
        [DefaultValue(MarqueeBorderMode.None)]
        public MarqueeBorderMode BorderMode
        {
            get
            {
                return _borderMode;
            }
            set
            {
                SetField(ref _borderMode, value);
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }

            set
            {
                SetField(ref _color, value);
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        [DefaultValue(1)]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                SetField(ref _width, value);
            }
        }

        #endregion Public properties

        #region Serialization

        /// <summary>
        /// True when any visible property differs from its default. Defaults come from the
        /// DefaultValue attributes or the ShouldSerialize methods.
        /// </summary>
        internal bool HasSerializableValues()
        {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
                if (prop.SerializationVisibility != DesignerSerializationVisibility.Hidden &&
                    prop.ShouldSerializeValue(this)) 
                    return true;
            return false;
        }

        /// <summary>
        /// Resets the style to its default state.
        /// </summary>
        public void Reset()
        {
            // Goes through the setters, so each value that actually changes raises PropertyChanged
            // and rebuilds its pens.
            BackgroundPadding = System.Windows.Forms.Padding.Empty;
            BackgroundPaddingColor = Color.Transparent;
            BorderAlign = BorderAlign.Inside;
            Color = Color.Black;
            BorderMode = MarqueeBorderMode.None;
            Width = 1;
        }

        /// <summary>
        /// Gets a value indicating whether the Color property should be persisted.
        /// </summary>
        protected bool ShouldSerializeColor()
        {
            // Color equality also compares names, so an unnamed black built from ARGB still counts
            // as non-default.
            return Color != Color.Black;
        }

        /// <summary>
        /// Resets the Color property to its default value.
        /// </summary>
        protected void ResetColor()
        {
            Color = Color.Black;
        }

        /// <summary>
        /// Gets a value indicating whether the BackgroundPadding property should be persisted.
        /// </summary>
        protected bool ShouldSerializeBackgroundPadding()
        {
            return BackgroundPadding != Padding.Empty;
        }

        /// <summary>
        /// Resets the BackgroundPadding property to its default value.
        /// </summary>
        protected void ResetBackgroundPadding()
        {
            BackgroundPadding = Padding.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether the BackgroundPaddingColor property should be persisted.
        /// </summary>
        protected bool ShouldSerializeBackgroundPaddingColor()
        {
            return BackgroundPaddingColor != Color.Transparent;
        }

        /// <summary>
        /// Resets the BackgroundPaddingColor property to its default value.
        /// </summary>
        protected void ResetBackgroundPaddingColor()
        {
            BackgroundPaddingColor = Color.Transparent;
        }

        #endregion Serialization

        #region private fields

        private Padding _backgroundPadding;
        private Color _backgroundPaddingColor;
        private BorderAlign _borderAlign;
        private MarqueeBorderMode _borderMode;
        private Color _color;
        private int _width;
        private bool _disposed = false;

        private Pen _penMarquee;
        private Pen _grayPenMarquee;
        private Pen _penBackgroundPadding;
        private Pen _grayPenBackgroundPadding;

        #endregion private fields

        #region Internal properties

        internal Pen ColorPen
        {
            get { return _penMarquee; }
            set { _penMarquee = value; }
        }
        internal Pen GrayColorPen
        {
            get { return _grayPenMarquee; }
            set { _grayPenMarquee = value; }
        }
        internal Pen BackgroundPaddingPen
        {
            get { return _penBackgroundPadding; }
            set { _penBackgroundPadding = value; }
        }
        internal Pen GrayBackgroundPaddingPen
        {
            get { return _grayPenBackgroundPadding; }
            set { _grayPenBackgroundPadding = value; }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The event raises event for a property.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName" type="String">
        /// <para>
        /// The name of the property that has changed.
        /// </para>
        /// </param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <typeparam name="T">Property type</typeparam>
        /// <param name="field">Reference to the property's backing field.</param>
        /// <param name="value">New value for the property</param>
        /// <param name="propertyName">Name of the property that changed.</param>
        /// <returns>True if the property has changed, false if the property hasn't changed.</returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Setting an equal value does nothing and raises no event.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // The cases must match the property names supplied by CallerMemberName. The pens are
            // rebuilt before the event, so handlers already see the new pens.
            switch (propertyName)
            {
                case "Color":
                    ColorPen = new Pen(Color);
                    GrayColorPen = ImagePainter.ToGrayscalePen(ColorPen);
                    break;
                case "BackgroundPaddingColor":
                    BackgroundPaddingPen = new Pen(BackgroundPaddingColor);
                    GrayBackgroundPaddingPen = ImagePainter.ToGrayscalePen(BackgroundPaddingPen);
                    break;
            }
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion INotifyPropertyChanged
    }
}
