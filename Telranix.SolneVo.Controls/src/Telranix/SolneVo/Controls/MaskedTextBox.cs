/*
 * A WPF TextBox subclass that keeps its text shaped by a MaskedTextProvider mask. Each read of
 * MaskProvider builds a new provider from Mask and the current Text. Edits are made on that copy
 * and written back through SetText, which also places the caret. While a mask is set, any value
 * assigned to Text is coerced through the mask. Typing, Delete, Space and Backspace are
 * intercepted and mapped to the mask's edit positions, and paste is enabled only when the trimmed
 * clipboard text verifies against the mask. IsMaskFull is recomputed after each text change and
 * raises IsMaskFullChanged when it flips.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
	public class MaskedTextBox : TextBox
	{
		public static readonly DependencyProperty MaskProperty;

		public event RoutedPropertyChangedEventHandler<bool> IsMaskFullChanged;

		private static readonly DependencyPropertyKey IsMaskFullPropertyKey;

		public static readonly DependencyProperty IsMaskFullProperty;

		/// <summary>
		/// Returns null when Mask is null. Otherwise each read gives a separate provider, so
		/// changes made to it reach Text only when written back with SetText.
		/// </summary>
		public MaskedTextProvider? MaskProvider
		{
			get
			{
				MaskedTextProvider? maskedTextProvider = null;
				if (Mask != null)
				{
					maskedTextProvider = new MaskedTextProvider(Mask);
					maskedTextProvider.Set(base.Text);
				}
				return maskedTextProvider;
			}
		}

		public string? Mask
		{
			get
			{
				return (string?)GetValue(MaskProperty);
			}
			set
			{
				SetValue(MaskProperty, value);
			}
		}

		public bool IsMaskFull
		{
			get
			{
				return (bool)GetValue(IsMaskFullProperty);
			}
			internal set
			{
				SetValue(IsMaskFullPropertyKey, value);
			}
		}

		private static void OnMaskChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			MaskedTextBox maskedTextBox = (MaskedTextBox)o;
			// Rewrites the existing text in the new mask's display form and moves the caret to the
			// start.
			maskedTextBox.SetText(maskedTextBox.MaskProvider, 0);
			maskedTextBox.IsMaskFull = maskedTextBox.MaskProvider?.MaskFull ?? false;
		}

		static MaskedTextBox()
		{
			MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox), new UIPropertyMetadata(null, OnMaskChanged));
			IsMaskFullPropertyKey = DependencyProperty.RegisterReadOnly("IsMaskFull", typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(false, OnIsMaskFullPropertyChanged));
			IsMaskFullProperty = IsMaskFullPropertyKey.DependencyProperty;
			FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata
			{
				CoerceValueCallback = delegate(DependencyObject o, object value)
				{
					MaskedTextBox maskedTextBox = (MaskedTextBox)o;
					if (maskedTextBox.Mask != null)
					{
						MaskedTextProvider maskedTextProvider = new MaskedTextProvider(maskedTextBox.Mask);
						maskedTextProvider.Set((string)value ?? "");
						return maskedTextProvider.ToDisplayString();
					}
					return value;
				}
			};
			TextProperty.OverrideMetadata(typeof(MaskedTextBox), metadata);
		}

		private static void OnIsMaskFullPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((MaskedTextBox)o).OnIsMaskFullChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnIsMaskFullChanged(bool oldValue, bool newValue)
		{
			this.IsMaskFullChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			// Setting the read-only property raises IsMaskFullChanged only when the value actually
			// differs, because the change callback runs only then.
			IsMaskFull = MaskProvider?.MaskFull ?? false;
		}

		public MaskedTextBox()
		{
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
			// Cut has no execute handler, and its CanExecute always reports false, so cutting is
			// disabled.
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, null, OnCanExecuteCut));
		}

		private static void OnCanExecuteCut(object s, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			e.Handled = true;
		}

		private static void OnCanExecutePaste(object s, CanExecuteRoutedEventArgs e)
		{
			MaskedTextBox maskedTextBox = (MaskedTextBox)s;
			// Without a mask the event is left unhandled, so the TextBox's own Paste applies.
			if (maskedTextBox.Mask == null)
			{
				return;
			}
			string clipboardText = null;
			// A failing clipboard read is swallowed, so the query simply ends up reporting that
			// paste is unavailable.
			try
			{
				clipboardText = Clipboard.GetText(TextDataFormat.Text);
			}
			catch (Exception)
			{
			}
			if (!string.IsNullOrEmpty(clipboardText))
			{
				clipboardText = clipboardText.Trim();
				// Paste is enabled only when the whole trimmed text verifies against the mask and
				// the hint is Success.
				if (maskedTextBox.MaskProvider.VerifyString(clipboardText, out var _, out var testHint) && testHint == MaskedTextResultHint.Success)
				{
					e.CanExecute = true;
					e.Handled = true;
				}
				else
				{
					e.CanExecute = false;
					e.Handled = true;
				}
			}
			else
			{
				e.CanExecute = false;
				e.Handled = true;
			}
		}

		private static void OnExecutedPaste(object s, RoutedEventArgs e)
		{
			string clipboardText = Clipboard.GetText(TextDataFormat.Text);
			MaskedTextBox maskedTextBox = (MaskedTextBox)s;
			if (string.IsNullOrEmpty(clipboardText))
			{
				e.Handled = true;
				return;
			}
			clipboardText = clipboardText.Trim();
			MaskedTextProvider maskProvider = maskedTextBox.MaskProvider;
			if (!maskProvider.VerifyString(clipboardText, out var _, out var testHint) || testHint != MaskedTextResultHint.Success)
			{
				e.Handled = true;
				return;
			}
			// Overwrites the mask's characters from position 0. Assigning Text afterwards passes
			// through the coercion callback again.
			maskProvider.Replace(clipboardText, 0);
			maskedTextBox.Text = maskProvider.ToDisplayString();
			e.Handled = true;
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			if (base.IsReadOnly)
			{
				e.Handled = true;
				return;
			}
			if (Mask == null)
			{
				base.OnPreviewTextInput(e);
				return;
			}
			int caretIndex = base.SelectionStart;
			MaskedTextProvider maskProvider = MaskProvider;
			// With the caret at or past the end, nothing is inserted, but the event is still
			// handled.
			if (caretIndex < base.Text.Length)
			{
				// Skips literal positions first. For example, with mask "00-00" and the caret at 2
				// (the '-'), the character goes to 3 and the caret ends at 4.
				caretIndex = GetNextCharacterPosition(caretIndex);
				// With Insert toggled on, typing overwrites the current character. Otherwise it is
				// inserted and later characters shift right.
				if (Keyboard.IsKeyToggled(Key.Insert))
				{
					if (maskProvider.Replace(e.Text, caretIndex))
					{
						caretIndex++;
					}
				}
				else if (maskProvider.InsertAt(e.Text, caretIndex))
				{
					caretIndex++;
				}
				caretIndex = GetNextCharacterPosition(caretIndex);
			}
			// Marking the event handled keeps the raw character out of Text; SetText writes the
			// masked result instead.
			e.Handled = true;
			SetText(maskProvider, caretIndex);
			base.OnPreviewTextInput(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			MaskedTextProvider? maskProvider = MaskProvider;
			if (maskProvider == null)
			{
				return;
			}
			int selectionStart = base.SelectionStart;
			int selectionLength = base.SelectionLength;
			// The end index is inclusive. For example, start 2 with length 3 gives end 4; an empty
			// selection gives end equal to start.
			int selectionEnd = ((selectionLength == 0) ? selectionStart : (selectionStart + selectionLength - 1));
			if (e.Key == Key.Delete && selectionStart < base.Text.Length)
			{
				if (maskProvider.RemoveAt(selectionStart, selectionEnd))
				{
					SetText(maskProvider, selectionStart);
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Space)
			{
				if (maskProvider.InsertAt(" ", selectionStart))
				{
					SetText(maskProvider, selectionStart);
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Back)
			{
				// Backspace with no selection removes the character before the caret and leaves
				// the caret at that position.
				if (selectionStart > 0 && selectionLength == 0)
				{
					selectionStart--;
					if (maskProvider.RemoveAt(selectionStart))
					{
						SetText(maskProvider, selectionStart);
					}
				}
				// With a selection, the whole range is removed and the caret moves one place left
				// of the selection start, if possible.
				if (selectionLength != 0 && maskProvider.RemoveAt(selectionStart, selectionEnd))
				{
					if (selectionStart > 0)
					{
						selectionStart--;
					}
					SetText(maskProvider, selectionStart);
				}
				e.Handled = true;
			}
		}

		private void SetText(MaskedTextProvider? maskProvider, int selectionStart)
		{
			base.Text = maskProvider?.ToDisplayString();
			// The caret is set after the text is replaced, so the replacement doesn't move it.
			base.SelectionStart = selectionStart;
		}

		private int GetNextCharacterPosition(int startPosition)
		{
			// Searches forward for an editable position. When there is none (-1), the caret stays
			// where it was.
			int editPosition = MaskProvider.FindEditPositionFrom(startPosition, direction: true);
			if (editPosition == -1)
			{
				return startPosition;
			}
			return editPosition;
		}
	}
}
