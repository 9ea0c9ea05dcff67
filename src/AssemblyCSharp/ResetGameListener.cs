/*
 * Defines a listener contract with one parameterless void callback, ResetTriggered, that
 * implementing types must supply.
 */
namespace AssemblyCSharp
{
	public interface ResetGameListener
	{
		void ResetTriggered ();
	}
}
