/*
 * An undo unit that swaps the erase view model's selection with a stored string. Each Undo or Redo
 * saves the current selection, loads the stored one, and keeps the saved copy for the next call.
 */
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits
{
	public class SelectionChangeUndoUnit : UndoUnit
	{
		protected readonly EraseViewModel _vm;
		private string _selection;
		private bool _isFirstRedo;

		public SelectionChangeUndoUnit(EraseViewModel vm, string value, bool isNewValue)
		{
			_vm = vm;
			_selection = value;
			// When isNewValue is false, the first Undo or Redo call only clears this flag.
			_isFirstRedo = !isNewValue;
		}

		public override void Redo()
		{
			base.Redo();
			RedoOrUndo();
		}

		private void RedoOrUndo()
		{
			if (_isFirstRedo)
			{
				_isFirstRedo = false;

				return;
			}

			// The selection is saved before Load so that the next call can restore it.
			var currentValue = _vm.Selection.Save();

			_vm.Selection.Load(_selection);

			_selection = currentValue;
		}

		public override void Undo()
		{
			base.Undo();
			RedoOrUndo();
		}
	}
}
