/*
 * View contract: lifecycle calls for initializing, activating, deactivating and returning focus,
 * plus caption, tooltip, dirty state and the active editor.
 */
using System;
using System.ComponentModel;
namespace Telranix.SolneVo.Documents
{
    public interface IView : INotifyPropertyChanged, IDisposable
    {
        void Activated();
        void Deactivated();
        void Deactivating();
        void Initialize();
        void ReturnFocus();
        object ActiveEditor { get; }
        string Caption { get; }
        bool IsDirty { get; }
        string TabToolTip { get; }
    }
}
