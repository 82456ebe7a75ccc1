using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telranix.SolneVo.DesignSurface.Tools;

/// <summary>
/// The registered tools and the active one. Setting ActiveTool deactivates the previous tool,
/// activates the new one and raises ActiveToolChanged.
/// </summary>
public class ToolManager
{
    private readonly List<ITool> _tools = new List<ITool>();
    private ITool _activeTool;

    public event ToolEventHandler ActiveToolChanged;

    public ReadOnlyCollection<ITool> Tools => _tools.AsReadOnly();

    /// <summary>
    /// Set while the owner removes its tools, so tools can skip work during shutdown.
    /// </summary>
    public bool IsShuttingDown { get; set; }

    public ITool ActiveTool
    {
        get => _activeTool;
        set
        {
            if (_activeTool == value)
                return;
            _activeTool?.Deactivate();
            _activeTool = value;
            _activeTool?.Activate();
            ActiveToolChanged?.Invoke(this, new ToolEventArgs(_activeTool));
        }
    }

    public void Add(ITool tool)
    {
        if (!_tools.Contains(tool))
            _tools.Add(tool);
    }

    /// <summary>
    /// Removing the active tool deactivates it first.
    /// </summary>
    public void Remove(ITool tool)
    {
        if (_activeTool == tool)
            ActiveTool = null;
        _tools.Remove(tool);
    }

    /// <summary>
    /// The first tool of exactly the given type, or null.
    /// </summary>
    public ITool FindTool(Type toolType)
    {
        return _tools.FirstOrDefault(t => t.GetType() == toolType);
    }
}
