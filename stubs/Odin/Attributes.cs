// Stand-in for Sirenix Odin Inspector's attributes: inspector-only markers with no effect here.
using System;

namespace Sirenix.OdinInspector
{
    // Shows a field greyed out in the inspector.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
