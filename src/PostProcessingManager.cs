/*
 * Drives the bloom, chromatic aberration and lens distortion intensities of one post-process
 * profile. Init caches those settings from the profile and applies the defaults.
 * StartPostProcessEffect then sets or fades each listed setting to a scaled target, and once the
 * effect's duration has passed, Update fades all three back to the defaults over the effect's
 * fade-out time. Fades run as coroutines stepping once per frame, and starting a new effect stops
 * all of them. Settings missing from the profile stay null, and every setter and fade skips them.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingManager : MonoBehaviour
{
    /// <summary>
    /// Values are written into this profile's own settings objects.
    /// </summary>
    [SerializeField] private PostProcessProfile m_postProcessProfile;

    [Header("Initial Values")]
    [SerializeField] [Slider(0.0f, 10.0f)] private float m_defaultBloom = 3;
    [SerializeField] [Slider(0.0f, 1.0f)] private float m_defaultChromaticAberration;
    [SerializeField] [Slider(-100.0f, 100.0f)] private float m_defaultLensDistortion = 15.0f;
    
    private Bloom m_bloomSetting;
    private LensDistortion m_lensDistortionSetting;
    private ChromaticAberration m_chromaticAberrationSetting;

    /// <summary>
    /// The running effect, cleared once its duration ends and the fade-out begins.
    /// </summary>
    private PostProcessEffect m_currentEffect;
    /// <summary>
    /// Seconds since the current effect started, including its fade-in.
    /// </summary>
    private float m_postProcessTimer;
    
    public void Init()
    {
        GetSettings();
        SetToDefaultValues();
    }

    void Update()
    {
        if (m_currentEffect != null)
        {
            m_postProcessTimer += Time.deltaTime;
            // Duration counts from the start, so fade-in time is part of it: a duration of 2 with
            // a fade-in of 0.5 holds the target for about 1.5 seconds.
            if (m_postProcessTimer >= m_currentEffect.Duration)
            {
                // A fade-out of zero snaps straight back to the defaults.
                SetToDefaultValues(m_currentEffect.FadeOutDuration);
                m_postProcessTimer = 0;
                m_currentEffect = null;
            }
        }
    }
    
    private void GetSettings()
    {
        // If the profile holds two settings of one kind, the later one is kept.
        for (int i = 0; i < m_postProcessProfile.settings.Count; i++)
        {
            if (m_postProcessProfile.settings[i] is Bloom)
            {
                m_bloomSetting = m_postProcessProfile.settings[i] as Bloom;
            }
            else if(m_postProcessProfile.settings[i] is ChromaticAberration)
            {
                m_chromaticAberrationSetting = m_postProcessProfile.settings[i] as ChromaticAberration;
            }
            else if(m_postProcessProfile.settings[i] is LensDistortion)
            {
                m_lensDistortionSetting = m_postProcessProfile.settings[i] as LensDistortion;
            }
        }
    }

    public void SetToDefaultValues(float duration = 0.0f)
    {
        // Zero or a negative value means an instant change, while a positive value starts three
        // fades that run side by side.
        if (duration > 0)
        {
            StartCoroutine(LerpBloom(m_defaultBloom, duration));
            StartCoroutine(LerpChromaticAberration(m_defaultChromaticAberration, duration));
            StartCoroutine(LerpLensDistortion(m_defaultLensDistortion, duration));
        }
        else
        {
            SetBloom(m_defaultBloom);
            SetChromaticAberration(m_defaultChromaticAberration);
            SetLensDistortion(m_defaultLensDistortion);
        }
    }

    public void StartPostProcessEffect(PostProcessEffect effect, float value)
    {
        // A new effect stops the fades still running, such as the last one's fade-out, and
        // starts its own time.
        StopAllCoroutines();
        m_postProcessTimer = 0;
        for (int i = 0; i < effect.EffectsData.Length; i++)
        {
            if (effect.FadeInDuration > 0.0f)
            {
                // Each target is the caller's value times the entry's value, so 2 with an entry of
                // 1.5 gives 3.
                LerpPostProcessEffect(effect.EffectsData[i].Effect, value * effect.EffectsData[i].Value,
                    effect.FadeInDuration);
            }
            else
            {
                SetPostProcessEffect(effect.EffectsData[i].Effect, value * effect.EffectsData[i].Value);
            }
        }

        // Assigned after the loop, this arms Update's countdown.
        m_currentEffect = effect;
    }
    
    public void SetPostProcessEffect(PostProcessEffectName effect, float value)
    {
        // Names with no case here are ignored.
        switch (effect)
        {
            case PostProcessEffectName.BLOOM:
                SetBloom(value);
                break;
            case PostProcessEffectName.CHROMATIC_ABERRATION:
                SetChromaticAberration(value);
                break;
            case PostProcessEffectName.LENS_DISTORTION:
                SetLensDistortion(value);
                break;
        }
    }

    public void LerpPostProcessEffect(PostProcessEffectName effect, float toValue, float duration)
    {
        switch (effect)
        {
            case PostProcessEffectName.BLOOM:
                StartCoroutine(LerpBloom(toValue, duration));
                break;
            case PostProcessEffectName.CHROMATIC_ABERRATION:
                StartCoroutine(LerpChromaticAberration(toValue, duration));
                break;
            case PostProcessEffectName.LENS_DISTORTION:
                StartCoroutine(LerpLensDistortion(toValue, duration));
                break;
        }
    }


    #region BLOOM
    private void SetBloom(float value)
    {
        if (m_bloomSetting == null)
        {
            return;
        }
        m_bloomSetting.intensity.value = value;
    }

    System.Collections.IEnumerator LerpBloom(float toValue, float duration)
    {
        float timer = 0;
        // A profile without this setting has nothing to fade.
        if (m_bloomSetting == null)
            yield break;
        // The fade starts from whatever intensity is current, so it can pick up partway through an
        // earlier change.
        float startValue = m_bloomSetting.intensity.value;

        // Mathf.Lerp clamps its fraction, so the last step lands on the target. With a duration of
        // 0.5 and frames of 0.2 s, the fractions are 0.4, 0.8 and then 1.2, which sets exactly
        // toValue.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            SetBloom(Mathf.Lerp(startValue, toValue, timer / duration));
            yield return null;
        }
    }
    #endregion

    #region CHROMATIC ABERRATION
    private void SetChromaticAberration(float value)
    {
        if (m_chromaticAberrationSetting == null)
        {
            return;
        }
        m_chromaticAberrationSetting.intensity.value = value;
    }
    
    System.Collections.IEnumerator LerpChromaticAberration(float toValue, float duration)
    {
        float timer = 0;
        // A profile without this setting has nothing to fade.
        if (m_chromaticAberrationSetting == null)
            yield break;
        // Like the bloom fade, this starts from the current intensity.
        float startValue = m_chromaticAberrationSetting.intensity.value;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Stepped and clamped the same way as the bloom fade, ending exactly on toValue.
            SetChromaticAberration(Mathf.Lerp(startValue, toValue, timer / duration));
            yield return null;
        }
    }
    #endregion

    #region LENS DISTORTION
    private void SetLensDistortion(float value)
    {
        if (m_lensDistortionSetting == null)
        {
            return;
        }
        m_lensDistortionSetting.intensity.value = value;
    }
    
    System.Collections.IEnumerator LerpLensDistortion(float toValue, float duration)
    {
        float timer = 0;
        // A profile without this setting has nothing to fade.
        if (m_lensDistortionSetting == null)
            yield break;
        // Like the other fades, this reads the starting intensity once, before the first frame's
        // step.
        float startValue = m_lensDistortionSetting.intensity.value;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Each frame moves the fraction by that frame's delta time, so uneven frames still
            // finish after about the given duration.
            SetLensDistortion(Mathf.Lerp(startValue, toValue, timer / duration));
            yield return null;
        }
    }
    #endregion
}
