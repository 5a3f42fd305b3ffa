namespace TesterCore
{
	/// <summary>
	/// What the management controller's presence pong tells of its platform.
	/// </summary>
	public static class RMCPPingSample
	{
		public class PlatformData
		{
			public int MajorVersion;

			public int MinorVersion;

			public int ProvisioningState;
		}
	}
}
