using System;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// The text element being edited in place, if any; Changed is raised whenever it changes.
/// </summary>
public class TextSelectionSet
{
    private ITextEditProxy _textEditProxy;

    public TextSelectionSet(SceneViewModel viewModel)
    {
    }

    public event EventHandler Changed;

    public ITextEditProxy TextEditProxy
    {
        get => _textEditProxy;
        set
        {
            if (_textEditProxy == value)
                return;
            _textEditProxy = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Clear(bool createUndo = true)
    {
        TextEditProxy = null;
    }
}
