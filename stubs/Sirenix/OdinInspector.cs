// Plain stand-in for the Odin inspector's attributes (Sirenix.OdinInspector); editor-only, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class AssetListAttribute : Attribute
    {
        public string Path { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TableListAttribute : Attribute { }
}
