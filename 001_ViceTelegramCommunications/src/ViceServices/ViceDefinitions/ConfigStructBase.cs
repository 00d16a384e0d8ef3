namespace ViceDefinitions
{
	/// <summary>
	/// Base class of the config structures that a service reads.
	/// </summary>
	public class ConfigStructBase
	{
	}
}
