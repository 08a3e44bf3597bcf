/*
 * Declares plain enumerations with no behaviour of their own: mouse, trigger and collision event
 * kinds, mouse buttons, press phases, arithmetic and comparison operations, play directions and a
 * two-valued status.
 */
using ParadoxNotion;
using UnityEngine;

namespace ParadoxNotion
{
    //Helper enums
    public enum MouseInteractionTypes
    {
        MouseEnter,
        MouseExit,
        MouseOver
    }

    //Helper enums
    public enum TriggerTypes
    {
        TriggerEnter,
        TriggerExit,
        TriggerStay
    }

    //Helper enums
    public enum CollisionTypes
    {
        CollisionEnter,
        CollisionExit,
        CollisionStay
    }

    //Helper enums
    public enum MouseClickEvent
    {
        MouseDown,
        MouseUp
    }

    public enum ButtonKeys
    {
        Left,
        Right,
        Middle
    }

    public enum PressTypes
    {
        Down,
        Up,
        Pressed
    }

    public enum OperationMethod
    {
        Set,
        Add,
        Subtract,
        Multiply,
        Divide
    }

    public enum CompareMethod
    {
        /// <summary>
        /// Values are set explicitly, so casts to or from int stay stable even if members are
        /// reordered.
        /// </summary>
        EqualTo = 0,
        GreaterThan = 1,
        LessThan = 2,
        GreaterOrEqualTo = 3,
        LessOrEqualTo = 4
    }

    public enum PlayDirections
    {
        Forward,
        Backward,
        Toggle
    }

    public enum CompactStatus
    {
        /// <summary>
        /// Failure is zero, so an unassigned field of this type reads as Failure.
        /// </summary>
        Failure = 0,
        Success = 1
    }
}
