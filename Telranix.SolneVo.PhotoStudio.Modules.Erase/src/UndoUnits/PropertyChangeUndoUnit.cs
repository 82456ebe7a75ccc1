using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits
{
	/// <summary>
	/// Records one property change on one object and looks up its setter by reflection, including
	/// non-public setters.
	/// </summary>
	public sealed class PropertyChangeUndoUnit<T, TResult> : UndoUnit where T : class
	{
		private delegate void PropertySetter(T obj, TResult value);

		private readonly String propertyName;
		private PropertySetter cachedSetter;
		private readonly T target;

		private TResult newValue;
		private TResult oldValue;
		private bool firstRedoFlag;

		public override int MergeKey
		{
			get
			{
				// The key is built from the object's hash and the property name. Merge still
				// checks for the same reference and name, because two different pairs can share a
				// key.
				return target.GetHashCode() ^ propertyName.GetHashCode();
			}
		}

		/// <summary>
		/// Creates a <see cref="PropertyChangeUndoUnit{T, TResult}"/>.
		/// </summary>
		/// <param name="obj">The object on which to change a property value.</param>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="oldValue">The value of the property when the undo unit was created.</param>
		/// <param name="newValue">The new property value.</param>
		/// <param name="isFirstRedo">Whether the first redo is skipped.</param>
		public PropertyChangeUndoUnit(T obj, string propertyName, TResult oldValue, TResult newValue, bool isFirstRedo = false)
		{
			target = obj;
			this.propertyName = propertyName;
			this.oldValue = oldValue;
			this.newValue = newValue;
			IsFirstRedo = isFirstRedo;
		}

		public bool IsFirstRedo
		{
			get
			{
				return firstRedoFlag;
			}

			set
			{
				firstRedoFlag = value;
			}
		}

		/// <summary>
		/// Merges with an other <see cref="UndoUnit"/> if it is of the same type
		/// and if the property expression is the same.
		/// </summary>
		/// <param name="otherUnit">The other undo unit.</param>
		/// <returns>The value of <see cref="UndoUnitMergeResult.Merged"/> if the methods succeeds, <see cref="UndoUnitMergeResult.Nop"/> if there
		/// were no value changes between the two units, and <see cref="UndoUnitMergeResult.NotMerged" /> if the units cannot be merged.</returns>
		public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
		{
			mergedUnit = null;
			var previousUnit = otherUnit as PropertyChangeUndoUnit<T, TResult>;
			// Only a unit with the same object reference and the same property name is combined
			// with this one.
			if (previousUnit != null && ReferenceEquals(previousUnit.target, target) && previousUnit.propertyName == propertyName)
			{
				// If the earlier unit's old value equals this unit's new value, the pair cancels
				// out. For example, 5 goes to 6 and then back to 5.
				if (EqualityComparer<TResult>.Default.Equals(previousUnit.oldValue, newValue))
				{
					// Best-case scenario, e.g. nudging in one direction and then back again.
					// We can just pretend that this operation had no effect.
					return UndoUnitMergeResult.Nop;
				}

				// The merged unit spans from the earlier old value to the latest new value.
				// IsFirstRedo is reset to false in it.
				mergedUnit = new PropertyChangeUndoUnit<T, TResult>(target, propertyName, previousUnit.oldValue, newValue);
				return UndoUnitMergeResult.Merged;

			}
			return UndoUnitMergeResult.NotMerged;
		}


		public override void Undo()
		{
			UndoOrRedo();
		}

		public override void Redo()
		{
			UndoOrRedo();
		}

		/// <summary>
		/// Applies the new value and then swaps old and new, so the next call reverts. When the
		/// first-redo skip is pending, only the swap happens.
		/// </summary>
		private void UndoOrRedo()
		{
			if (IsFirstRedo)
			{
				IsFirstRedo = false;
			}
			else
			{
				SetPropertyValue(target, newValue);
			}
			var tempValue = oldValue;
			oldValue = newValue;
			newValue = tempValue;
		}

		private void SetPropertyValue(T obj, TResult value)
		{
			// The setter is resolved once from the first target's runtime type and reused
			// afterwards. A missing property or setter fails here.
			if (cachedSetter == null)
				cachedSetter = (PropertySetter)Delegate.CreateDelegate(typeof(PropertySetter),
					obj.GetType().GetProperty(propertyName,
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.Instance)
					.GetSetMethod(true));
			cachedSetter.Invoke(obj, value);
		}

		/// <summary>
		/// A null old value reads as "add" and a null new value reads as "remove". If both are
		/// null, the result is "add".
		/// </summary>
		public override string ToString()
		{
			if (oldValue == null)
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: add {2}", target,
					propertyName, newValue);
			}

			if (newValue == null)
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: remove {2}", target, propertyName,
									 oldValue);
			}

			return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: replace {2} with {3}",
				target, propertyName, oldValue, newValue);
		}
	}


	/// <summary>
	/// simple UndoUnit to change a value on a propertykey
	/// </summary>
	/// <typeparam name="T">the type the property should have</typeparam>
	public sealed class PropertyChangeUndoUnit<T> : UndoUnit
	{
		private object node;
		private string propertyKey;
		private T oldValue;
		private T newValue;
		private bool isFirstRedo;

		public override int MergeKey => node.GetHashCode() ^ propertyKey.GetHashCode();

		/// <summary>
		/// Creates a <see cref="PropertyChangeUndoUnit{T}"/>.
		/// </summary>
		/// <param name="node">The object on which to change a property value.</param>
		/// <param name="propertyKey">The key of the property.</param>
		/// <param name="oldValue">The value of the property when the undo unit was created.</param>
		/// <param name="newValue">The new property value.</param>
		/// <param name="isFirstRedo">Whether the first redo is skipped.</param>
		public PropertyChangeUndoUnit(object node, string propertyKey, T oldValue, T newValue, bool isFirstRedo = false)
		{
			this.node = node;
			this.propertyKey = propertyKey;
			this.oldValue = oldValue;
			this.newValue = newValue;
			this.isFirstRedo = isFirstRedo;
		}

		/// <summary>
		/// Merges with an other <see cref="UndoUnit"/> if it is of the same type and if the property expression is the same.
		/// </summary>
		/// <param name="otherUnit">The other undo unit.</param>
		/// <returns>The value of <see cref="UndoUnitMergeResult.Merged"/> if the methods succeeds, 
		/// <see cref="UndoUnitMergeResult.Nop"/> if there were no value changes between the two units
		/// , and <see cref="UndoUnitMergeResult.NotMerged" /> if the units cannot be merged.</returns>
		public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
		{
			mergedUnit = null;
			var previousUnit = otherUnit as PropertyChangeUndoUnit<T>;
			if (previousUnit != null && 
				ReferenceEquals(previousUnit.node, node) && 
				previousUnit.propertyKey == propertyKey)
			{
				// Same cancellation rule: going from A to B and then back to A gives Nop.
				if (EqualityComparer<T>.Default.Equals(previousUnit.oldValue, newValue))
				{
					// Best-case scenario, e.g. nudging in one direction and then back again.
					// We can just pretend that this operation had no effect.
					return UndoUnitMergeResult.Nop;
				}

				mergedUnit = new PropertyChangeUndoUnit<T>(node, propertyKey, previousUnit.oldValue, newValue);
				return UndoUnitMergeResult.Merged;

			}
			return UndoUnitMergeResult.NotMerged;
		}

		/// <summary>
		///     Undoes the property value change.
		/// </summary>
		public override void Undo()
		{
			UndoOrRedo();
		}

		public override void Redo()
		{
			UndoOrRedo();
		}

		private void UndoOrRedo()
		{
			if(isFirstRedo)
				isFirstRedo = false;
			else
				node.SetPropertyValue(propertyKey, newValue);

			var tempValue = oldValue;
			oldValue = newValue;
			newValue = tempValue;
		}

		public override string ToString()
		{
			if (oldValue == null)
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: add {2}", node,
					propertyKey, newValue);
			}

			if (newValue == null)
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: remove {2}", node, propertyKey,
									 oldValue);
			}

			return String.Format(CultureInfo.InvariantCulture, "{0}[{1}]: replace {2} with {3}",
				node, propertyKey, oldValue, newValue);
		}
	}
}
