using System;
using System.ComponentModel;
using Telranix.SolneVo.Core.Mvvm;

namespace Telranix.SolneVo.Documents;

/// <summary>
/// Document stored at a path. It is dirty while its source has unsaved changes (SourceIsDirty);
/// derived documents add their own reasons. Save raises Saving (cancellable) and Saved.
/// </summary>
public abstract class DocumentBase : DisposableNotificationObject, IDocument
{
    private string _path;

    protected DocumentBase(string path, bool isReadOnly)
    {
        _path = path;
        IsReadOnly = isReadOnly;
    }

    public event EventHandler IsDirtyChanged;
    public event EventHandler Renamed;
    public event EventHandler Saved;
    public event CancelEventHandler Saving;

    public string Path
    {
        get => _path;
        set
        {
            if (SetAndRaisePropertyChanged(ref _path, value))
            {
                RaisePropertyChanged(nameof(Caption));
                OnRenamed(EventArgs.Empty);
            }
        }
    }

    public virtual string Caption => string.IsNullOrEmpty(_path) ? string.Empty : System.IO.Path.GetFileName(_path);

    public virtual bool IsDirty => SourceIsDirty;

    public bool IsReadOnly { get; }

    /// <summary>
    /// Container told about each save, if any.
    /// </summary>
    public IDocumentContainer Container { get; set; }

    protected bool SourceIsDirty { get; set; }

    public abstract IDocumentView CreateDefaultView();

    public virtual bool Save()
    {
        var args = new CancelEventArgs(false);
        OnSaving(args);
        if (args.Cancel)
            return false;
        SourceIsDirty = false;
        OnSaved(EventArgs.Empty);
        OnIsDirtyChanged(EventArgs.Empty);
        return true;
    }

    /// <summary>
    /// The source was changed outside the undo history, so the document has unsaved changes.
    /// </summary>
    public virtual void SourceChanged()
    {
        SourceIsDirty = true;
        OnIsDirtyChanged(EventArgs.Empty);
    }

    protected virtual void OnIsDirtyChanged(EventArgs e)
    {
        IsDirtyChanged?.Invoke(this, e);
        RaisePropertyChanged(nameof(IsDirty));
    }

    protected virtual void OnRenamed(EventArgs e) => Renamed?.Invoke(this, e);

    protected virtual void OnSaved(EventArgs e) => Saved?.Invoke(this, e);

    /// <summary>
    /// Listeners get the framework's CancelEventArgs; their answer is copied back to e.
    /// </summary>
    protected virtual void OnSaving(CancelEventArgs e)
    {
        var args = new System.ComponentModel.CancelEventArgs(e.Cancel);
        Saving?.Invoke(this, args);
        e.Cancel = args.Cancel;
    }
}
