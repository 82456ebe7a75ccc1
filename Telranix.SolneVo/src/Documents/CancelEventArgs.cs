/*
 * Event data holding one Cancel flag that the constructor sets and that stays readable and
 * writable afterwards.
 */
using System;

namespace Telranix.SolneVo.Documents;

public class CancelEventArgs : EventArgs
{
    private bool m_Cancel;

    public CancelEventArgs(bool cancel)
    {
        Cancel = cancel;
    }

    public bool Cancel
    {
        get { return m_Cancel; }
        set { m_Cancel = value; }
    }
}
