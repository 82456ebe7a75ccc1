/*
 * Document contract: caption, path, dirty and read-only state, saving with a cancellable Saving
 * event and a Saved event, rename and dirty-change events, and creation of its default view.
 */
using System;
using System.ComponentModel;
namespace Telranix.SolneVo.Documents
{
    public interface IDocument : INotifyPropertyChanged, IDisposable
    {
        event EventHandler IsDirtyChanged;
        event EventHandler Renamed;
        event EventHandler Saved;
        event CancelEventHandler Saving;
        IDocumentView CreateDefaultView();
        bool Save();
        string Caption { get; }
        string Path { get; }
        bool IsDirty { get; }
        bool IsReadOnly { get; }
        void SourceChanged();
    }
}
