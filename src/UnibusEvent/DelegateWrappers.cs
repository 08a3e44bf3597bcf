/*
 * Declares four delegates: two parameterless, one taking an object and one generic over its single
 * argument.
 */
using UnityEngine;


namespace UnibusEvent {
    public delegate void OnEvent();
    public delegate void OnEventWrapper(object _object);
    public delegate void OnEvent<T>(T action);
    public delegate void OnNoParamEventWrapper();
}
