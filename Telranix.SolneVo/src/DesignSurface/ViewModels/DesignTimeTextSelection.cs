/*
 * Captures a text editor's selection as offsets from the document's content start, so a scene
 * element's text selection can be shown and checked for copy and delete.
 */
using System;
using System.Collections.Generic;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class DesignTimeTextSelection
{
    private readonly SceneElement textElement;

    public bool CanDelete
    {
        // True when the range is non-empty, or when it is empty but ends before the content end
        // offset held in caret, which leaves text after it.
        get { return selectionStart != selectionEnd || selectionEnd < caret; }
    }

    public bool CanCopy
    {
        get { return selectionStart != selectionEnd; }
    }

    private readonly int selectionStart;
    private readonly int selectionEnd;
    private readonly int caret;

    public DesignTimeTextSelection(SceneElement textElement, IFlowDocumentEditor editingTextBox)
    {
        this.textElement = textElement;
        // All three offsets are measured from ContentStart, so they can be compared with each
        // other.
        this.selectionStart = editingTextBox.Document.ContentStart.GetOffsetToPosition(editingTextBox.Selection.Start);
        this.selectionEnd = editingTextBox.Document.ContentStart.GetOffsetToPosition(editingTextBox.Selection.End);
        this.caret = editingTextBox.Document.ContentStart.GetOffsetToPosition(editingTextBox.Document.ContentEnd);
    }

    public override string ToString()
    {
        return string.Concat(textElement.ToString(), " [", selectionStart.ToString(), ", ", selectionEnd.ToString(), "]");
    }
}

/// <summary>
/// Sorts null before any selection and treats the same instance as equal.
/// </summary>
public class TextSelectionComparer : Comparer<DesignTimeTextSelection>
{
    public override int Compare(DesignTimeTextSelection? x, DesignTimeTextSelection? y)
    {
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }
            return -1;
        }
        if (y == null)
        {
            return 1;
        }

        if (x == y)
        {
            return 0;
        }
        // Two distinct non-null selections have no order, so comparing them throws.
        throw new InvalidOperationException("ShouldNeverBeComparingDesignTimeTextSelection");
    }
}
