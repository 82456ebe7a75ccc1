/*
 * Reads and writes a module's JSON definition file. The file holds an id, media file names, a
 * priority, and a localized name and description keyed by two-letter language code. Parsing never
 * throws: a missing or invalid file yields false and null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio;

public class ModDef
{
    public const string ModDefFileName = "module.def";

    /// <summary>
    /// This is not serialized; parsing sets it to the file's directory so relative media names can
    /// be resolved against it.
    /// </summary>
    [JsonIgnore]
    public string RootFolder { get; set; }

    public string Id { get; set; }
    public string Video { get; set; }
    public string Preview { get; set; }
    public string Icon { get; set; }
    public int Priority { get; set; }

    public Dictionary<string, string> Name { get; set; } = new Dictionary<string, string>();
    public Dictionary<string, string> Description { get; set; } = new Dictionary<string, string>();

    public static bool TryParse(string file, out ModDef modDef)
    {
        if (!File.Exists(file))
        {
            modDef = null;
            return false;
        }

        try
        {
            var fileContent = File.ReadAllText(file);
            // JSON content of null makes this return null, so the next line throws and the catch
            // below reports a failed parse.
            modDef = JsonConvert.DeserializeObject<ModDef>(fileContent);
            modDef.RootFolder = Path.GetDirectoryName(file);
            return true;
        }
        catch (Exception)
        {
            modDef = null;
            return false;
        }
    }

    public void Save(string file)
    {
        var json = JsonConvert.SerializeObject(this, Formatting.Indented);
        File.WriteAllText(file, json);
    }

    public string GetDisplayName()
    {
        // Lookup order is the current UI language, then English, then a fixed fallback. Example:
        // under UI culture de-CH the key is de; with no de entry but an en entry, the English text
        // is returned.
        var uiCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        if (Name.TryGetValue(uiCulture, out var name)) return name;
        if (Name.TryGetValue("en", out name)) return name;

        return "Unnamed";
    }

    public string GetDisplayDescription()
    {
        var uiCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        if (Description.TryGetValue(uiCulture, out var description)) return description;
        if (Description.TryGetValue("en", out description)) return description;

        return "No Description";
    }
}
