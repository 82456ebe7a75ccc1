/*
 * Supplies an attached boolean flag for elements, plus reflection helpers that read and write a
 * WPF Control's internal flags through its non-public ReadControlFlag and WriteControlFlag
 * methods.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;
using System.Windows.Controls;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
	public static class ControlHelper
	{
		/// <summary>
		/// Default is false, so any element that never sets the flag reads false.
		/// </summary>
		public static readonly DependencyProperty IsTemplateFocusTargetProperty = DependencyProperty.RegisterAttached("IsTemplateFocusTarget", typeof(bool), typeof(ControlHelper), new UIPropertyMetadata(false));

		public static bool GetIsTemplateFocusTarget(DependencyObject element)
		{
			return (bool)element.GetValue(IsTemplateFocusTargetProperty);
		}

		public static void SetIsTemplateFocusTarget(DependencyObject element, bool value)
		{
			element.SetValue(IsTemplateFocusTargetProperty, value);
		}

		public static void InitFocusVisualStyle(this Control control, Thickness sub = default)
		{
		}

		private static void Control_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		internal static bool ReadControlFlag(this Control control, ControlFlag reqFlag)
		{
			System.Reflection.MethodInfo m = typeof(Control).GetMethod("ReadControlFlag", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			System.Reflection.ParameterInfo p = m.GetParameters()[0];
			// Enum.ToObject converts by underlying number, so each ControlFlag member must hold
			// the same value as its counterpart in the parameter's enum type.
			return (bool)m.Invoke(control, new object[] { Enum.ToObject(p.ParameterType, reqFlag) });
		}

		internal static void WriteControlFlag(this Control control, ControlFlag reqFlag, bool set)
		{
			System.Reflection.MethodInfo m = typeof(Control).GetMethod("WriteControlFlag", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			System.Reflection.ParameterInfo p = m.GetParameters()[0];
			// The flag is converted as in ReadControlFlag; set is passed as the second argument to
			// turn the flag on or off.
			m.Invoke(control, new object[] { Enum.ToObject(p.ParameterType, reqFlag), set });
		}
	}
}
