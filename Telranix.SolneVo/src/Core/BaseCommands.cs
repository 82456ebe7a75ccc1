using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Input;


namespace Telranix.SolneVo.Core;

/// <summary>
///     Provides support for the automatic construction of typed commands extracting the relevant information from a
///     ResourceManager-derived StringTable instance. Note that the command construction is evaluated on demand
/// </summary>
public class BaseCommands<T, TStringTable>
{
    #region Private Members

    /// <summary>
    ///     Cache for the resource managers associated with StringTable types
    /// </summary>
    private static Dictionary<Type, ResourceManager> s_resourceManagerCache;

    /// <summary>
    ///     Cache for the culture managers associated with StringTable types
    /// </summary>
    private static Dictionary<Type, CultureInfo> s_cultureCache;

    /// <summary>
    ///     Cache for the commands already created
    /// </summary>
    private static Dictionary<string, RoutedUICommand> s_commandCache;

    /// <summary>
    ///     Type convertor used to convert formatted key gesture strings into KeyGesture instances
    /// </summary>
    private static TypeConverter s_keyGestureConverter;

    #endregion

    #region Private Methods

    /// <summary>
    ///     Returns the ResourceManager instance associated with the TStringTable
    /// </summary>
    private static ResourceManager ResourceManager {
        get {
            var s = typeof(TStringTable);

            // Static fields of a generic class exist once per closed type, so this cache only ever
            // holds the entry for TStringTable.
            if (!s_resourceManagerCache.TryGetValue(s, out var rm)) {
                // TStringTable must expose a public static ResourceManager property; a value of
                // any other type is cached as null.
                rm = s.GetProperty("ResourceManager").GetValue(null) as ResourceManager;

                s_resourceManagerCache.Add(s, rm);
            }

            return rm;
        }
        }

    /// <summary>
    ///     Returns the Culture instance associated with the TStringTable
    /// </summary>
    private static CultureInfo Culture {
        get {
            var s = typeof(TStringTable);

            if (!s_cultureCache.TryGetValue(s, out var rm)) {
                // A null culture is cached too; ResourceManager.GetString then falls back to the
                // current UI culture.
                rm = s.GetProperty("Culture").GetValue(null) as CultureInfo;

                s_cultureCache.Add(s, rm);
            }

            return rm;
        }
        }

    #endregion

    #region Protected Methods

    /// <summary>
    ///     Returns the RoutedUICommand instance for the specified command name
    /// </summary>
    /// <param name="commandName">Name of the command</param>
    /// <returns>RoutedUICommand instance</returns>
    protected static RoutedUICommand EnsureCommand([CallerMemberName] string commandName = null) {
        // CallerMemberName supplies the calling property's name. Text and gestures are read once,
        // on first access, and the same instance is returned afterwards.
        if (!s_commandCache.TryGetValue(commandName, out var rm)) {
            // Display text comes from the key [TypeName]_[CommandName]Text, e.g.
            // FileCommands_OpenText. The command name is used when the key is missing.
            rm = new RoutedUICommand((GetCommandText(commandName) ?? commandName), commandName, typeof(T),
                                     GetCommandKeyGestures(commandName));
            s_commandCache.Add(commandName, rm);
        }

        return rm;
    }

    /// <summary>
    ///     Returns the text for the specified command based on the base command name
    /// </summary>
    /// <remarks>
    ///     The resource string must be in the format: [TypeName]_[CommandName]Text
    /// </remarks>
    /// <param name="commandName">Name of the command</param>
    /// <returns></returns>
    private static string GetCommandText(string commandName) => ResourceManager.GetString(typeof(T).Name + "_" + commandName + "Text", Culture) ?? commandName;

