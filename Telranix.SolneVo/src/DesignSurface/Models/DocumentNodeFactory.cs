/*
 * Builds document nodes by reflection through their parameterless constructors, then applies each
 * node's default attributes before returning it.
 */
using System;

namespace Telranix.SolneVo.DesignSurface.Models
{
    public static class DocumentNodeFactory
    {
        public static DocumentNode CreateInstance(Type type)
        {
            var node = Activator.CreateInstance(type) as DocumentNode;
            node.SetDefaultAttributes();

            return node;
        }
        public static T CreateInstance<T>() where T : DocumentNode
        {
            // The constraint on T guarantees this cast yields a DocumentNode.
            var node = (T)Activator.CreateInstance(typeof(T));
            node.SetDefaultAttributes();

            return node;
        }
    }
}
