// Stand-in for Unity's engine (UnityEngine): the attributes the game's scripts carry.
using System;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    /// <summary>
    /// Derives straight from Attribute here; Unity's HeaderAttribute is a PropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}
