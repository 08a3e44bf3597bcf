/*
 * Declares a contract for objects that accept a GraphyManager.ModulePosition through SetPosition.
 */
namespace Tayx.Graphy.UI
{
	public interface IMovable
	{
		void SetPosition(GraphyManager.ModulePosition newModulePosition);
	}
}
