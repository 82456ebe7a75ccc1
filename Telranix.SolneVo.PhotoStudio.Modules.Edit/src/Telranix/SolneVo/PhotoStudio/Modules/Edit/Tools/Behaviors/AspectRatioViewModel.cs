using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.Imaging.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors
{
    /// <summary>
    /// Represents an aspect ratios suitable for presentation to the view.
    /// </summary>
    public class AspectRatioViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AspectRatioViewModel"/> class.
        /// </summary>
        /// <param name="cropRatio">The model.</param>
        public AspectRatioViewModel(CropRatio cropRatio)
        {
            Model = cropRatio;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        /// <value>
        /// The suffix.
        /// </value>
        public string Suffix { get; set; } = null!;

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Raised with no subscribers does nothing. Computed properties such as Title raise no
            // change on their own.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Determines whether this instance can be deleted.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance can be deleted; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanDelete()
        {
            // Only user-defined ratios may be deleted.
            return IsUser;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                // A null model stands for the entry that lets the user type a custom ratio, so its
                // title comes from the string table.
                var title = Model != null ? Model.Name : StringTable.Aspect_EnterCustom;

                // The suffix is appended with a space only when it is non-empty.
                if (!string.IsNullOrEmpty(Suffix))
                {
                    title += " " + Suffix;
                }

                return title;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is constrained.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is constrained; otherwise, <c>false</c>.
        /// </value>
        public bool IsConstrained => Model != null && Model.IsUnconstrained == false;
        /// <summary>
        /// Gets a value indicating whether this instance is user-defined.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is user; otherwise, <c>false</c>.
        /// </value>
        public bool IsUser => Model is not AppCropRatio && Model is UserCropRatio;
        /// <summary>
        /// Gets a value indicating whether this instance is unconstrained.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is unconstrained; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnconstrained => Model is not null && Model.IsUnconstrained;
        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public string? ToolTip { get; set; }
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public CropRatio? Model { get; }

        /// <summary>
        /// Determines whether [has aspect] [the specified r].
        /// </summary>
        /// <param name="r">The r.</param>
        /// <returns></returns>
        public bool HasAspect(Rational r)
        {
            // Only user crop ratios can match an aspect. Built-in ratios and the custom entry
            // (null model) always return false.
            if (Model is UserCropRatio ucr)
            {
                // Tolerance of 0.005 on the ratio as a double, so rounded values still match; for
                // example 1.5 and 1.503 match.
                var d = Math.Abs(r.ToDouble() - ucr.Aspect.ToDouble());
                return (d < 0.005);
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the original ratio.
        /// </summary>
        /// <value>
        /// <c>True</c> if this instance is the original ratio; otherwise, <c>False</c>.
        /// </value>
        public bool IsOriginal => Model != null && Model.Name == StringTable.CropRatio_Original;
        /// <summary>
        /// Gets a value indicating whether this instance is custom.
        /// </summary>
        /// <value>
        /// <c>True</c> if this instance is Custom; otherwise, <c>False</c>.
        /// </value>
        public bool IsCustom => Model == null;
        /// <summary>
        /// Gets the icon.
        /// </summary>
        public Geometry? Icon
        {
            get
            {
                if (Model is UserCropRatio ucr)
                {
                    // The outline is drawn in the ratio's own units, so a 3:2 ratio gives a 3 by 2
                    // rectangle. Stretching it to fit is left to the view.
                    var width = (double)ucr.Aspect.Numerator;
                    var height = (double)ucr.Aspect.Denominator;
                    var geom = new StreamGeometry();
                    using (var cx = geom.Open())
                    {
                        // A closed rectangle outline followed by two open diagonals, so the icon
                        // shows a box with an X across it.
                        cx.BeginFigure(new Point(0.0, 0.0), false, true);
                        cx.PolyLineTo(new Point[] { new(width, 0.0), new(width, height), new(0.0, height) }, true, false);
                        cx.BeginFigure(new Point(0.0, 0.0), false, false);
                        cx.LineTo(new Point(width, height), true, false);
                        cx.BeginFigure(new Point(width, 0.0), false, false);
                        cx.LineTo(new Point(0.0, height), true, false);
                    }
                    // Freezing makes the geometry read-only, so it can be shared and used across
                    // threads. A new geometry is built on every get.
                    geom.Freeze();
                    return geom;
                }
                return null;
            }
        }
    }
}
