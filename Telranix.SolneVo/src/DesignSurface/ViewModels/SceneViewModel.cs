/*
 * Links a scene document to its scene elements. It maps document nodes to element types by
 * rewriting type names, holds the element selection and the active insertion point, and turns
 * edits into undo units grouped in the document's edit transactions. Selection set events go first
 * to virtual hooks and then out through SelectionChanged. The collection and child-list undo units
 * call back into GetSceneElement and ApplyChildrenChange when they are undone or redone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class SceneViewModel : DisposableNotificationObject
{
    private SceneView? defaultView;
    private SceneElement? activeSceneInsertionPoint;
    public SceneElementSelectionSet ElementSelectionSet { get; private set; }

    public SceneViewModel(SceneDocument document)
    {
        Document = document;
        // The selection set reads its undo service from this view model's document; the handlers
        // attached here are detached again in DisposeManagedResources.
        ElementSelectionSet = new SceneElementSelectionSet(this, new SceneElementComparer());
        ElementSelectionSet.Changed += this.OnElementSelectionSetChanged;
        ElementSelectionSet.Changing += this.OnElementSelectionSetChanging;
    }

    public virtual void ClearSelections(bool createUndo = true)
    {
        ElementSelectionSet.Clear(createUndo);
    }

    protected override void DisposeManagedResources()
    {
        // Clears without recording an undo unit, before the handlers are detached.
        ClearSelections(false);
        if (ElementSelectionSet != null)
        {
            ElementSelectionSet.Changed -= this.OnElementSelectionSetChanged;
            ElementSelectionSet.Changing -= this.OnElementSelectionSetChanging;
        }
        base.DisposeManagedResources();
    }

    public event EventHandler? SelectionChanged;

    public SceneDocument Document { get; private set; }

    public IDesignerContext DesignerContext
    {
        get { return Document.DesignerContext; }
    }

    /// <summary>
    /// Selection is refreshed after the document has undone the container; RefreshSelection does
    /// nothing here and exists for subclasses to override.
    /// </summary>
    internal void Undo(IUndoUnitContainer container)
    {
        Document.Undo(container);
        this.RefreshSelection();
    }

    internal void Redo(IUndoUnitContainer container)
    {
        Document.Redo(container);
        this.RefreshSelection();
    }

    public virtual void RefreshSelection()
    {
    }

    public SceneView? DefaultView
    {
        get { return defaultView; }
        // Only the first assignment while the field is null takes effect; any later value, null
        // included, is ignored.
        set
        {
            if (defaultView == null)
            {
                defaultView = value;
            }
        }
    }

    public bool IsExternal(DocumentNode node)
    {
        return false;
    }

    /// <summary>
    /// Reuses node.SceneNode when it belongs to this view model; otherwise it builds a new element
    /// whose type name is the node's assembly-qualified name with every "DocumentNode" replaced by
    /// "Element" and every ".Models" replaced by ".ViewModels". Returns null for a null node, or
    /// when that type can't be found or created or isn't a SceneElement, because the catch turns
    /// those failures into null.
    /// </summary>
    public virtual SceneElement? GetSceneElement(DocumentNode? node)
    {
        SceneElement? element = null;

        if (node != null)
        {
            if (this.IsExternal(node))
            {
                throw new InvalidOperationException();
            }
            element = node.SceneNode;
            if (element == null || element.ViewModel != this)
            {
                element = null;
                string? elementTypeQualifiedName = node.GetType().AssemblyQualifiedName;
                if (elementTypeQualifiedName != null)
                {
                    elementTypeQualifiedName = elementTypeQualifiedName.Replace("DocumentNode", "Element").Replace(".Models", ".ViewModels");

                    try
                    {
                        element = Activator.CreateInstance(Type.GetType(elementTypeQualifiedName)!) as SceneElement;
                    }
                    catch (Exception)
                    {
                        // no matching element
                    }
                }

                // A new element is bound to this view model and the node before it is returned.
                if (element != null) element.Initialize(this, node);
            }
        }

        return element;
    }

    /// <summary>
    /// Reverse of the name mapping in GetSceneElement: the element type name is rewritten to a node
    /// type, that node is created by the factory, and it is wrapped as T, or null if the result
    /// isn't a T.
    /// </summary>
    public T? CreateSceneNode<T>() where T : SceneElement
    {
        var name = typeof(T).AssemblyQualifiedName?.Replace("Element", "DocumentNode").Replace(".ViewModels", ".Models");
        var node = name != null ? DocumentNodeFactory.CreateInstance(Type.GetType(name)!) : null;
        return this.GetSceneElement(node) as T;
    }

    /// <summary>
    /// Null while no insertion point is set.
    /// </summary>
    public IEnumerable<SceneElement>? AllElements => ActiveSceneInsertionPoint?.GetDescendants();

    public virtual void OnNodeAdding(SceneElement? parent, SceneElement child)
    {
    }

    /// <summary>
    /// Raising AllElements makes its readers fetch the descendants again; OnNodeRemoved does the
    /// same after a removal.
    /// </summary>
    public virtual void OnNodeAdded(SceneElement? parent, SceneElement child)
    {
        this.RaisePropertyChanged("AllElements");
    }

    public virtual void OnNodeRemoving(SceneElement? parent, SceneElement child)
    {
    }

    public virtual void OnNodeRemoved(SceneElement? parent, SceneElement child)
    {
        this.RaisePropertyChanged("AllElements");
    }

    public event EventHandler? ActiveSceneInsertionPointChanged;

    public SceneElement? ActiveSceneInsertionPoint
    {
        get { return this.activeSceneInsertionPoint; }
        set
        {
            // ActiveSceneInsertionPointChanged is raised only when the setter reports that the
            // value changed.
            if (this.SetAndRaisePropertyChanged(ref activeSceneInsertionPoint, value, "ActiveSceneInsertionPoint"))
            {
                ActiveSceneInsertionPointChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private void OnElementSelectionSetChanging(object? sender, SelectionSetChangingEventArgs<SceneElement> e)
    {
        this.OnSelectionChanging(e);
    }

    protected virtual void OnSelectionChanging(SelectionSetChangingEventArgs<SceneElement> args)
    {
    }
    
    /// <summary>
    /// The virtual hook runs before outside SelectionChanged listeners are called.
    /// </summary>
    private void OnElementSelectionSetChanged(object? sender, EventArgs e)
    {
        this.OnSelectionChanged();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnSelectionChanged()
    {
    }

    /// <summary>
    /// Uses the same null convention as the undo units. A replace is done as RemoveAt followed by
    /// Insert at the same index, so replacing at 1 in [A,B,C] with D gives [A,D,C].
    /// </summary>
    public void ApplyChildrenChange(DocumentNode node, int index, DocumentNode? oldChildNode, DocumentNode? newChildNode)
    {
        if (oldChildNode == null)
        {
            this.GetSceneElement(node)!.Children.Insert(index, this.GetSceneElement(newChildNode)!);
        }
        else if (newChildNode == null)
        {
            this.GetSceneElement(node)!.Children.RemoveAt(index);
        }
        else
        {
            this.GetSceneElement(node)!.Children.RemoveAt(index);
            this.GetSceneElement(node)!.Children.Insert(index, this.GetSceneElement(newChildNode)!);
        }
    }

    public void RemoveElement(SceneElement child)
    {
        child.Remove();
    }

    /// <summary>
    /// Adds one undo unit per selected element to a single transaction named by propertyKey. An
    /// index of int.MaxValue with a null oldValue means append: each element's own list Count
    /// becomes the index, so a list of 3 items gets the value at 3.
    /// </summary>
    public void ApplyCollectionChange(string propertyKey, int index, object? oldValue, object? newValue)
    {
        using (var tx = Document.CreateEditTransaction(propertyKey))
        {
            foreach (var elem in ElementSelectionSet.Selection)
            {
                IUndoUnit u;
                if (index == int.MaxValue && oldValue == null)
                {
                    // Cloned for each element so that, when a subclass clones, no two lists share
                    // one instance.
                    newValue = CloneIfNeeded(newValue);
                    var list = elem.DocumentNode!.GetType().GetProperty(propertyKey)?.GetValue(elem.DocumentNode, null) as IList;
                    u = new CollectionChangeUndoUnit(this, elem.DocumentNode, propertyKey, list!.Count, oldValue, newValue);
                }
                else
                {
                    u = new CollectionChangeUndoUnit(this, elem.DocumentNode!, propertyKey, index, oldValue, newValue);
                }
                tx.AddUndoUnit(u!);
            }
            tx.Commit(true);
        }
    }

    /// <summary>
    /// Returns the value unchanged here; subclasses can give each element its own copy.
    /// </summary>
    protected virtual object? CloneIfNeeded(object? newValue)
    {
        return newValue;
    }

    /// <summary>
    /// Does nothing while the document already has an open transaction. A Dictionary value maps
    /// each element to its own new value and ignores selection; otherwise the value goes to every
    /// element in selection. The transaction is committed only if at least one undo unit was added,
    /// and cancelled otherwise.
    /// </summary>
    public virtual void ApplyPropertyChangeWithUndo(IEnumerable<SceneElement> selection, string propertyKey, object? newValue)
    {
        if (Document.HasOpenTransaction)
        {
            return;
        }

        bool changed = false;
        using (var tx = Document.CreateEditTransaction(propertyKey))
        {
            if (newValue is Dictionary<object, object?> changes)
            {
                foreach (var pair in changes)
                {
                    SceneElement? target = pair.Key as SceneElement;
                    // For keys that contain "Children[0].", the change is recorded on the key
                    // element's parent.
                    if (propertyKey.Contains("Children[0]."))
                    {
                        target = target!.ParentNode;
                    }
                    var oldValue = target!.GetPropertyValue(propertyKey);
                    IUndoUnit u = new PropertyDictionaryChangeUndoUnit(this, target.DocumentNode!, propertyKey, oldValue, pair.Value);
                    tx.AddUndoUnit(u);
                    changed = true;
                }
            }
            else
            {
                foreach (SceneElement element in selection)
                {
                    newValue = this.CloneIfNeeded(newValue);
                    var oldValue = element.GetPropertyValue(propertyKey);

                    // Doubles count as changed only when AreClose says they differ; other values
                    // are compared as object references.
                    if (oldValue is double && newValue is double)
                    {
                        if (!AreClose((double)oldValue, (double)newValue))
                        {
                            IUndoUnit u = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode!, propertyKey, oldValue, newValue);
                            tx.AddUndoUnit(u);
                            changed = true;
                        }
                    }
                    else if (oldValue != newValue)
                    {
                        IUndoUnit u = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode!, propertyKey, oldValue, newValue);
                        tx.AddUndoUnit(u);
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                tx.Commit(true);
            }
            else
            {
                tx.Cancel(true);
            }
        }
    }

    /// <summary>
    /// The tolerance scales the machine epsilon of double by the operands' size plus 10. For 1 and
    /// 1+1e-15 it is 12 × 2.22e-16 ≈ 2.66e-15, larger than the difference, so they count as close.
    /// The equality check comes first so that equal infinities are also close.
    /// </summary>
    private static bool AreClose(double left, double right)
    {
        if (left == right)
        {
            return true;
        }

        double trueTolerance = (Math.Abs(left) + Math.Abs(right) + 10d) * 2.220446049250313e-16;
        var diff = left - right;
        return -trueTolerance < diff && trueTolerance > diff;
    }

    /// <summary>
    /// Works like ApplyPropertyChangeWithUndo, but it records the change as a change to the xaml
    /// property and always commits, even when no unit was added.
    /// </summary>
    public virtual void ApplyFormattingPropertyChange(string propertyKey, object? newValue, string xaml)
    {
        if (Document.HasOpenTransaction)
        {
            return;
        }

        using (var tx = Document.CreateEditTransaction(propertyKey))
        {
            if (newValue is Dictionary<object, object?> changes)
            {
                foreach (var pair in changes)
                {
                    SceneElement? target = pair.Key as SceneElement;
                    if (propertyKey.Contains("Children[0]."))
                    {
                        target = target!.ParentNode;
                    }
                    var oldValue = target!.GetPropertyValue(propertyKey);
                    IUndoUnit u = new PropertyDictionaryChangeUndoUnit(this, target.DocumentNode!, propertyKey, oldValue, pair.Value);
                    tx.AddUndoUnit(u);
                }
            }
            else
            {
                foreach (SceneElement element in ElementSelectionSet.Selection)
                {
                    newValue = this.CloneIfNeeded(newValue);
                    var oldValue = element.GetPropertyValue(propertyKey);
                    var oldXaml = element.GetPropertyValue(xaml);
                    // Writes the new value to learn the resulting xaml, then puts the old xaml
                    // back, so the undo unit carries the change from oldXaml to newXaml.
                    element.SetPropertyValue(propertyKey, newValue);
                    var newXaml = element.GetPropertyValue(xaml);
                    element.SetPropertyValue(xaml, oldXaml);
                    IUndoUnit u = new PropertyDictionaryChangeUndoUnit(this, element.DocumentNode!, xaml, oldXaml, newXaml);
                    tx.AddUndoUnit(u);
                }
            }

            tx.Commit(true);
        }
    }
}
