using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Engine.VIP.Data;

namespace Engine
{
	/// <summary>
	/// The game's half of the user: settings, dates, the piggy bank and purchase records. The
	/// engine's half is in Engine/User.cs.
	/// </summary>
	public partial class User
	{
		public const string PIGGY_BANK_RESOURCE = "PiggyBank";

		/// <summary>
		/// The bundle config last loaded; set by UserManager, not saved with the user.
		/// </summary>
		[JsonIgnore]
		public BundleConfig LastBundleConfig { get; set; }

		/// <summary>
		/// Named timestamps in UTC, such as the ad throttle stamps.
		/// </summary>
		public Dictionary<string, DateTime> Dates { get; set; } = new Dictionary<string, DateTime>();

		/// <summary>
		/// Paid store purchases not yet known to be consumed, by SKU.
		/// </summary>
		public Dictionary<string, LeftOverPurchase> PotentiallyUnconsumedSkus { get; set; } = new Dictionary<string, LeftOverPurchase>();

		/// <summary>
		/// Gift sends awaiting delivery, by friend id, with the time each was sent.
		/// </summary>
		public Dictionary<string, DateTime> PendingGiftSends { get; set; } = new Dictionary<string, DateTime>();

		public VIPUserData VIP { get; set; } = new VIPUserData();

		public bool MuteMusic { get; set; }
		public bool MuteSound { get; set; }

		/// <summary>
		/// The lobby the user is in, counted from 1.
		/// </summary>
		public int CurrentLobby { get; set; } = 1;

		/// <summary>
		/// Local time of the last daily bonus collection; the next is ready DailyBonusMinuteDuration
		/// minutes later.
		/// </summary>
		public DateTime LastCollection { get; set; }
		public int DailyBonusMinuteDuration { get; set; }

		public double MoneyInThePiggyBank
		{
			get { return GetResource(PIGGY_BANK_RESOURCE).Count; }
		}

		/// <summary>
		/// Breaks the piggy bank: its money becomes credits, and the collection is counted under
		/// the piggy bank's name.
		/// </summary>
		public void CollectMoneyInThePiggyBank(string piggyBankName)
		{
			Resource piggyBank = GetResource(PIGGY_BANK_RESOURCE);
			Credits += piggyBank.Count;
			piggyBank.Count = 0;
			GetResource("PiggyBankCollected_" + piggyBankName).Count += 1;
		}

		public void SetDate(string key, DateTime date)
		{
			Dates[key] = date;
		}

		/// <summary>
		/// Null when the date was never set.
		/// </summary>
		public DateTime? GetDate(string key)
		{
			DateTime date;
			if (Dates.TryGetValue(key, out date))
				return date;
			return null;
		}

		public void SetResource(string name, double count)
		{
			GetResource(name).Count = count;
		}
	}
}
