/*
 * Fills in an image by working across a list of scaled levels. DoInpaint builds the levels with
 * GenerateHierarchyScale and makes a starting target from the last level. It then walks back
 * toward the first level, building one InpaintingField per level. Only the first field is
 * initialized fresh; each later one is seeded from the field before it. DoPropagation runs several
 * Propagate passes per level and returns the next target. After each level the result is stored in
 * Target and any Progress subscribers are notified.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Telranix.SolneVo.Imaging.Extensions;
using Telranix.SolneVo.Imaging.Internal;

namespace Telranix.SolneVo.Imaging.ContentAware
{
    public class Inpaint
    {
        public class Data
        {
            public object Image { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Index 0 is the caller's source; each later entry is produced from the previous one by
        /// GenerateHierarchyScale.
        /// </summary>
        private List<MaskedImage> hierarchy;
        public MaskedImage Target;
        private EventHandler ProgressEvent;
        int progressPercentage;

        public Inpaint()
        {

        }

        /// <summary>
        /// Subscriptions use a compare-and-swap loop instead of a lock. If another thread replaced
        /// the delegate between the read and the exchange, the loop rereads the field and combines
        /// again.
        /// </summary>
        public event EventHandler Progress
        {
            add
            {
                var previousValue = ProgressEvent;
                EventHandler currentValue;
                do
                {
                    currentValue = previousValue;
                    var newValue = (EventHandler)Delegate.Combine(currentValue, value);
                    previousValue = System.Threading.Interlocked.CompareExchange(ref ProgressEvent, newValue, currentValue);
                }
                while (previousValue != currentValue);
            }

            remove
            {
                var previousValue = ProgressEvent;
                EventHandler currentValue;
                do
                {
                    currentValue = previousValue;
                    var newValue = (EventHandler)Delegate.Remove(currentValue, value);
                    previousValue = System.Threading.Interlocked.CompareExchange(ref ProgressEvent, newValue, currentValue);
                }
                while (previousValue != currentValue);
            }
        }

        public int ProgressPercentage
        {
            get { return progressPercentage; }
            set { progressPercentage = value; }
        }

        public void DoInpaint(MaskedImage source, int radius)
        {
            hierarchy = new List<MaskedImage>() { source };

            // Level building stops when a side is no longer larger than radius, or when
            // ComputeInpaintingRegion returns false for the current level.
            while ((source.Width > radius) && (source.Height > radius) && (source.ComputeInpaintingRegion()))
            {
                hierarchy.Add(source = source.GenerateHierarchyScale());
            }

            var target = source.GenerateHierarchyTarget();

            InpaintingField parameters = null;
            var percent = 0;

            // The loop runs from the last level down to index 1. Level 0's size is reached through
            // the final pass of DoPropagation at index 1. With four levels the loop runs three
            // times, and ProgressPercentage goes 25, 50, 75.
            for (var i = hierarchy.Count - 1; i > 0; i--)
            {
                var inpaintingData = new InpaintingField(target, hierarchy[i], radius);
                parameters = (parameters == null) ? inpaintingData.Initialize() : inpaintingData.InitializeFrom(parameters);

                target = DoPropagation(i, parameters);
                Target = target;
                percent++; ProgressPercentage = percent * 100 / hierarchy.Count;
                if (ProgressEvent != null)
                    ProgressEvent(this, EventArgs.Empty);
            }
            Target = target;
        }

        private static void ChangeData(Data p)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                p.Image = ((MaskedImage)p.Image).Image.ToBitmap();
                System.Windows.Application.Current.MainWindow.DataContext = p;
            });
        }

        /// <summary>
        /// The pass count and patch size grow with index. Index 1 gives 2 passes with patch size 1;
        /// index 3 gives 4 passes with patch size 3; any index of 5 or more gives 4 passes with
        /// patch size 5.
        /// </summary>
        private MaskedImage DoPropagation(int index, InpaintingField data)
        {
            var iterations = Math.Min(2 * index, 4);
            var patchWidth = Math.Min(5, index);
            var source = data.Source;
            MaskedImage target = null;
            for (var i = 1; i <= iterations; ++i)
            {
                // From the second pass on, the previous pass's output becomes the source, so the
                // passes build on one another.
                if (target != null)
                {
                    data.Source = source = target;
                    target = null;
                }

                data.SearchPatchSize(patchWidth);

                bool additional;
                MaskedImage temp;

                // The last pass enlarges to the size of level index - 1 and sets the flag passed
                // to Propagate. Earlier passes keep the current level's size.
                if ((index >= 1) && (i == iterations))
                {
                    temp = hierarchy[index - 1];
                    target = source.Enlarge(temp.Width, temp.Height);
                    additional = true;
                }
                else
                {
                    temp = hierarchy[index];
                    target = source.Enlarge(temp.Width, temp.Height);
                    additional = false;
                }

                data.Propagate(temp, target, additional);
            }
            return target;
        }
    }
}
