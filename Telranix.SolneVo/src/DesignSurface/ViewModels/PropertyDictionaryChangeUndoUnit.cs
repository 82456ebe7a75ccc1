using System.Globalization;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// Records a change of one property (a path such as "Children[0].Opacity") of the element of a
/// document node. Each Undo or Redo writes the stored new value on the element and swaps the two
/// values, so the unit is its own inverse.
/// </summary>
public sealed class PropertyDictionaryChangeUndoUnit : UndoUnit
{
    private readonly SceneViewModel _viewModel;
    private readonly DocumentNode _node;
    private readonly string _propertyKey;
    private object _oldValue;
    private object _newValue;

    public PropertyDictionaryChangeUndoUnit(SceneViewModel viewModel, DocumentNode node, string propertyKey, object oldValue, object newValue)
    {
        _viewModel = viewModel;
        _node = node;
        _propertyKey = propertyKey;
        _oldValue = oldValue;
        _newValue = newValue;
    }

    public override int MergeKey => _node.GetHashCode() ^ _propertyKey.GetHashCode();

    /// <summary>
    /// Called on the earlier unit with the later one (both applied): together they go from this
    /// unit's original value to the later unit's current value, or cancel out when those match.
    /// </summary>
    public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
    {
        mergedUnit = null;
        if (otherUnit is not PropertyDictionaryChangeUndoUnit other || other._node != _node || other._propertyKey != _propertyKey)
            return UndoUnitMergeResult.CouldNotMerge;
        if (Equals(other._oldValue, _newValue))
            return UndoUnitMergeResult.MergedIntoNothing;
        mergedUnit = new PropertyDictionaryChangeUndoUnit(_viewModel, _node, _propertyKey, other._oldValue, _newValue);
        return UndoUnitMergeResult.MergedIntoOneUnit;
    }

    public override void Redo()
    {
        base.Redo();
        Toggle();
    }

    public override void Undo()
    {
        base.Undo();
        Toggle();
    }

    private void Toggle()
    {
        _viewModel.GetSceneElement(_node).SetPropertyValue(_propertyKey, _newValue);
        var value = _oldValue;
        _oldValue = _newValue;
        _newValue = value;
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}.{1}: replace {2} with {3}", _node, _propertyKey, _oldValue, _newValue);
    }
}
