/*
 * Defines a read-only dependency property holding a list of integers. Code outside the assembly
 * can read it, but only this assembly can write it.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Controls;

public sealed class PipsPagerTemplateSettings : DependencyObject
{
    /// <summary>
    /// The key stays private, so only the internal setter below can write the value. The value
    /// starts as null until it is set.
    /// </summary>
    private static readonly DependencyPropertyKey PipsPagerItemsPropertyKey
        = DependencyProperty.RegisterReadOnly(nameof(PipsPagerItems), typeof(IList<int>), typeof(PipsPagerTemplateSettings), new PropertyMetadata(null));
    /// <summary>
    /// The public identifier exposes only the read side, for GetValue and bindings.
    /// </summary>
    public static readonly DependencyProperty PipsPagerItemsProperty = PipsPagerItemsPropertyKey.DependencyProperty;

    public PipsPagerTemplateSettings()
    {
    }

    public IList<int> PipsPagerItems
    {
        get { return (IList<int>)GetValue(PipsPagerItemsProperty); }
        internal set { SetValue(PipsPagerItemsPropertyKey, value); }
    }
}
