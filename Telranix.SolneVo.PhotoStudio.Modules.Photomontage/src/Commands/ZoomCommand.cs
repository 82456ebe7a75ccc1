/*
 * Zoom and view commands for the photomontage artboard, each forwarding to one Artboard method on
 * the view. Only ZoomIn, ZoomOut and ZoomToFit override CanExecute; the others keep the base
 * command's rule. ZoomToFactor also turns its command parameter into a numeric factor before
 * forwarding.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class ActualSizeCommand : PhotomontageCommand
    {
        #region Constructors
        public ActualSizeCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overridable

        public override void Execute(object parameter)
        {
            this.View.Artboard.ActualSize();
        }

        #endregion

    }

    public class CenterCommand : PhotomontageCommand
    {
        #region Constructors
        public CenterCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overridable

        public override void Execute(object parameter)
        {
            this.View.Artboard.CenterView();
        }

        #endregion
    }

    public class ZoomInCommand : PhotomontageCommand
    {
        #region Constructors

        public ZoomInCommand(PhotomontageViewModel vm): base(vm)
        {
        }

        #endregion

        #region Overridable

        public override bool CanExecute(object parameter)
        {
            // The exact equality means the command disables only when the artboard's factor has
            // reached MaxZoomFactor precisely.
            return this.View.Artboard.ZoomFactor != this.View.Artboard.MaxZoomFactor;
        }

        public override void Execute(object parameter)
        {
            this.View.Artboard.ZoomIn();
        }

        #endregion
    }

    public class ZoomOutCommand : PhotomontageCommand
    {
        #region Constructors

        public ZoomOutCommand(PhotomontageViewModel vm): base(vm)
        {
        }

        #endregion

        #region Overridable

        public override bool CanExecute(object parameter)
        {
            // As with zoom in, the command disables only when the factor equals MinZoomFactor
            // exactly.
            return this.View.Artboard.ZoomFactor != this.View.Artboard.MinZoomFactor;
        }

        public override void Execute(object parameter)
        {
            this.View.Artboard.ZoomOut();
        }

        #endregion

    }

    public class ZoomToFactorCommand : PhotomontageCommand
    {
        #region Constructors

        public ZoomToFactorCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion
      
        #region Overridable

        public override void Execute(object parameter)
        {
            // NaN marks "no usable parameter": null or an unsupported type leaves it unchanged,
            // and nothing is zoomed.
            double value = double.NaN;
            if (parameter is double)
            {
                value = (double)parameter;
            }
            else if(parameter is string)
            {
                string str = (string)parameter;
                // A string with a colon is read as a width:height ratio, so "16:9" yields 16 / 9 ≈
                // 1.778. Only the first two parts are used, so "1:2:3" gives 0.5.
                if(str.Contains(":"))
                {
                    var splitted = str.Split(new char[] { ':' });
                    // int.Parse uses the current culture and throws FormatException for
                    // non-integer parts such as "a:2".
                    int width = int.Parse(splitted[0]);
                    int height = int.Parse(splitted[1]);
                    value = ((double)width)/ ((double)height);
                }
                else
                {
                    // Invariant culture reads "1.5" as 1.5 whatever the machine's locale is.
                    value = double.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            if(!double.IsNaN(value))
            {
                this.View.Artboard.ZoomToFactor(value);
            }
        }

        #endregion
    }

    public class ZoomToFillCommand : PhotomontageCommand
    {
        #region Constructors

        public ZoomToFillCommand(PhotomontageViewModel vm): base(vm)
        {
        }

        #endregion

        #region Overridable

        public override void Execute(object parameter)
        {
            this.View.Artboard.ZoomToFill();
        }

        #endregion
    }

    public class ZoomToFitCommand : PhotomontageCommand
    {
        #region Constructors

        public ZoomToFitCommand(PhotomontageViewModel vm): base(vm)
        {
        }

        #endregion

        #region Overridable

        public override bool CanExecute(object parameter)
        {
            // Whether fitting is possible is decided entirely by the artboard.
            return this.View.Artboard.CanZoomToFit();
        }

        public override void Execute(object parameter)
        {
            this.View.Artboard.ZoomToFit();
        }

        #endregion
    }
}
