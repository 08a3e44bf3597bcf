// Stand-in for the other outside libraries src names (DOTween, Randomizer, Cinemachine, Standard Assets, Graphy): only what src refers to.
using UnityEngine;

namespace DG.Tweening
{
    // Placeholder: src only has `using DG.Tweening;`, the namespace has to exist.
    internal static class Placeholder { }
}

namespace DG.Tweening.Core
{
    // Placeholder: src only has `using DG.Tweening.Core;`, the namespace has to exist.
    internal static class Placeholder { }
}

namespace Randomizer
{
    // Placeholder: src only has `using Randomizer;`, the namespace has to exist.
    internal static class Placeholder { }
}

namespace Cinemachine
{
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear, Custom }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }

    public class CinemachineStateDrivenCamera : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 0.5f);
    }
}

namespace UnityStandardAssets.Utility
{
    public class AutoMoveAndRotate : MonoBehaviour { }
}

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
        public enum ModuleState { FULL, TEXT, BASIC, BACKGROUND, OFF }

        public enum ModulePosition { TOP_RIGHT, TOP_LEFT, BOTTOM_RIGHT, BOTTOM_LEFT, FREE }
    }
}
