namespace solbeRel.Droid.DependencyServices
{
	/// <summary>
	/// Registered by solbeRelDroid.Init; the shared code opens its database through IDS_Tools.GetNewConnection, so
	/// nothing asks this service for anything.
	/// </summary>
	public class DS_SQLite
	{
	}
}
