/*
 * Crop ratios that have a fixed aspect. A UserCropRatio built from only an aspect names itself
 * "n:d" and renames itself after each Swap, while one given an explicit name keeps it.
 * AppCropRatio differs only in the default for canChangeSide; the constraining itself happens in
 * ConstrainedCropRatio.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Crop
{
    public class AppCropRatio : UserCropRatio
    {
        public AppCropRatio(string name, Rational aspect) : base(name, aspect) { }
        public AppCropRatio(Rational aspect) : base(aspect) { }


        /// <summary>
        /// Defaults of optional parameters are bound from the static type at the call site. A call
        /// through an AppCropRatio reference therefore gets true, while the same object called
        /// through a UserCropRatio reference gets false.
        /// </summary>
        public override Size Constrain(Size size, bool canChangeSide = true) { return base.Constrain(size, canChangeSide); }
    }

    public class UserCropRatio : ConstrainedCropRatio
    {
        private string name;
        private Rational aspect;
        private bool autoName;

        public override string Name => name;
        public override Rational Aspect => aspect;

        public UserCropRatio(string name, Rational aspect)
        {
            this.name = name;
            this.aspect = aspect;
        }

        public UserCropRatio(Rational aspect)
        {
            autoName = true;
            this.aspect = aspect;
            this.name = String.Format("{0}:{1}", aspect.Numerator, aspect.Denominator);
        }

        public override Size Constrain(Size size, bool canChangeSide = false) { return base.Constrain(size, canChangeSide); }

        /// <summary>
        /// With null, the ratio is flipped. With true, the smaller term comes first, so 3:2 becomes
        /// 2:3. With false, the larger term comes first, so 2:3 becomes 3:2. True or false on a
        /// ratio already in that orientation leaves it unchanged.
        /// </summary>
        public override void Swap(bool? portrait = null)
        {
            if (!portrait.HasValue)
            {
                aspect = new Rational(aspect.Denominator, aspect.Numerator);
            }
            else if (portrait == true)
            {
                aspect = new Rational(Math.Min(aspect.Denominator, aspect.Numerator), Math.Max(aspect.Denominator, aspect.Numerator));
            }
            else
            {
                aspect = new Rational(Math.Max(aspect.Denominator, aspect.Numerator), Math.Min(aspect.Denominator, aspect.Numerator));
            }

            if (autoName)
                name = String.Format("{0}:{1}", aspect.Numerator, aspect.Denominator);
        }

        public override string ToString()
        {
            return $"{Name ?? "null"} ({Aspect})";
        }
    }
}
