/*
 * Supplies the marker type that init-only setters such as Cryptor.Guid need.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Kept empty, because only its existence matters.
    /// </summary>
    public sealed class IsExternalInit { }
}
