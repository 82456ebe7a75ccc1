/*
 * Pairs a fixed screen orientation with a delegate that supplies its display name, so the name is
 * computed on each read rather than stored.
 */
using System;

namespace EditViewModels
{
    internal class OrientationInfo
    {
        internal enum ScreenOrientation
        {
            Landscape,

            Portrait
        }

        private readonly Func<string> nameProvider;

        private readonly ScreenOrientation orientation;

        public OrientationInfo(ScreenOrientation type, Func<string> nameProvider)
        {
            orientation = type;
            this.nameProvider = nameProvider;
        }

        public ScreenOrientation Type
        {
            get
            {
                return orientation;
            }
        }

        public string Name
        {
            get
            {
                // The provider runs on every read, so successive reads can return different names.
                return nameProvider();
            }
        }
    }
}