    /// <summary>
    ///     Returns a KeyGesture from the specified string
    /// </summary>
    /// <param name="keyGestureText">Text describing the KeyGesture to create</param>
    /// <param name="keyDisplayText"></param>
    /// <returns>KeyGesture instance</returns>
    private static KeyGesture ConvertKeyGesture(string keyGestureText, string keyDisplayText) {
        // KeyGestureConverter reads the text after the comma as the display string, so "Ctrl+O"
        // and "Ctrl+O" become "Ctrl+O,Ctrl+O".
        if (!string.IsNullOrEmpty(keyDisplayText))
            keyGestureText += "," + keyDisplayText;

        // Invariant parsing keeps key and modifier names independent of the UI culture.
        return s_keyGestureConverter.ConvertFromInvariantString(keyGestureText) as KeyGesture;
    }

    /// <summary>
    ///     Converts a set of formatted key gesture strings into relevant KeyGestures.
    /// </summary>
    /// <param name="keyGestureText"></param>
    /// <param name="keyDisplayText"></param>
    /// <param name="gestures"></param>
    private static void AppendKeyGestures(string keyGestureText, string keyDisplayText, InputGestureCollection gestures) {
        // Without a display resource, each gesture shows its own text.
        if (keyDisplayText == null)
            keyDisplayText = keyGestureText;

        // Both lists are split on ';' in step, so the nth display string belongs to the nth
        // gesture. A null or empty gesture resource yields no gestures, and a shorter display list
        // leaves the remaining gestures without a display string.
        while (!string.IsNullOrEmpty(keyGestureText)) {
            int index;
            string keyText;
            string displayText;

            index = keyGestureText.IndexOf(";", StringComparison.Ordinal);
            if (index >= 0) {
                keyText = keyGestureText[..index];
                keyGestureText = keyGestureText[(index + 1)..];
            }
            else {
                keyText = keyGestureText;
                keyGestureText = string.Empty;
            }

            index = keyDisplayText.IndexOf(";", StringComparison.Ordinal);
            if (index >= 0) {
                displayText = keyDisplayText[..index];
                keyDisplayText = keyDisplayText[(index + 1)..];
            }
            else {
                displayText = keyDisplayText;
                keyDisplayText = string.Empty;
            }

            var gesture = ConvertKeyGesture(keyText, displayText);
            if (gesture != null) {
                gestures.Add(gesture);
            }
        }
    }

    /// <summary>
    ///     Returns the collection of gestures associated with the command
    /// </summary>
    /// <remarks>
    ///     The resource strings must be in the format: [TypeName]_[CommandName][Key]GestureText
    /// </remarks>
    /// <param name="commandName">Name of the command</param>
    /// <returns>A new collection of InputGestures for the command</returns>
    private static InputGestureCollection GetCommandKeyGestures(string commandName) {
        var gestures = new InputGestureCollection();

        // The keys are [TypeName]_[CommandName]KeyGesture and
        // [TypeName]_[CommandName]KeyDisplayString, e.g. FileCommands_OpenKeyGesture.
        AppendKeyGestures(ResourceManager.GetString(typeof(T).Name + "_" + commandName + "KeyGesture", Culture),
                          ResourceManager.GetString(typeof(T).Name + "_" + commandName + "KeyDisplayString", Culture),
                          gestures);

        return gestures;
    }

    #endregion

    #region Public Properties

    /// <summary>
    ///     Gets an enumeration of RoutedUICommands defined on this class
    /// </summary>
    public static IEnumerable<RoutedUICommand> AllCommands =>
        typeof(T).GetProperties()
         .Where(p => p.PropertyType == typeof(RoutedUICommand))
         .Select(p => (RoutedUICommand)p.GetValue(null))
         .ToList();

    #endregion

    #region Static Constructor

    /// <summary>
    /// Runs once per closed generic type, so each command class gets its own caches before any
    /// member reads them.
    /// </summary>
    static BaseCommands() {
        s_resourceManagerCache = new Dictionary<Type, ResourceManager>();
        s_cultureCache = new Dictionary<Type, CultureInfo>();
        s_commandCache = new Dictionary<string, RoutedUICommand>();
        s_keyGestureConverter = new KeyGestureConverter();
    }

    #endregion
    }
