namespace Engine.VIP.Data
{
	/// <summary>
	/// The VIP state saved with the user.
	/// </summary>
	public class VIPUserData
	{
		/// <summary>
		/// The VIP tier recorded at the last UserManager.UpdateVIPData, i.e. the tier the user has
		/// been shown as; the current tier can be higher until the next update.
		/// </summary>
		public int LastSeenTier { get; set; }
	}
}
