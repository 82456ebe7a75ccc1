/*
 * Builds a toolbar of editors for the objects currently selected. SetSelection stores the
 * selection, and reflection finds the properties of the primary object that carry a
 * DynamicPropertyBarEditorAttribute and that every selected object also has. For each such
 * property, a Create method chosen by the attribute's editor type builds one control. Each editor
 * shows the common value through a one-way MultiBinding over all selected objects, and its
 * converter turns differing values into a mixed marker such as null, NaN or UnsetValue. User edits
 * are never written back through the bindings: each editor keeps its PropertyInfo in Tag and
 * reports through OnPropertyChanged, which raises PropertyChanged so the host can apply the
 * change. CleanUp detaches the handlers each Create method attached, choosing the Destroy method
 * from the EditorType stamped on each generated control.
 */
using Telranix.SolneVo.Controls.Properties;
using Microsoft.Xaml.Behaviors;
using SharpVectors.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
  /// <summary>
  /// Represents a toolbar with properties.
  /// </summary>
  public class DynamicPropertyBar : ToolBar
  {
    #region Class/Data Member

    /// <summary>
    /// Reduces the boolean values of all selected objects to one nullable bool: the first value
    /// when all agree, otherwise null. For example, [true, true] gives true, while [true, false]
    /// gives null, the third state of a bound toggle.
    /// </summary>
    public class MultiBoolToBoolConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      /// <summary>
      /// The first value is the reference, and the loop returns at the first value that differs
      /// from it.
      /// </summary>
      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        var defaultValue = ((bool?)values[0]);
        for (int i = 1; i < values.Length; i++)
        {
          // If at least one item has a different value then the default one, then return a null value
          if (((bool?)values[i]) != defaultValue)
          {
            return null;
          }
        }
        return defaultValue;
      }

      /// <summary>
      /// Every target is left untouched with Binding.DoNothing. The bar's multi-bindings are
      /// one-way, and edits reach the objects through the PropertyChanged event instead.
      /// </summary>
      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }

    /// <summary>
    /// Returns Visible as soon as any value is true, otherwise Hidden, which is also the result for
    /// an empty array. Hidden still reserves the element's layout space, unlike Collapsed.
    /// </summary>
    public class MultiBoolToVisibilityConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        for (int i = 0; i < values.Length; i++)
        {
          if ((bool)values[i]!)
          {
            return Visibility.Visible;
          }
        }
        return Visibility.Hidden;
      }

      /// <summary>
      /// Like the other converters here, nothing is pushed back to the sources.
      /// </summary>
      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }

    /// <summary>
    /// Applies the same agree-or-null rule as MultiBoolToBoolConverter to TextAlignment values. A
    /// null result shows a mixed alignment, and OnTextAlignmentValueChanged ignores that null, so
    /// displaying a mixed state never sends a value.
    /// </summary>
    public class TextAlignmentsToTextAlignmentConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        TextAlignment? defaultValue = (TextAlignment?)values[0];
        for (int i = 1; i < values.Length; i++)
        {
          // Null and non-null alignments compare as different, so one object without an alignment
          // makes the whole result null.
          TextAlignment? value = (TextAlignment?)values[i];

          // If at least one item has a different value then the default one, then return a null value
          if (value != defaultValue)
          {
            return null;
          }
        }
        return defaultValue;
      }

      /// <summary>
      /// One-way only; no source value is changed from here.
      /// </summary>
      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }

    /// <summary>
    /// Returns the first value when ValueEquals reports every other value equal to it, otherwise
    /// UnsetValue. UnsetValue makes the binding use its FallbackValue or, without one, the default
    /// value of the target property. An array with a single value returns that value unchanged.
    /// </summary>
    public class ValuesToValueConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        for (int i = 1; i < values.Length; i++)
        {
          if (!values[0].ValueEquals(values[i]))
          {
            return DependencyProperty.UnsetValue;
          }
        }
        return values[0];
      }

      /// <summary>
      /// One-way only; no source value is changed from here.
      /// </summary>
      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }

    /// <summary>
    /// Works like ValuesToValueConverter, but a shared double is multiplied by ScaleFactor before
    /// it is shown, and shared values that are not doubles pass through unscaled. With ScaleFactor
    /// 100, [0.25, 0.25] displays as 25, and [0.25, 0.5] gives UnsetValue.
    /// </summary>
    public class DoublesToDoubleConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        for (int i = 1; i < values.Length; i++)
        {
          if (!values[0].ValueEquals(values[i]))
          {
            return DependencyProperty.UnsetValue;
          }
        }
        // The scaling only happens after the loop has confirmed that all values agree.
        if (values[0] is double)
        {
          return (double)values[0]! * ScaleFactor;
        }
        else
        {
          return values[0];
        }
      }

      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion

      #region Public Properties

      /// <summary>
      /// Multiplier for the shared double. The default of 1 leaves values unchanged, and
      /// CreateSlider keeps that default.
      /// </summary>
      public double ScaleFactor { get; set; } = 1;
      #endregion
    }

    /// <summary>
    /// Maps the selected objects' values to a number for a NumberBox, using NaN as the mixed
    /// marker. [2, 2] gives 2, [2, 3] gives NaN, and a single null gives NaN.
    /// OnNumberBoxValueChanged skips NaN, so showing a mixed state never writes a value back.
    /// </summary>
    public class DoubleToNumberConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        // Values are compared as double?, so two nulls count as equal while a null against a
        // number does not.
        var defaultValue = (double?)values[0];
        for (int i = 1; i < values.Length; i++)
        {
          // If at least one item has a different value then the default one, then return NaN
          if (defaultValue != (double?)values[i])
          {
            return double.NaN;
          }
        }
        // A shared null is also reported as NaN, because the result must be a plain double.
        return defaultValue == null ? double.NaN : defaultValue.Value;
      }

      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }

    /// <summary>
    /// Reduces the brushes of all selected objects to one Color. The result is UnsetValue if any
    /// brush is null or any two colors differ, otherwise the shared Color. Only Color is compared,
    /// so two different brush instances with the same color match.
    /// </summary>
    public class BrushesToColorConverter : IMultiValueConverter
    {
      #region IMultiValueConverter Members

      public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
      {
        // This null check runs first, so the casts below only ever see non-null values.
        if (values.Any(v => v == null))
        {
          return DependencyProperty.UnsetValue;
        }
        var defaultValue = ((SolidColorBrush?)values[0])!.Color;
        for (int i = 1; i < values.Length; i++)
        {
          // If at least one item has a different value then the default one, then return an unset value
          Color value = ((SolidColorBrush)values[i]!).Color;
          if (defaultValue != value)
          {
            return DependencyProperty.UnsetValue;
          }
        }
        return defaultValue;
      }

      /// <summary>
      /// One-way only; the color reaches objects through OnColorPickerColorChanged instead.
      /// </summary>
      public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < targetTypes.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      #endregion
    }
    #endregion

    #region Public/Protected Properties
    /// <summary>
    /// Gets an Icon element converter used to convert Icon to control.
    /// </summary>
    protected static IconElementConverter s_iconConverter => new IconElementConverter();
    /// <summary>
    /// Objects set by SetSelection that every editor binds to. It is null until then, and the
    /// Create methods assume it has been set.
    /// </summary>
    protected IEnumerable? Selection { get; set; }
    /// <summary>
    /// Object whose type decides which properties get editors, and whose values serve as binding
    /// fallbacks.
    /// </summary>
    protected object? PrimarySelection { get; set; }
    #endregion

    #region Dependency Properties
    /// <summary>
    /// True while the last call to SetSelection received a non-null primary selection. As a
    /// dependency property, it can be bound or used in style triggers.
    /// </summary>
    public static readonly DependencyProperty HasSelectionProperty = DependencyProperty.Register(nameof(HasSelection), typeof(bool), typeof(DynamicPropertyBar), new PropertyMetadata(false));
    public bool HasSelection
    {
      get => (bool)GetValue(HasSelectionProperty);
      set => SetValue(HasSelectionProperty, value);
    }

    /// <summary>
    /// Gets or sets the CornerRadius value of the bar.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(DynamicPropertyBar), new PropertyMetadata(default(CornerRadius)));
    public CornerRadius CornerRadius
    {
      get => (CornerRadius)GetValue(CornerRadiusProperty);
      set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the button placed on the bar.
    /// </summary>
    public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register(nameof(ButtonStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    /// <summary>
    /// Each of these style properties is applied by its Create method only when non-null, so a null
    /// leaves the control's own default style.
    /// </summary>
    public Style? ButtonStyle
    {
      get => (Style)GetValue(ButtonStyleProperty);
      set => SetValue(ButtonStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the repeat button placed on the bar.
    /// </summary>
    public static readonly DependencyProperty RepeatButtonStyleProperty = DependencyProperty.Register(nameof(RepeatButtonStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? RepeatButtonStyle
    {
      get => (Style)GetValue(RepeatButtonStyleProperty);
      set => SetValue(RepeatButtonStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the alignment toggle buttons.
    /// </summary>
    public static readonly DependencyProperty TextAlignmentButtonStyleProperty = DependencyProperty.Register(nameof(TextAlignmentButtonStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? TextAlignmentButtonStyle
    {
      get => (Style)GetValue(TextAlignmentButtonStyleProperty);
      set => SetValue(TextAlignmentButtonStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the ComboBoxes placed on the bar.
    /// </summary>
    public static readonly DependencyProperty ComboBoxStyleProperty = DependencyProperty.Register(nameof(ComboBoxStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? ComboBoxStyle
    {
      get => (Style)GetValue(ComboBoxStyleProperty);
      set => SetValue(ComboBoxStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the DropDown buttons placed on the bar.
    /// </summary>
    public static readonly DependencyProperty DropDownButtonStyleProperty = DependencyProperty.Register(nameof(DropDownButtonStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? DropDownButtonStyle
    {
      get => (Style)GetValue(DropDownButtonStyleProperty);
      set => SetValue(DropDownButtonStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the toggle buttons placed on the bar.
    /// </summary>
    public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register(nameof(ToggleButtonStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? ToggleButtonStyle
    {
      get => (Style)GetValue(ToggleButtonStyleProperty);
      set => SetValue(ToggleButtonStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the Style value of the NumberBoxes placed on the bar.
    /// </summary>
    public static readonly DependencyProperty NumberBoxStyleProperty = DependencyProperty.Register(nameof(NumberBoxStyle), typeof(Style), typeof(DynamicPropertyBar), new PropertyMetadata(null));
    public Style? NumberBoxStyle
    {
      get => (Style)GetValue(NumberBoxStyleProperty);
      set => SetValue(NumberBoxStyleProperty, value);
    }
    #endregion

    #region Static/Const Fields
    /// <summary>
    /// Cache of one ResourceManager per resource type, shared by all bars, so repeated lookups
    /// against the same string table reuse one manager.
    /// </summary>
    private static readonly Dictionary<Type, ResourceManager> ResourceManagers = new();
    #endregion

    #region Members of Interface or Override
    /// <summary>
    /// Gets or sets the spacing between bar items.
    /// </summary>
    public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(nameof(Spacing), typeof(double), typeof(DynamicPropertyBar), new PropertyMetadata((double)0));
    /// <summary>
    /// Read only when RefreshEditMode adds editors; changing it later does not update the margins
    /// of existing controls.
    /// </summary>
    public double Spacing
    {
      get => (double)GetValue(SpacingProperty);
      set => SetValue(SpacingProperty, value);
    }

    /// <summary>
    /// Gets the type of property bar editor for a given property.
    /// </summary>
    public static readonly DependencyProperty EditorTypeProperty = DependencyProperty.RegisterAttached("EditorType", typeof(DynamicPropertyBarEditorType), typeof(DynamicPropertyBar), new PropertyMetadata(DynamicPropertyBarEditorType.Button));
    /// <summary>
    /// RefreshEditMode stamps this on each generated control, and CleanUp reads it back to pick the
    /// matching Destroy method. A control without it reads as Button, the registered default.
    /// </summary>
    public static DynamicPropertyBarEditorType GetEditorType(DependencyObject obj)
    {
      return (DynamicPropertyBarEditorType)obj.GetValue(EditorTypeProperty);
    }
    public static void SetEditorType(DependencyObject obj, DynamicPropertyBarEditorType value)
    {
      obj.SetValue(EditorTypeProperty, value);
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Points DefaultStyleKey at this type, so the theme style for DynamicPropertyBar applies
    /// instead of the one for ToolBar.
    /// </summary>
    static DynamicPropertyBar()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(DynamicPropertyBar), new FrameworkPropertyMetadata(typeof(DynamicPropertyBar)));
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the selection in the bar. The infos of this selection are displayed for edition in the bar.
    /// </summary>
    /// <param name="selection">Collection of object used for common edition in the selection.</param>
    /// <param name="primarySelection">Represents the main object.</param>
    public void SetSelection(IEnumerable selection, object? primarySelection)
    {
      // Handlers from the previous editors are detached and the items cleared before the new
      // selection is stored, so old controls stop raising PropertyChanged.
      CleanUp();
      Selection = selection;
      PrimarySelection = primarySelection;
      // HasSelection depends only on the primary object. A non-empty selection with a null primary
      // counts as no selection, and RefreshEditMode then builds nothing.
      HasSelection = primarySelection != null;
      // Builds one editor per editable property of the new selection.
      RefreshEditMode();
    }

    /// <summary>
    /// Cleanup all connections for this editor.
    /// </summary>
    public void CleanUp()
    {
      // Each item is expected to be a Control built by RefreshEditMode, and its EditorType decides
      // which Destroy method unhooks it.
      foreach (Control control in Items)
      {
        switch (GetEditorType(control))
        {
          case DynamicPropertyBarEditorType.Slider:
            DestroySlider(control);
            break;
          case DynamicPropertyBarEditorType.NumberBox:
            DestroyNumberBox(control);
            break;
          case DynamicPropertyBarEditorType.Toggle:
            DestroyToggle(control);
            break;
          case DynamicPropertyBarEditorType.TextBackground:
            DestroyTextBackground(control);
            break;
          case DynamicPropertyBarEditorType.TextBorder:
            DestroyTextBorder(control);
            break;
          case DynamicPropertyBarEditorType.ShapeFill:
            DestroyShapeFill(control);
            break;
          case DynamicPropertyBarEditorType.ShapeStroke:
            DestroyShapeStroke(control);
            break;
          case DynamicPropertyBarEditorType.TextColor:
            DestroyTextColor(control);
            break;
          case DynamicPropertyBarEditorType.FontFamily:
            DestroyFontCombo(control);
            break;
          case DynamicPropertyBarEditorType.Button:
            DestroyButton(control);
            break;
          case DynamicPropertyBarEditorType.RepeatButton:
            DestroyRepeatButton(control);
            break;
          case DynamicPropertyBarEditorType.TextAlignment:
            DestroyTextAlignment(control);
            break;
          case DynamicPropertyBarEditorType.BrushPicker:
            DestroyBrushPicker(control);
            break;
          default:
            // An editor type without a Destroy branch throws here, before Items.Clear runs.
            throw new NotImplementedException();
        }
      }
      // Items is cleared only after every control has been unhooked.
      Items.Clear();
    }

    /// <summary>
    /// Reads propertyName from every object in the selection by reflection and returns the value
    /// only when all values are equal under object.Equals. An empty selection or any mismatch
    /// yields UnsetValue. The first enumerated object is the reference, not PrimarySelection. For
    /// example, two Padding values of Thickness(4) give Thickness(4), while Thickness(4) and
    /// Thickness(2) give UnsetValue.
    /// </summary>
    protected object? GetPropertyValue(IEnumerable selection, string propertyName)
    {
      object? primarySelection = null;
      object? value = null;
      foreach (object? item in selection)
      {
        if (primarySelection == null)
        {
          primarySelection = item;
          // Each object is reflected on through its own runtime type, so objects of different
          // classes that share a property name can still be compared.
          value = item.GetType().GetProperty(propertyName)!.GetValue(primarySelection, null);
        }
        else
        {
          object? itemValue = item.GetType().GetProperty(propertyName)!.GetValue(item, null);
          if (!Equals(value, itemValue))
          {
            return DependencyProperty.UnsetValue;
          }
        }
      }
      // The local is set only once an item has been seen, which separates an empty selection from
      // a shared value that happens to be null.
      if (primarySelection != null)
      {
        return value;
      }
      else
      {
        return DependencyProperty.UnsetValue;
      }
    }
    #endregion

    #region Localization

    /// <summary>
    /// Looks up name in the resources of resourceSource. It returns name itself when there is no
    /// source, no name, or no matching resource. A manager is created on first use for each type
    /// and kept in ResourceManagers.
    /// </summary>
    public static string? GetLocalizedString(string? name, Type? resourceSource)
    {
      if (resourceSource == null || string.IsNullOrEmpty(name))
      {
        return name;
      }
      if (!ResourceManagers.TryGetValue(resourceSource, out ResourceManager? resourceManager))
      {
        resourceManager = new ResourceManager(resourceSource);
        ResourceManagers.Add(resourceSource, resourceManager);
      }

      // GetString without a culture argument uses the current UI culture.
      return resourceManager.GetString(name) ?? name;
    }

    #endregion

    #region Editor builders

    #region Button
    /// <summary>
    /// Builds a command button. The attribute names a static property on CommandSource whose value
    /// is the ICommand; propertyInfo only served to select this editor. Focusable is false, so
    /// clicking the button leaves keyboard focus where it was.
    /// </summary>
    protected virtual Control CreateButton(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      Button button = new Button();
      if (ButtonStyle != null)
      {
        button.Style = ButtonStyle;
      }
      button.Focusable = false;
      if (attribute.Icon != null)
      {
        button.Icon = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement;
      }
      button.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      // The command is read with GetValue(null), so the named property must be static. A value
      // that is not an ICommand leaves Command null.
      button.Command = attribute.CommandSource.GetProperty(attribute.Command)!.GetValue(null) as ICommand;

      return button;
    }

    /// <summary>
    /// Clearing Command detaches the button from the command, the only connection CreateButton
    /// made.
    /// </summary>
    protected virtual void DestroyButton(Control control)
    {
      ((Button)control).Command = null;
    }
    #endregion

    #region RepeatButton
    /// <summary>
    /// Builds the same command button as CreateButton, but as a RepeatButton, which keeps firing
    /// the command while it is held down.
    /// </summary>
    protected virtual Control CreateRepeatButton(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      RepeatButton button = new RepeatButton();
      if (RepeatButtonStyle != null)
      {
        button.Style = RepeatButtonStyle;
      }
      button.Focusable = false;
      if (attribute.Icon != null)
      {
        button.Icon = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement;
      }
      button.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      button.Command = attribute.CommandSource.GetProperty(attribute.Command)!.GetValue(null) as ICommand;

      return button;
    }

    /// <summary>
    /// Detaches the command set by CreateRepeatButton.
    /// </summary>
    protected virtual void DestroyRepeatButton(Control control)
    {
      ((RepeatButton)control).Command = null;
    }
    #endregion

    #region TextColor
    /// <summary>
    /// Hook that creates the drop-down button hosting a color picker. The base returns a plain
    /// DropDownButton and does not use binding or alpha, which overrides receive so they can show
    /// the current color.
    /// </summary>
    protected virtual DropDownButton CreateColorDropDownButton(BindingBase binding, bool alpha = false)
    {
      return new DropDownButton();
    }

    /// <summary>
    /// Builds a color picker whose spectrum shows saturation and value, with its text inputs and
    /// preview hidden. A binding takes precedence over a fixed color; with neither, the picker
    /// keeps its default. The tag, normally the PropertyInfo being edited, is what
    /// OnPropertyChanged reads to name the changed property.
    /// </summary>
    protected virtual FrameworkElement CreateColorPickerCore(BindingBase? binding, Color? color, object tag, bool alpha = false)
    {
      var colorPicker = new ColorPicker { ColorSpectrumComponents = ColorSpectrumComponents.SaturationValue, IsHexInputVisible = false, IsColorPreviewVisible = false, IsColorChannelTextInputVisible = false };
      if (alpha)
      {
        colorPicker.IsAlphaEnabled = true;
        colorPicker.IsAlphaSliderVisible = true;
        colorPicker.IsAlphaTextInputVisible = false;
      }
      if (binding != null)
      {
        colorPicker.SetBinding(ColorPicker.ColorProperty, binding);
      }
      else if (color != null)
      {
        colorPicker.Color = color.Value;
      }
      colorPicker.Tag = tag;
      // Every picker created here is hooked, so DestroyColorPickerCore must receive this same
      // instance to unhook it.
      colorPicker.ColorChanged += OnColorPickerColorChanged;

      return colorPicker;
    }

    /// <summary>
    /// Anything that is not a ColorPicker is ignored, so callers may pass whatever element sits in
    /// the expected slot.
    /// </summary>
    protected virtual void DestroyColorPickerCore(object editor)
    {
      if (editor is ColorPicker colorPicker)
      {
        colorPicker.ColorChanged -= OnColorPickerColorChanged;
      }
    }

    /// <summary>
    /// Forwards the new Color. OnPropertyChanged wraps it in a SolidColorBrush when the tagged
    /// property is of type Brush.
    /// </summary>
    private void OnColorPickerColorChanged(ColorPicker sender, ColorChangedEventArgs e)
    {
      OnPropertyChanged(sender, e.NewColor);
    }

    /// <summary>
    /// Builds a drop-down whose flyout holds a Form with one FormSection. That section contains a
    /// picker bound to propertyInfo on every selected object. DestroyTextColor walks this same
    /// Flyout, Form, FormSection, item 0 layout.
    /// </summary>
    protected virtual Control CreateTextColor(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var flyout = new Flyout();
      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new BrushesToColorConverter();
      foreach (var parent in Selection!)
      {
        // One inner binding per object lets the converter see all current brushes and return a
        // Color only when they agree.
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }
      // When the converter yields UnsetValue, the primary object's current value is shown instead.
      // A null property value leaves UnsetValue.
      multiBinding.FallbackValue = PrimarySelection!.GetType().GetProperty(propertyInfo.Name)!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      var form = new Form();
      var formSection = new FormSection();
      form.Items.Add(formSection);
      flyout.Content = form;
      // The picker is tagged with propertyInfo and created without an alpha channel.
      formSection.Items.Add(CreateColorPickerCore(multiBinding, null, propertyInfo, false));

      var dropDownButton = CreateColorDropDownButton(multiBinding);
      if (attribute.Icon != null)
      {
        dropDownButton.Icon = new UIContainerIcon { Foreground = null, Content = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement };
      }
      if (attribute.ToolTip != null)
      {
        // The same localized text becomes both the section header and the button tooltip. Without
        // a ToolTip on the attribute, neither is set.
        formSection.Header = dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      }
      dropDownButton.Flyout = flyout;
      return dropDownButton;
    }

    /// <summary>
    /// Each pattern check returns quietly if the flyout was built differently, for example by an
    /// override.
    /// </summary>
    protected virtual void DestroyTextColor(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      if (flyout.Content is not Form form)
      {
        return;
      }
      if (form.Items.Count == 0)
      {
        return;
      }
      if (form.Items[0] is not FormSection formSection)
      {
        return;
      }

      // Item 0 is the color picker added in CreateTextColor.
      DestroyColorPickerCore(formSection.Items[0]);
    }
    #endregion

    #region TextBackground
    /// <summary>
    /// Combines a background color picker with alpha and a padding slider in one flyout. The
    /// section holds the picker, the header row and the slider at indices 0, 1 and 2, and
    /// DestroyTextBackground relies on that order. Both editors get fixed starting values rather
    /// than bindings.
    /// </summary>
    protected virtual Control CreateTextBackground(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var flyout = new Flyout();
      var form = new Form();
      var formSection = new FormSection { Spacing = 4 };
      form.Items.Add(formSection);
      flyout.Content = form;

      // Each call returns the value shared across the selection, or UnsetValue when the objects
      // disagree.
      object? background = GetPropertyValue(Selection!, "Background");
      object? thickness = GetPropertyValue(Selection!, "Padding");
      Color? color = null;

      // Only a shared solid brush seeds the picker. A gradient, a mixed value or null leaves the
      // picker at its default.
      if (background is SolidColorBrush solidBackground)
      {
        color = solidBackground.Color;
      }

      double? value = null;
      // Only the left side of a shared Padding drives the slider. Padding (6,2,6,2) shows 6, and
      // moving the slider to 8 sends Thickness(8) on all sides through OnPropertyChanged.
      if (thickness != DependencyProperty.UnsetValue)
      {
        value = ((Thickness)thickness!).Left;
      }

      var type = PrimarySelection!.GetType();

      // Tagged with the Background PropertyInfo, so its changes are reported under that name.
      formSection.Items.Add(CreateColorPickerCore(null, color, type.GetProperty("Background")!, true));
      var separator1 = new FormSeparator();
      var separator2 = new FormSeparator();
      // FindResource throws if no RobotoMedium resource is reachable from this bar.
      var headerText = new TextBlock() { Text = GetLocalizedString(attribute.Header, attribute.StringTable), Margin = new Thickness(8, 0, 8, 0), FontSize = 13, FontFamily = (FontFamily)FindResource("RobotoMedium") };

      Grid.SetColumn(separator1, 0);
      Grid.SetColumn(headerText, 1);
      Grid.SetColumn(separator2, 2);

      // Star-sized columns on both sides of an auto-sized column center the header text between
      // two separator lines.
      formSection.Items.Add(new Grid
      {
        ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width =  new GridLength(0, GridUnitType.Auto) },
                    new ColumnDefinition(),
                },
        Children =
                {
                    separator1,
                    headerText,
                    separator2,
                },
      });
      // Padding slider at index 2, tagged with the Padding PropertyInfo so a double value is
      // turned into a uniform Thickness.
      formSection.Items.Add(CreateSliderCore(null, value, type.GetProperty("Padding")!, attribute, true));

      // This binding goes only to CreateColorDropDownButton, which overrides can use to show the
      // shared background color. The picker itself keeps the fixed starting value.
      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new BrushesToColorConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding("Background") { Source = parent, Mode = BindingMode.TwoWay });
      }
      multiBinding.FallbackValue = PrimarySelection.GetType().GetProperty("Background")!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      var dropDownButton = CreateColorDropDownButton(multiBinding, true);
      if (attribute.Icon != null)
      {
        dropDownButton.Icon = new UIContainerIcon { Foreground = null, Content = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement };
      }
      if (attribute.ToolTip != null)
      {
        formSection.Header = dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      }

      dropDownButton.Flyout = flyout;

      return dropDownButton;
    }

    /// <summary>
    /// Index 2 must stay the slider; DestroySliderCore ignores anything that is not a Slider.
    /// </summary>
    protected virtual void DestroyTextBackground(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      if (flyout.Content is not Form form)
      {
        return;
      }
      if (form.Items.Count == 0)
      {
        return;
      }
      if (form.Items[0] is not FormSection formSection)
      {
        return;
      }

      DestroyColorPickerCore(formSection.Items[0]);
      DestroySliderCore(formSection.Items[2]);
    }
    #endregion

    #region TextBorder
    /// <summary>
    /// Same layout as CreateTextBackground, applied to BorderBrush and BorderThickness: picker at
    /// 0, header row at 1, slider at 2.
    /// </summary>
    protected virtual Control CreateTextBorder(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var flyout = new Flyout();
      var form = new Form();
      var formSection = new FormSection { Spacing = 4 };
      form.Items.Add(formSection);
      flyout.Content = form;

      object? background = GetPropertyValue(Selection!, "BorderBrush");
      object? thickness = GetPropertyValue(Selection!, "BorderThickness");
      Color? color = null;

      if (background is SolidColorBrush solidBorder)
      {
        color = solidBorder.Color;
      }

      double? value = null;
      if (thickness != DependencyProperty.UnsetValue)
      {
        // As with Padding, only the left border width seeds the slider. BorderThickness (2,1,2,1)
        // shows 2, and a change is sent back as a uniform Thickness.
        value = ((Thickness)thickness!).Left;
      }

      var type = PrimarySelection!.GetType();

      // Tagged with the BorderBrush PropertyInfo, so a picked Color is reported as a
      // SolidColorBrush when that property is of type Brush.
      formSection.Items.Add(CreateColorPickerCore(null, color, type.GetProperty("BorderBrush")!, true));
      var separator1 = new FormSeparator();
      var separator2 = new FormSeparator();
      var headerText = new TextBlock() { Text = GetLocalizedString(attribute.Header, attribute.StringTable), Margin = new Thickness(8, 0, 8, 0), FontSize = 13, FontFamily = (FontFamily)FindResource("RobotoMedium") };

      Grid.SetColumn(separator1, 0);
      Grid.SetColumn(headerText, 1);
      Grid.SetColumn(separator2, 2);

      formSection.Items.Add(new Grid
      {
        ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width =  new GridLength(0, GridUnitType.Auto) },
                    new ColumnDefinition(),
                },
        Children =
                {
                    separator1,
                    headerText,
                    separator2,
                },
      });
      // Border width slider at index 2, tagged with BorderThickness.
      formSection.Items.Add(CreateSliderCore(null, value, type.GetProperty("BorderThickness")!, attribute, true));

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new BrushesToColorConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding("BorderBrush") { Source = parent, Mode = BindingMode.TwoWay });
      }
      multiBinding.FallbackValue = PrimarySelection.GetType().GetProperty("BorderBrush")!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      var dropDownButton = CreateColorDropDownButton(multiBinding, true);
      if (attribute.Icon != null)
      {
        dropDownButton.Icon = new UIContainerIcon { Foreground = null, Content = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement };
      }
      if (attribute.ToolTip != null)
      {
        formSection.Header = dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      }

      dropDownButton.Flyout = flyout;

      return dropDownButton;
    }

    /// <summary>
    /// Unhooks the picker at index 0 and the slider at index 2, matching CreateTextBorder.
    /// </summary>
    protected virtual void DestroyTextBorder(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      if (flyout.Content is not Form form)
      {
        return;
      }
      if (form.Items.Count == 0)
      {
        return;
      }
      if (form.Items[0] is not FormSection formSection)
      {
        return;
      }

      DestroyColorPickerCore(formSection.Items[0]);
      DestroySliderCore(formSection.Items[2]);
    }
    #endregion

    #region BrushPicker
    /// <summary>
    /// Unlike the other color editors, the picker is the flyout content itself, with no Form, and
    /// the button has no chevron. The starting color comes from GetPropertyValue rather than a
    /// binding.
    /// </summary>
    protected virtual Control CreateBrushPicker(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var dropDownButton = new DropDownButton { IsChevronVisible = false };
      if (DropDownButtonStyle != null)
      {
        dropDownButton.Style = DropDownButtonStyle;
      }
      dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);

      var flyout = new Flyout();
      dropDownButton.Flyout = flyout;

      object? color = GetPropertyValue(Selection!, propertyInfo.Name);
      var type = PrimarySelection!.GetType();
      Color? value = null;

      if (color is SolidColorBrush solidColor)
      {
        value = solidColor.Color;
      }

      // Tagged with the PropertyInfo of the same name on the primary object's type.
      FrameworkElement container = CreateColorPickerCore(null, value, type.GetProperty(propertyInfo.Name)!, true);
      flyout.Content = container;

      if (attribute.Icon != null)
      {
        dropDownButton.Icon = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement;
      }

      return dropDownButton;
    }

    /// <summary>
    /// The flyout content is the picker itself, matching CreateBrushPicker.
    /// </summary>
    protected virtual void DestroyBrushPicker(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      DestroyColorPickerCore(flyout.Content);
    }
    #endregion

    #region ShapeFill
    /// <summary>
    /// Builds a Fill editor with alpha, seeded from the Fill value shared across the selection.
    /// </summary>
    protected virtual Control CreateShapeFill(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var flyout = new Flyout();
      var form = new Form();
      var formSection = new FormSection();
      form.Items.Add(formSection);
      flyout.Content = form;

      var fill = GetPropertyValue(Selection!, "Fill");
      var type = PrimarySelection!.GetType();
      Color? color = null;

      if (fill is SolidColorBrush solidFill)
      {
        color = solidFill.Color;
      }

      // The flyout's content becomes this picker, replacing the Form assigned above.
      flyout.Content = CreateColorPickerCore(null, color, type.GetProperty("Fill")!, true);

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new BrushesToColorConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding("Fill") { Source = parent, Mode = BindingMode.TwoWay });
      }
      multiBinding.FallbackValue = PrimarySelection.GetType().GetProperty("Fill")!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      var dropDownButton = CreateColorDropDownButton(multiBinding, true);
      if (attribute.Icon != null)
      {
        dropDownButton.Icon = new UIContainerIcon { Foreground = null, Content = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement };
      }
      if (attribute.ToolTip != null)
      {
        formSection.Header = dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      }

      dropDownButton.Flyout = flyout;

      return dropDownButton;
    }

    /// <summary>
    /// Walks Flyout, Form, FormSection and item 0, then unhooks the picker found there. It returns
    /// without action at the first layer that does not match.
    /// </summary>
    protected virtual void DestroyShapeFill(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      if (flyout.Content is not Form form)
      {
        return;
      }
      if (form.Items.Count == 0)
      {
        return;
      }
      if (form.Items[0] is not FormSection formSection)
      {
        return;
      }

      DestroyColorPickerCore(formSection.Items[0]);
    }
    #endregion

    #region ShapeStroke
    /// <summary>
    /// Builds a Stroke editor whose section holds a picker at 0, a separator at 1 and a
    /// StrokeThickness slider at 2, with no header row.
    /// </summary>
    protected virtual Control CreateShapeStroke(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var flyout = new Flyout();
      var form = new Form();
      var formSection = new FormSection();
      form.Items.Add(formSection);
      flyout.Content = form;

      object? stroke = GetPropertyValue(Selection!, "Stroke");
      object? thickness = GetPropertyValue(Selection!, "StrokeThickness");
      Color? color = null;

      if (stroke is SolidColorBrush solidStroke)
      {
        color = solidStroke.Color;
      }

      double? value = null;
      if (thickness != DependencyProperty.UnsetValue)
      {
        // StrokeThickness is a plain double, so the shared value is used directly and needs no
        // Thickness conversion.
        value = (double)thickness!;
      }

      var type = PrimarySelection!.GetType();

      formSection.Items.Add(CreateColorPickerCore(null, color, type.GetProperty("Stroke")!, true));
      formSection.Items.Add(new FormSeparator());
      // Slider at index 2 for StrokeThickness, using the attribute's range and default.
      formSection.Items.Add(CreateSliderCore(null, value, type.GetProperty("StrokeThickness")!, attribute));

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new BrushesToColorConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding("Stroke") { Source = parent, Mode = BindingMode.TwoWay });
      }
      multiBinding.FallbackValue = PrimarySelection.GetType().GetProperty("Stroke")!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      var dropDownButton = CreateColorDropDownButton(multiBinding, true);
      if (attribute.Icon != null)
      {
        dropDownButton.Icon = new UIContainerIcon { Foreground = null, Content = s_iconConverter.ConvertFromInvariantString(attribute.Icon) as IconElement };
      }
      if (attribute.ToolTip != null)
      {
        formSection.Header = dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      }

      dropDownButton.Flyout = flyout;

      return dropDownButton;
    }

    /// <summary>
    /// Relies on the slider staying at index 2, as CreateShapeStroke places it.
    /// </summary>
    protected virtual void DestroyShapeStroke(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      if (flyout.Content is not Form form)
      {
        return;
      }
      if (form.Items.Count == 0)
      {
        return;
      }
      if (form.Items[0] is not FormSection formSection)
      {
        return;
      }

      DestroyColorPickerCore(formSection.Items[0]);
      DestroySliderCore(formSection.Items[2]);
    }
    #endregion

    #region Slider

    /// <summary>
    /// Hook for the slider's drop-down button, given the property name. The base returns a
    /// DropDownButton without a chevron.
    /// </summary>
    protected virtual DropDownButton CreateDropDownCore(string propertyName)
    {
      return new DropDownButton { IsChevronVisible = false };
    }


    protected virtual Control CreateSlider(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var dropDownButton = CreateDropDownCore(propertyInfo.Name);
      // The exact type-name checks apply the style and icon only when the hook returns a
      // DropDownButton itself, not a subclass.
      if (DropDownButtonStyle != null && dropDownButton.GetType().Name == nameof(DropDownButton))
      {
        dropDownButton.Style = DropDownButtonStyle;
      }

      var flyout = new Flyout();
      dropDownButton.Flyout = flyout;
      if (attribute.Icon != null && dropDownButton.GetType().Name == nameof(DropDownButton))
      {
        dropDownButton.Icon = (IconElement?)s_iconConverter.ConvertFromInvariantString(attribute.Icon);
      }
      dropDownButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      // Uses the default ScaleFactor of 1, so values are shown unscaled. A mixed value gives
      // UnsetValue, and the fallback below then applies.
      multiBinding.Converter = new DoublesToDoubleConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }
      // With differing values, the slider starts at the primary object's value.
      multiBinding.FallbackValue = PrimarySelection!.GetType().GetProperty(propertyInfo.Name)!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;

      // The slider is the flyout content itself, which is where DestroySlider looks for it.
      flyout.Content = CreateSliderCore(multiBinding, null, propertyInfo, attribute);

      return dropDownButton;
    }

    /// <summary>
    /// Builds a slider 312 wide. The attribute's header, range, default value and tooltip format
    /// are applied only when set. A binding takes precedence over a fixed value. The tag, a
    /// PropertyInfo, names the property that OnPropertyChanged reports.
    /// </summary>
    protected virtual FrameworkElement CreateSliderCore(BindingBase? binding, double? value, PropertyInfo tag, DynamicPropertyBarEditorAttribute attribute, bool hideLabel = false)
    {
      var slider = new Slider() { Width = 312 };
      slider.Header = GetLocalizedString(attribute.Header, attribute.StringTable);
      if (attribute.AutoToolTipFormat != null)
      {
        // The value tooltip is turned on only together with a format string.
        slider.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
        slider.AutoToolTipFormat = attribute.AutoToolTipFormat;
      }
      if (attribute.MinValue != null)
      {
        slider.Minimum = (double)attribute.MinValue;
      }
      if (attribute.MaxValue != null)
      {
        slider.Maximum = (double)attribute.MaxValue;
      }
      if (attribute.DefaultValue != null)
      {
        slider.DefaultValue = (double)attribute.DefaultValue;
      }
      if (binding != null)
      {
        slider.SetBinding(Slider.ValueProperty, binding);
      }
      else if (value != null)
      {
        slider.Value = value.Value;
      }

      slider.Tag = tag;
      // Every slider built here is hooked; DestroySliderCore is the matching unhook.
      slider.ValueChanged += OnSliderValueChanged;

      return slider;
    }

    /// <summary>
    /// Expects the slider directly as the flyout content, as CreateSlider places it.
    /// </summary>
    protected virtual void DestroySlider(Control control)
    {
      if (((DropDownButton)control).Flyout is not Flyout flyout)
      {
        return;
      }
      DestroySliderCore(flyout.Content);
    }

    /// <summary>
    /// Anything that is not a Slider is ignored, so callers may pass whatever sits in the expected
    /// slot.
    /// </summary>
    protected virtual void DestroySliderCore(object editor)
    {
      if (editor is not Slider slider)
      {
        return;
      }

      slider.ValueChanged -= OnSliderValueChanged;
    }

    /// <summary>
    /// Forwards every value change, including those during a drag. For a tagged Thickness property,
    /// OnPropertyChanged turns the double into a uniform Thickness.
    /// </summary>
    private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      OnPropertyChanged(sender, e.NewValue);
    }
    #endregion

    #region NumberBox
    /// <summary>
    /// Builds a NumberBox bound to propertyInfo on every selected object. The spin buttons step by
    /// 1, and by 10 for a large change. The placeholder text marks the box when it holds no number,
    /// as when the converter reports NaN for differing values.
    /// </summary>
    protected virtual Control CreateNumberBox(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var numberBox = new NumberBox { Precision = attribute.NumberBoxPrecision, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Inline, SmallChange = 1, LargeChange = 10, PlaceholderText = StringTable.Mixed };
      // A NaN width on the attribute keeps the box's default width.
      if (!double.IsNaN(attribute.Width))
      {
        numberBox.Width = attribute.Width;
      }
      if (NumberBoxStyle != null)
      {
        numberBox.Style = NumberBoxStyle;
      }
      // Only a formatter value different from its type's default is applied.
      if (attribute.NumberFormatter != default)
      {
        numberBox.NumberFormatter = new NumberFormatter(attribute.NumberFormatter);
      }
      if (attribute.Icon != null)
      {
        numberBox.Icon = (IconElement?)s_iconConverter.ConvertFromInvariantString(attribute.Icon);
      }
      numberBox.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      numberBox.Header = GetLocalizedString(attribute.Header, attribute.StringTable);

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new DoubleToNumberConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }
      // When the binding cannot produce a value, the primary object's value is shown.
      multiBinding.FallbackValue = PrimarySelection!.GetType().GetProperty(propertyInfo.Name)!.GetValue(PrimarySelection, null) ?? DependencyProperty.UnsetValue;
      // The range is set before the binding is attached below.
      if (attribute.MinValue != null)
      {
        numberBox.Minimum = (double)attribute.MinValue;
      }
      if (attribute.MaxValue != null)
      {
        numberBox.Maximum = (double)attribute.MaxValue;
      }

      // Mixed values arrive as NaN through DoubleToNumberConverter.
      numberBox.SetBinding(NumberBox.ValueProperty, multiBinding);
      numberBox.Tag = propertyInfo;
      numberBox.ValueChanged += OnNumberBoxValueChanged;

      return numberBox;
    }

    /// <summary>
    /// Unhooks the only handler CreateNumberBox attached.
    /// </summary>
    protected virtual void DestroyNumberBox(Control control)
    {
      ((NumberBox)control).ValueChanged -= OnNumberBoxValueChanged;
    }

    /// <summary>
    /// NaN means a mixed or empty value, so it is not sent. For example, after the converter
    /// reports NaN for [2, 3], nothing is written until the user enters a number.
    /// </summary>
    private void OnNumberBoxValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (!double.IsNaN(e.NewValue))
      {
        OnPropertyChanged(sender, e.NewValue);
      }
    }
    #endregion

    #region Toggle
    /// <summary>
    /// Builds a toggle showing the attribute's icon or, without one, the localized header as its
    /// content.
    /// </summary>
    protected virtual Control CreateToggle(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var toggle = new AppBarToggleButton();
      if (ToggleButtonStyle != null)
      {
        toggle.Style = ToggleButtonStyle;
      }
      if (attribute.Icon != null)
      {
        toggle.Icon = new IconElementConverter().ConvertFromInvariantString(attribute.Icon) as IconElement;
      }
      else
      {
        toggle.Content = GetLocalizedString(attribute.Header, attribute.StringTable);
      }
      toggle.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new MultiBoolToBoolConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }
      // A null fallback leaves the toggle in its third state when the binding cannot produce a
      // value.
      multiBinding.FallbackValue = null;

      // A mixed selection reaches IsChecked as null through MultiBoolToBoolConverter.
      toggle.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, multiBinding);
      toggle.Tag = propertyInfo;
      // Checked sends true and Unchecked sends false. With no handler for the third state, a mixed
      // state sends nothing.
      toggle.Checked += OnToggleChecked;
      toggle.Unchecked += OnToggleUnchecked;

      return toggle;
    }

    private void OnToggleChecked(object sender, RoutedEventArgs e)
    {
      OnPropertyChanged(sender, true);
    }

    private void OnToggleUnchecked(object sender, RoutedEventArgs e)
    {
      OnPropertyChanged(sender, false);
    }

    /// <summary>
    /// Removes both handlers that CreateToggle attached.
    /// </summary>
    protected virtual void DestroyToggle(Control control)
    {
      AppBarToggleButton toggle = (AppBarToggleButton)control;
      toggle.Checked -= OnToggleChecked;
      toggle.Unchecked -= OnToggleUnchecked;
    }
    #endregion

    #region TextAlignment
    /// <summary>
    /// Builds an alignment button bound to propertyInfo on every selected object, through the
    /// agree-or-null alignment converter.
    /// </summary>
    protected virtual Control CreateTextAlignment(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var alignmentButton = new TextAlignmentButton();
      if (TextAlignmentButtonStyle != null)
      {
        alignmentButton.Style = TextAlignmentButtonStyle;
      }
      alignmentButton.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);

      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      multiBinding.Converter = new TextAlignmentsToTextAlignmentConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }

      // There is no FallbackValue, so a binding failure leaves the button at the target property's
      // default.
      alignmentButton.SetBinding(TextAlignmentButton.ValueProperty, multiBinding);

      alignmentButton.Tag = propertyInfo;
      alignmentButton.ValueChanged += OnTextAlignmentValueChanged;

      return alignmentButton;
    }

    /// <summary>
    /// A null value is the mixed marker from TextAlignmentsToTextAlignmentConverter and is not
    /// sent.
    /// </summary>
    private void OnTextAlignmentValueChanged(object sender, RoutedPropertyChangedEventArgs<TextAlignment?> e)
    {
      if (e.NewValue != null)
      {
        OnPropertyChanged(sender, e.NewValue.Value);
      }
    }

    /// <summary>
    /// Unhooks the only handler CreateTextAlignment attached.
    /// </summary>
    protected virtual void DestroyTextAlignment(Control control)
    {
      ((TextAlignmentButton)control).ValueChanged -= OnTextAlignmentValueChanged;
    }
    #endregion

    #region FontCombo
    /// <summary>
    /// Builds a font combo box that opens upward and shows the mixed placeholder when the selected
    /// objects use different fonts.
    /// </summary>
    protected virtual Control CreateFontCombo(PropertyInfo propertyInfo, DynamicPropertyBarEditorAttribute attribute)
    {
      var fontComboBox = new FontComboBox();
      if (ComboBoxStyle != null)
      {
        fontComboBox.Style = ComboBoxStyle;
      }
      fontComboBox.ToolTip = GetLocalizedString(attribute.ToolTip, attribute.StringTable);
      fontComboBox.PreferredPlacement = FlyoutPlacementMode.Top;

      fontComboBox.PlaceholderText = StringTable.Mixed;
      var multiBinding = new MultiBinding() { Mode = BindingMode.OneWay };
      // Differing fonts give UnsetValue and, with no fallback set, the combo falls back to the
      // default value of its Value property.
      multiBinding.Converter = new ValuesToValueConverter();
      foreach (var parent in Selection!)
      {
        multiBinding.Bindings.Add(new Binding(propertyInfo.Name) { Source = parent, Mode = BindingMode.TwoWay });
      }

      fontComboBox.SetBinding(FontComboBox.ValueProperty, multiBinding);
      fontComboBox.Tag = propertyInfo;
      fontComboBox.ValueChanged += OnFontComboValueChanged;


      return fontComboBox;
    }

    /// <summary>
    /// The FontFamily is forwarded unchanged.
    /// </summary>
    private void OnFontComboValueChanged(object sender, RoutedPropertyChangedEventArgs<FontFamily> e)
    {
      OnPropertyChanged(sender, e.NewValue);
    }

    /// <summary>
    /// Unhooks the only handler CreateFontCombo attached.
    /// </summary>
    protected virtual void DestroyFontCombo(Control control)
    {
      ((FontComboBox)control).ValueChanged -= OnFontComboValueChanged;
    }
    #endregion
    #endregion

    #region OnPropertyChanged
    /// <summary>
    /// The only path by which edits leave the bar. Handlers receive the property name and the new
    /// value, converted in OnPropertyChanged where needed.
    /// </summary>
    public event PropertyChangedEventHandler<object?>? PropertyChanged;
    /// <summary>
    /// Fires the PropertyChanged event with given value.
    /// </summary>
    protected void OnPropertyChanged(object sender, object? value)
    {
      PropertyInfo propertyInfo = (PropertyInfo)((Control)sender).Tag;
      // Guards against re-entry. A call that arrives while a handler for an earlier change is
      // still running, such as an editor reacting to a model update through its binding, is
      // dropped.
      if (!_isPropertyChanging)
      {
        _isPropertyChanging = true;
        // A Color aimed at a property declared as Brush is wrapped in a new SolidColorBrush; a
        // picked red for Background of type Brush arrives as a red SolidColorBrush.
        if (value is Color color && propertyInfo.PropertyType == typeof(Brush))
        {
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs<object?>(propertyInfo.Name, new SolidColorBrush(color)));
        }
        else if (value is double thickness && propertyInfo.PropertyType == typeof(Thickness))
        {
          // A double aimed at a Thickness property becomes a uniform Thickness, so 3 becomes
          // Thickness(3,3,3,3).
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs<object?>(propertyInfo.Name, new Thickness(thickness)));
        }
        else
        {
          // All other values, such as bools, doubles, alignments or font families, pass through as
          // they are.
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs<object?>(propertyInfo.Name, value));
        }
        // The flag is reset only after every handler has returned.
        _isPropertyChanging = false;
      }
    }
    #endregion

    #region RefreshEditMode
    /// <summary>
    /// Refreshes edition in the bar.
    /// </summary>
    private void RefreshEditMode()
    {
      // Nothing is built unless SetSelection supplied both a selection and a primary object.
      if (Selection == null || PrimarySelection == null)
      {
        return;
      }
      // Editors with a higher Priority come first. Equal priorities keep the order in which the
      // dictionary yields them, because OrderByDescending is stable.
      foreach (var kvp in GetEditableProperties(Selection, PrimarySelection).OrderByDescending(p => p.Value.Priority))
      {
        Control? control = null;
        switch (kvp.Value.EditorType)
        {
          case DynamicPropertyBarEditorType.Slider:
            control = CreateSlider(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.NumberBox:
            control = CreateNumberBox(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.Toggle:
            control = CreateToggle(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.TextColor:
            control = CreateTextColor(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.TextBackground:
            control = CreateTextBackground(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.TextBorder:
            control = CreateTextBorder(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.FontFamily:
            control = CreateFontCombo(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.Button:
            control = CreateButton(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.RepeatButton:
            control = CreateRepeatButton(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.TextAlignment:
            control = CreateTextAlignment(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.ShapeFill:
            control = CreateShapeFill(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.ShapeStroke:
            control = CreateShapeStroke(kvp.Key, kvp.Value);
            break;
          case DynamicPropertyBarEditorType.BrushPicker:
            control = CreateBrushPicker(kvp.Key, kvp.Value);
            break;
          default:
            // An unknown editor type throws, leaving the controls already added in Items.
            throw new NotImplementedException();
        }
        // A null control returned by an override is skipped.
        if (control != null)
        {
          // The stamp lets CleanUp choose the matching Destroy method later.
          SetEditorType(control, kvp.Value.EditorType);
          Items.Add(control);
          // Half of Spacing on each side gives a full Spacing gap between neighbours; with Spacing
          // 8, each control gets 4 on both sides, so adjacent controls are 8 apart.
          control.Margin = new Thickness(Spacing * 0.5, 0, Spacing * 0.5, 0);
        }
      }
    }
    #endregion

    #region GetEditableProperties
    /// <summary>
    /// Collects the public properties of the primary object's type that carry a
    /// DynamicPropertyBarEditorAttribute and exist by name on every selected object. The result is
    /// keyed by the primary type's PropertyInfo, and a null primary gives an empty dictionary.
    /// </summary>
    protected virtual Dictionary<PropertyInfo, DynamicPropertyBarEditorAttribute> GetEditableProperties(IEnumerable selection, object? primarySelection)
    {
      var result = new Dictionary<PropertyInfo, DynamicPropertyBarEditorAttribute>();
      if (primarySelection != null)
      {
        foreach (PropertyInfo propertyInfo in primarySelection.GetType().GetProperties())
        {
          // Only the first matching attribute is used, and attributes inherited from base members
          // are included.
          DynamicPropertyBarEditorAttribute? attribute = propertyInfo.GetCustomAttributes(true).OfType<DynamicPropertyBarEditorAttribute>().FirstOrDefault();
          // The property name must exist on every selected object. An empty selection passes this
          // check, because All is true for no elements.
          if (attribute != null && selection.OfType<object>().All(e => e.GetType().GetProperty(propertyInfo.Name) != null))
          {
            result.Add(propertyInfo, attribute);
          }
        }
      }
      return result;
    }
    #endregion

    #region Protected Fields
    /// <summary>
    /// Set only while OnPropertyChanged raises PropertyChanged. It is protected, so subclasses can
    /// read it.
    /// </summary>
    protected bool _isPropertyChanging;
    #endregion
  }
}
