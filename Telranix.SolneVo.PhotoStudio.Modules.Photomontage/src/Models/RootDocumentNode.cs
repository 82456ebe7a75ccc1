/*
 * Top-level node of a photomontage document. It holds the page orientation, an optional template
 * id and the document schema version.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Telranix.SolneVo.DesignSurface.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

public class RootDocumentNode : WpfDocumentNode
{
    private Version _version;

    [DefaultValue(false)]
    public bool IsLandscape { get; set; } = false;

    /// <summary>
    /// Gets or sets the version of the document schema.
    /// </summary>
    [TypeConverter(typeof(VersionConverter))]
    public Version Version
    {
        get => _version;
        set => _version = value;
    }

    public string TemplateId { get; set; } = null;

    /// <inheritdoc />
    protected override void SetDefaults()
    {
        base.SetDefaults();
        // Runs after the base defaults, so a defaulted node carries
        // PhotomontageDocument.CurrentVersion.
        Version = PhotomontageDocument.CurrentVersion;
    }
}
