/*
 * Declares three member-serialization modes, OptIn, OptOut and Default, with no attached
 * behaviour.
 */
namespace ParadoxNotion.Serialization.FullSerializer
{
    public enum fsMemberSerialization
    {
        OptIn,
        OptOut,
        Default

    }
}
