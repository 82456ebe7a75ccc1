/*
 * Abstract view tied to a single document. The constructor subscribes to the document's
 * PropertyChanged, and disposal unsubscribes. In between, the view re-raises the document's
 * caption, dirty and tooltip changes under its own property names, while its getters read those
 * values straight from the document.
 */
using System.ComponentModel;

namespace Telranix.SolneVo.Documents;

public abstract class DocumentView : View, IDocumentView
{
    private IDocument m_Document;

    protected DocumentView(IDocument document)
    {
        m_Document = document;
        m_Document.PropertyChanged += OnDocumentPropertyChanged;
    }

    protected override void DisposeManagedResources()
    {
        // Removing the handler stops the document from keeping a reference to the disposed view.
        m_Document.PropertyChanged -= OnDocumentPropertyChanged;
        base.DisposeManagedResources();
    }

    private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(IView.Caption):
                RaisePropertyChanged(nameof(Caption));
                break;
            case nameof(IView.IsDirty):
                RaisePropertyChanged(nameof(IsDirty));
                break;
            // The document reports "ToolTip", but the view exposes it as TabToolTip, which returns
            // the document's Path.
            case "ToolTip":
                RaisePropertyChanged(nameof(TabToolTip));
                break;
        }
    }
    #region IDocumentView Members

    public override string Caption => m_Document == null ? string.Empty : m_Document.Caption;

    public virtual IDocument Document => m_Document;

    public override bool IsDirty => m_Document != null && m_Document.IsDirty;

    public override string TabToolTip => m_Document == null ? string.Empty : m_Document.Path;

    #endregion
}
