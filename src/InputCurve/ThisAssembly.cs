namespace InputCurve
{
    /// <summary>
    /// Provides access to build metadata and public key information.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
    static class ThisAssembly
    {
        /// <summary>
        /// The current version .
        /// </summary>
        internal const string AssemblyVersion = "30.0.0.0";

        /// <summary>
        /// The current informational version.
        /// </summary>
        internal const string AssemblyInformationalVersion = "30.0.5+b8c847472a";

        /// <summary>
        /// The current file version.
        /// </summary>
        internal const string AssemblyFileVersion = "30.0.5.47304";

        /// <summary>The lowercase commit SHA-1 from Git.</summary>
        internal const string GitCommitId = "b8c847472abd23438e53fb67578bc30eaf81e21e";

        /// <summary>The UTC date of the Git commit.</summary>
        internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638998535910000000, global::System.DateTimeKind.Utc);

        /// <summary>The UTC author date of the Git commit.</summary>
        internal static readonly global::System.DateTime GitCommitAuthorDate = new global::System.DateTime(638998535910000000, global::System.DateTimeKind.Utc);

        /// <summary>Gets a value indicating whether the project is publicly released.</summary>
        internal const bool IsPublicRelease = false;

        /// <summary>Gets a value indicating whether the repo is in a pre-release state.</summary>
        internal const bool IsPrerelease = false;

        /// <summary>Gets the configuration (e.g. Debug, Release, Retail).</summary>
        internal const string AssemblyConfiguration = "Release";

        /// <summary>Gets the public key token.</summary>
        internal const string PublicKeyToken = "758522ec60affc37";

        /// <summary>Gets the public key.</summary>
        internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100f1e4a84c2e24900998d6d40b248eb1cc1e095b6545b5f726e1ef927295572612d4ef6ac7f21f9d9b3f8454f1794f80af2e3bce04fbe778ffc23dd8c4c7e2071a6aac4e6a3b8be124c0d4e3e79c207d958b3e3442bbabac5da67e68e15b0cae644d08419f184ea9d3d15176b40ec953585a800083b97575a0e42c7cffe408f5c0";

        /// <summary>Gets the name.</summary>
        internal const string AssemblyName = "InputCurve";

        /// <summary>
        /// Gets the root namespace.
        /// </summary>
        internal const string RootNamespace = "InputCurve";

        /// <summary>
        /// Gets the app name.
        /// </summary>
        internal const string AssemblyTitle = "InputCurve.net8.0-windows";

    }
}
