/*
 * Holds a named set of post-process effect values with fade-in, hold and fade-out times that the
 * post-processing manager reads. StartPostProcess fetches that manager from GameManager on its
 * first call, hands it this effect and a value, and resets the timer to the duration.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessEffect : MonoBehaviour
{
    [SerializeField] private string m_name = "High";
    [SerializeField] private PPEffectData[] m_effects = null;
    [Header("Timing")]
    [SerializeField][Slider(0, 10)] private float m_fadeInDuration = 2;
    [SerializeField][Slider(0, 100)] private float m_duration = 30;
    [SerializeField][Slider(0, 100)] private float m_fadeOutDuration = 10;

    private float m_postProcessTimer = 0;
    private PostProcessingManager m_postProcessManager;

    public float FadeInDuration => m_fadeInDuration;
    public float Duration => m_duration;
    public float FadeOutDuration => m_fadeOutDuration;
    public PPEffectData[] EffectsData => m_effects;

    #region Unibus methods

    public void StartPostProcess(float value)
    {
        // Looked up lazily on the first call and reused afterwards.
        if (m_postProcessManager == null) m_postProcessManager = GameManager.Instance.PostProcessManager;
        m_postProcessManager.StartPostProcessEffect(this, value);
        m_postProcessTimer = m_duration;
    }

    #endregion

    [System.Serializable]
    public struct PPEffectData
    {
        public PostProcessEffectName Effect;
        public float Value;
    }
}
