/*
 * Update receives an unsigned tick counter and the elapsed time as a float.
 */
namespace InControl
{
	public interface IUpdateable
	{
		void Update( ulong updateTick, float deltaTime );
	}
}
