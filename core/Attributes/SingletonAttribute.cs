using System;

namespace MivaLia.Core.Attributes
{
    /// <summary>
    /// The class is bound to itself as a container singleton.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonAttribute : Attribute
    {
    }
}
