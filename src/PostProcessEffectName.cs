/// <summary>
/// Names three post-process effects: bloom, chromatic aberration and lens distortion.
/// </summary>
public enum PostProcessEffectName
{
    BLOOM,
    CHROMATIC_ABERRATION,
    LENS_DISTORTION
}
