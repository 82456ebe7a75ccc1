/*
 * Tracks the available crop ratios and the selected one for a crop tool. The built-in ratios are
 * copied from a static array into each instance. User ratios accumulate through Add, which reuses
 * an existing ratio when either orientation already matches. Setting Current raises CurrentChanged
 * and then PropertyChanged("Current"), unless SetCurrentWithoutChanged is in progress. Current
 * starts at the instance's Unconstrained ratio, never null.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Telranix.SolneVo.Imaging.Crop
{
    public class CropRatioManager : INotifyPropertyChanged
    {
        /// <summary>
        /// This array is shared by all instances. The AppCropRatio objects are mutable through
        /// Swap, so a swap on one of them is seen by every manager.
        /// </summary>
        private static readonly UserCropRatio[] appRatios = new[]
        {
                new AppCropRatio("1 x 1", new Rational(1, 1)),
                new AppCropRatio("2 x 3", new Rational(2, 3)),
                new AppCropRatio("3 x 4", new Rational(3, 4)),
                new AppCropRatio("4 x 5", new Rational(4, 5)),
                new AppCropRatio("5 x 7", new Rational(5, 7)),
        };

        private bool suppressCurrentChangedEvent = false;
        private readonly List<UserCropRatio> appRatiosList;
        private readonly List<UserCropRatio> userRatios;
        CropRatio current;
        UserCropRatio originalRatio;
        public readonly CropRatio Unconstrained;

        public event PropertyChangedEventHandler<CropRatio> CurrentChanged;
        /// <summary>
        /// Both properties return fresh array copies, so callers cannot add to or remove from the
        /// internal lists.
        /// </summary>
        public UserCropRatio[] AppRatios => appRatiosList.ToArray();
        public UserCropRatio[] UserRatios => userRatios.ToArray();
        public UserCropRatio Original
        {
            get { return originalRatio; }
            // Changing Original raises no event, unlike Current.
            set
            {
                if (originalRatio != value)
                {
                    originalRatio = value;
                }
            }
        }
        public CropRatio Current
        {
            get { return current; }
            set
            {
                if (current != value)
                {
                    var old = current;
                    current = value;
                    OnCurrentChanged(old, value);
                }
            }
        }

        protected virtual void OnCurrentChanged(CropRatio oldValue, CropRatio newValue)
        {
            // While the flag is set, both CurrentChanged and PropertyChanged are skipped, but the
            // field has already been updated by the setter.
            if (suppressCurrentChangedEvent)
                return;

            CurrentChanged?.Invoke(this, new PropertyChangedEventArgs<CropRatio>(oldValue, newValue));
            RaisePropertyChanged("Current");
        }

        public CropRatioManager()
        {
            Unconstrained = new CropRatio();
            userRatios = new List<UserCropRatio>();

            appRatiosList = new List<UserCropRatio>(appRatios);
            current = Unconstrained;
        }

        /// <summary>
        /// Searches in a fixed order, app ratios first, then user ratios, then Original, and
        /// accepts either orientation. Get(new Rational(3, 2)) finds the "2 x 3" app ratio through
        /// reverse. It returns null when nothing matches.
        /// </summary>
        public UserCropRatio Get(Rational ratio)
        {
            var reverse = new Rational(ratio.Denominator, ratio.Numerator);
            var findRatio = appRatiosList.FirstOrDefault(r => (r.Aspect == ratio || r.Aspect == reverse));
            if (findRatio == null)
                findRatio = userRatios.FirstOrDefault(r => (r.Aspect == ratio || r.Aspect == reverse));
            if (findRatio == null && originalRatio != null)
                findRatio = (originalRatio.Aspect == ratio || originalRatio.Aspect == reverse) ? originalRatio : null;
            return findRatio;
        }

        public void SetCurrentWithoutChanged(CropRatio cropRatio)
        {
            suppressCurrentChangedEvent = true;
            Current = cropRatio;
            suppressCurrentChangedEvent = false;
        }
        /// <summary>
        /// Simplifies the ratio first, then looks for a match through Get; a new UserCropRatio is
        /// created only on a miss. Current is set either way, so events can fire even when nothing
        /// is added. The return value is true only for a newly created ratio.
        /// </summary>
        public bool Add(Rational ratio)
        {
            var aspect = ratio;
            aspect.Simplify();
            var crop = Get(aspect);
            var added = false;
            if (crop == null)
            {
                crop = new UserCropRatio(aspect);
                userRatios.Add(crop);
                added = true;
            }
            Current = crop;
            return added;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
