// Stand-in for the NaughtyAttributes inspector attributes: markers only, the inspector they drive is not here.
using System;

namespace NaughtyAttributes
{
    public enum ProgressBarColor { Red, Pink, Orange, Yellow, Green, Blue, Indigo, Violet, White }

    [AttributeUsage(AttributeTargets.Field)]
    public class BoxGroupAttribute : Attribute
    {
        /// <summary>
        /// The group name is dropped here, unlike the library, which keeps it in a Name property
        /// for the inspector to read.
        /// </summary>
        public BoxGroupAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ProgressBarAttribute : Attribute
    {
        public ProgressBarAttribute(string name, float maxValue, ProgressBarColor color) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableListAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SliderAttribute : Attribute
    {
        public SliderAttribute(float minValue, float maxValue) { }

        public SliderAttribute(int minValue, int maxValue) { }
    }
}
