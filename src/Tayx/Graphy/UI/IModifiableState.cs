/*
 * Declares a contract for objects that accept a GraphyManager.ModuleState through SetState.
 */
namespace Tayx.Graphy.UI
{
	public interface IModifiableState
	{
		void SetState(GraphyManager.ModuleState newState);
	}
}
