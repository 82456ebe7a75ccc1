using Telranix.SolneVo.Core.Mvvm;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    /// <summary>
    /// A layer whose Background-typed properties DynamicContractResolver writes only when the
    /// preset lists them.
    /// </summary>
    public abstract class ElementsLayer : NotificationObject
    {
    }

    /// <summary>
    /// Settings of one background of a layer. IsExpanded is the open state of its panel and is not
    /// written to presets.
    /// </summary>
    public abstract class Background : NotificationObject
    {
        private bool _isExpanded;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetAndRaisePropertyChanged(ref _isExpanded, value);
        }
    }
}
