/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace ServTermInstall.Utils
{
	internal class Altadll
	{

		public Altadll()
		{
		}
	}
}
