/*
 * Defines internal attribute types with the names and namespaces the C# compiler looks for when
 * recording nullable annotations, nullable contexts and ref-safety rules, so that nullable code
 * builds on frameworks that lack these types. The file turns on nullable context and suppresses
 * warnings only between its directives.
 */
#nullable enable
#pragma warning disable

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A Polyfill Attribute to Backport Nullable Directives
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        /// <summary>
        /// A single flag is wrapped in a one-element array, so both constructors fill the same
        /// field.
        /// </summary>
        public NullableAttribute(byte A)
        {
            this.NullableFlags = new[] { A };
        }

        /// <summary>
        /// Stores one flag per position of the annotated type, as given.
        /// </summary>
        public NullableAttribute(byte[] A)
        {
            this.NullableFlags = A;
        }

        public byte[]? NullableFlags;
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A Polyfill Attribute to Backport Nullable Directives
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Stores the flag that applies to the annotated member.
        /// </summary>
        public NullableContextAttribute(byte A)
        {
            this.Flag = A;
        }

        public byte? Flag = null;
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A Polyfill Attribute to Backport Nullable Directives
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Stores the given rule number in Version.
        /// </summary>
        public RefSafetyRulesAttribute(int A)
        {
            this.Version = A;
        }

        public int Version;
    }
}

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A Polyfill Attribute to Backport Nullable Directives
    /// </summary>
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {

    }
}

#pragma warning restore
#nullable restore
