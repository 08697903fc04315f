/*
 * Declares integer enums for debug overlays, mobile shader features, render-order hooks, shader
 * load/save options, shader pass placement and surface lighting. The first three enums give each
 * member its own bit, so members combine with bitwise OR. None of the enums carries the Flags
 * attribute, so ToString on a combined value prints a number.
 */
namespace ManagedBase
{
    /// <summary>
    /// Example: FrameRate | PolygonCount is 0x400 | 0x200 = 0x600, and (value &amp; FrameRate) != 0
    /// detects FrameRate in that value again.
    /// </summary>
    public enum DebugRenderFlags_e
    {
        ResourceStatistics       = 0x00010000,
        StreamingZones           = 0x00008000,
        ThreadWorkload           = 0x00004000,
        ObjectRenderOrder        = 0x00002000,
        ScriptStatistics         = 0x00001000,
        PerformanceCounters      = 0x00000800,
        FrameRate                = 0x00000400,
        PolygonCount             = 0x00000200,
        TraceLines               = 0x00000100,
        LightInfluenceBox        = 0x00000080,
        Portals                  = 0x00000040,
        VisibilityZones          = 0x00000020,
        VisibilityObjects        = 0x00000010,
        ObjectVisibilityAssignment=0x00000008,
        ObjectVisibilityBox      = 0x00000004,
        ObjectTriangleCount      = 0x00000002,
    }

    /// <summary>
    /// None is 0, so it sets no feature; both features together give 3.
    /// </summary>
    public enum MobileShaderFlagsManaged_e
    {
        NormalMapping            = 0x00000002,
        VertexLighting           = 0x00000001,
        None                     = 0x00000000,
    }

    /// <summary>
    /// Values rise in the listed order but skip bits such as 0x10 and 0x40, so those masks name no
    /// member.
    /// </summary>
    public enum RenderOrderBits_e
    {
        PreRendering                      = 0x00000002,
        AfterSky                          = 0x00000004,
        PreSolidGeometry                  = 0x00000008,
        PreTranslucentLitGeometry         = 0x00000020,
        PreSpecialFXLitGeometry           = 0x00000080,
        PreTranslucentGeometry            = 0x00000200,
        PreSpecialFXTranslucentGeometry   = 0x00000800,
        PreParticles                      = 0x00008000,
        Particles                         = 0x00010000,
        PreForegroundObjects              = 0x00020000,
        PreCoronas                        = 0x00080000,
        PreScreenMasks                    = 0x00200000,
        GUI                               = 0x00400000,
        AfterRendering                    = 0x00800000,
        Custom                            = 0x10000000,
        PreDynamicLight                   = 0x20000000,
    }

    /// <summary>
    /// Three pairs share a value: IgnoreDescriptions with SaveAll (1), AllByteCodePlatforms with
    /// SaveCompiled (2), and IgnorePlatformBinaries with MissingPlatformHandlerAsError (16). A
    /// stored value cannot tell the two members of a pair apart.
    /// </summary>
    public enum ShaderLoadSaveFlags_e
    {
        None                             = 0,
        SaveAll                          = 1,
        SaveCompiled                     = 2,
        IgnoreCompilingFailed            = 4,
        SavePlatformBinaries             = 8,
        MissingPlatformHandlerAsError    = 0x00000010,
        IncludeDebugInfo                 = 32,
        NoOptimization                   = 64,
        ForcePartialPrecision            = 128,
        PreferFlowControl                = 256,
        ForceRecompilation               = 512,
        BreakOnFirstError                = 1024,
        KeepPermutationSources           = 4096,
        IgnoreDescriptions               = 1,
        AllByteCodePlatforms             = 2,
        IgnorePlatformBinaries           = 16,
    }
    /// <summary>
    /// Consecutive values, not bits; AUTO is 0, so it is the default of an unset field.
    /// </summary>
    public enum ShaderPassType_e
    {
        AUTO         = 0,
        Force_PreBasePass  = 1,
        Force_PostBasePass = 2,
    }
    /// <summary>
    /// How a surface is lit; stored in the native surface as one byte.
    /// </summary>
    public enum LightingMethod_e
    {
        /// <summary>
        /// Consecutive values, not bits: OR-ing Lightmapping and Dynamic gives 3, which names no
        /// member.
        /// </summary>
        FullBright   = 0,
        Lightmapping = 1,
        Dynamic      = 2,
    }
};
