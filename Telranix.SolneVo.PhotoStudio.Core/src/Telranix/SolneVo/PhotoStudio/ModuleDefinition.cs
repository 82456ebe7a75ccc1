/*
 * Base for an editor module. It reads its identity and media from the definition file beside the
 * module's assembly, provides image file filters, and tracks whether the module is the active
 * editor. Activation only flags the module and notifies listeners. The designer service is then
 * created lazily on the first read of DesignerService while the module is active. Deactivation
 * clears the flag, disposes and drops the designer service, then calls the subclass hook, so a
 * later activation builds a fresh service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Core.Properties;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Enums;

namespace Telranix.SolneVo.PhotoStudio;

public abstract class ModuleDefinition : NotificationObject, IModuleDefinition
{
    public abstract FeatureType Type { get; }

    private readonly string _openFilesFilter;
    private readonly Regex _openFilesFilterRegex;
    private readonly string _saveFilesFilter;

    // These fields are from module.def file
    private readonly string _id;
    private readonly string _rootPath;
    private readonly string _name;
    private readonly string _description;
    private readonly int _priority;
    private readonly Uri _iconUriSource;
    private readonly Uri _previewUriSource;
    private readonly Uri _videoUriSource;

    public ModuleDefinition()
    {
        _saveFilesFilter = StringTable.JpegFilter;
        // The open filter and its matching regex are derived from the available codecs, and the
        // regex backs IsAcceptableImageFile; saving offers only the JPEG filter.
        _openFilesFilter = FilterHelperEx.GetCodecBasedImageFileFilter(false, out _openFilesFilterRegex, true);

        var assemblyPath = Path.GetDirectoryName(GetType().Assembly.Location);
        _rootPath = assemblyPath;
        // When the definition file is missing or unparsable, id, name, description and the three
        // URIs stay null and priority stays zero, so overriding properties must cover that case.
        if (ModDef.TryParse(Path.Combine(RootPath, ModDef.ModDefFileName), out var modDef))
        {
            _id = modDef.Id;
            _name = modDef.GetDisplayName();
            _description = modDef.GetDisplayDescription();
            _priority = modDef.Priority;

            // Path.Combine throws on a null argument, so a definition lacking Icon, Preview or
            // Video makes the constructor throw. A relative name such as icon.png resolves under
            // the module folder.
            var file = Path.Combine(modDef.RootFolder, modDef.Icon);
            _iconUriSource = new Uri(file, UriKind.RelativeOrAbsolute);

            file = Path.Combine(modDef.RootFolder, modDef.Preview);
            _previewUriSource = new Uri(file, UriKind.RelativeOrAbsolute);

            file = Path.Combine(modDef.RootFolder, modDef.Video);
            _videoUriSource = new Uri(file, UriKind.RelativeOrAbsolute);
        }
    }

    public abstract ModuleViewNames ModuleViewNames { get; }

    public bool IsInstalled => true;

    public virtual string Id => _id;
    public string RootPath => _rootPath;
    public virtual string Name => _name;
    public virtual string Description => _description;

    public virtual bool NeedsApplyPopup => false;

    public virtual int Priority => _priority;
    public virtual Uri IconUriSource => _iconUriSource;
    public virtual Uri PreviewUriSource => _previewUriSource;
    public virtual Uri VideoUriSource => _videoUriSource;

    /// <summary>
    /// This is a regex match against the codec-based open filter, so it accepts exactly the
    /// extensions that filter lists.
    /// </summary>
    public virtual bool IsAcceptableImageFile(string fileName)
    {
        return _openFilesFilterRegex.IsMatch(fileName);
    }

    public virtual string OpenFilesFilter => _openFilesFilter;

    public virtual string SaveFilesFilter => _saveFilesFilter;

    /// <summary>
    /// Returns a new empty list on every read; subclasses override this to expose their commands.
    /// </summary>
    public virtual IEnumerable<RoutedUICommand> AllCommands => new List<RoutedUICommand>();

    bool _isActive = false;

    /// <summary>
    /// property indicate that the module is selected and working as an editor
    /// </summary>
    public bool IsActive
    {
        get => _isActive;
        // The setter is private, so only Activate and Deactivate change the flag, and each change
        // goes through the base notification helper.
        private set => SetAndRaisePropertyChanged(ref _isActive, value);
    }

    protected virtual void OnActivated()
    {
    }

    protected virtual void OnDeactivated()
    {
    }

    /// <summary>
    /// called by main UI IService to active the module
    /// </summary>
    public void Activate()
    {
        // The subclass hook runs before IsActive becomes true, so DesignerService still returns
        // null inside OnActivated.
        OnActivated();

        // This property will merely flag the working module as this
        // module. DesignerService and other property extenstions don't
        // get initialized until data is received that is needed to 
        // initialize them
        IsActive = true;

        // This notification lets bound listeners read DesignerService now that IsActive is true,
        // and that read triggers its lazy creation.
        RaisePropertyChanged(nameof(DesignerService));
    }

    /// <summary>
    /// Called by main UI IService to deactivate the module
    /// </summary>
    public void Deactivate()
    {
        // Clearing the flag first makes the DesignerService getter return null during teardown, so
        // no new service is created while the old one is being disposed.
        IsActive = false;

        if (_designerService is IDisposable disposal)
        {
            disposal.Dispose();
        }

        // Clear DesignerService since it's no longer needed
        _designerService = null;

        OnDeactivated();
    }

    IDesignerService _designerService = null;

    public IDesignerService DesignerService
    {
        get
        {
            // An inactive module exposes no service and never creates one.
            if (!IsActive)
            {
                return null;
            }

            // We'll create DesignerService on-demand if it doesn't exist
            if (_designerService == null)
            {
                // The service is stored directly, without a change notification; the notification
                // raised in Activate is what prompts this first read.
                _designerService=CreateDesignerService();    
            }
            return _designerService;
        }

        // The setter does not check IsActive, so a service assigned while inactive stays hidden
        // until activation and is disposed on the next Deactivate.
        set => SetAndRaisePropertyChanged(ref _designerService, value);
    }

    /// <summary>
    /// Called on a read of DesignerService whenever the module is active and no service is held.
    /// </summary>
    protected abstract IDesignerService CreateDesignerService();

}
