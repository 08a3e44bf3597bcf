/// <summary>
/// Ways an action can be set off: by a trigger, by input, or not at all.
/// </summary>
public enum ActivationType
{
    ON_TRIGGER,
    ON_INPUT,
    NONE
}
