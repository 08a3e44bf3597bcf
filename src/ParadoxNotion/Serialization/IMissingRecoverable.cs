using UnityEngine;


namespace ParadoxNotion.Serialization
{
    ///<summary>An interface for recovering missing types upon serialization</summary>
    public interface IMissingRecoverable
    {
        /// <summary>
        /// Holds the name of the type that could not be resolved, so it can be restored later.
        /// </summary>
        string missingType{get;set;}
        string recoveryState{get;set;}
    }
}
