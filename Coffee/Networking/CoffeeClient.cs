/*
 * Declares a parameterless void callback type for host registration.
 */
namespace Coffee.Networking
{
	public delegate void OnHostRegisteredHandler ();
}
