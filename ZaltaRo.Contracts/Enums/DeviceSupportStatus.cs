namespace ZaltaRo.Contracts.Enums
{
	/// <summary>Support state of a device.</summary>
	public enum DeviceSupportStatus
	{
		/// <summary>Supported and shipping.</summary>
		Supported = 0,

		/// <summary>Still in development.</summary>
		InDevelopment = 1
	}
}
