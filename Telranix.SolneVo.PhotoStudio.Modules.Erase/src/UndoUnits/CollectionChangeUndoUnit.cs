/*
 * Records one change to a list-valued property of an object (an insert, removal or replacement at
 * one index) so it can be replayed. Undo and Redo both call Apply, which performs the stored
 * change and then swaps the old and new children. Each call therefore reverses the one before it.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits
{
    /// <summary>
    /// T is compared with null, so a null old child marks an insert and a null new child marks a
    /// removal; for a non-nullable value type T neither is ever null, and every call is a
    /// replacement.
    /// </summary>
    public sealed class CollectionChangeUndoUnit<T> : UndoUnit
    {
        private int _index;

        private T _newChildNode;

        private object _node;

        private T _oldChildNode;

        private string _propertyName;

        public CollectionChangeUndoUnit(object node, string propertyName, int index, T oldChildNode, T newChildNode)
        {
            _propertyName = propertyName;
            _node = node;
            _index = index;
            _oldChildNode = oldChildNode;
            _newChildNode = newChildNode;
        }

        public override void Redo()
        {
            Apply();
        }

        private void Apply()
        {
            // The list is looked up by property name on each call, and the property's value must
            // implement IList.
            IList list = _node.GetPropertyValue(_propertyName) as IList;
            // Example: old null, new X, index 2 inserts X at 2, then the swap leaves old X and new
            // null, so the next call removes item 2.
            if (_oldChildNode == null)
            {
                list.Insert(_index, _newChildNode);
            }
            else if (_newChildNode == null)
            {
                list.RemoveAt(_index);
            }
            else
            {
                list[_index] = _newChildNode;
            }
            T oldChildNode = _oldChildNode;
            _oldChildNode = _newChildNode;
            _newChildNode = oldChildNode;
        }

        public override string ToString()
        {
            // ToString reads the current fields, so after a swap it describes what the next call
            // will do.
            if (_oldChildNode == null)
            {
                return string.Format((IFormatProvider)CultureInfo.InvariantCulture, "{0}.{1}[{2}]: insert {3}", new object[4] { _node, _propertyName, _index, _newChildNode });
            }
            if (_newChildNode == null)
            {
                return string.Format((IFormatProvider)CultureInfo.InvariantCulture, "{0}.{1}[{2}]: remove {3}", new object[4] { _node, _propertyName, _index, _oldChildNode });
            }
            return string.Format((IFormatProvider)CultureInfo.InvariantCulture, "{0}.{1}[{2}]: replace {3} with {4}", new object[5] { _node, _propertyName, _index, _oldChildNode, _newChildNode });
        }

        public override void Undo()
        {
            Apply();
        }
    }
}
