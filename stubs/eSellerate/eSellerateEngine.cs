/*
 * Stand-in for the eSellerate purchase and licence engine (a native library declared in Module),
 * which is not to be had here. Purchase answers unpaid and issues no serials; serial validation
 * always refuses. Nothing here passes the licence check.
 */
using System.Collections.Specialized;

namespace galroBex.Licensing {
	public partial class eSellerateEngine {

		/// <summary>
		/// Result of Purchase when nothing was bought.
		/// </summary>
		public const int PurchaseNotPaid = 1;

		/// <summary>
		/// The purchase wizard: answers unpaid, with no accounts, serials or names.
		/// </summary>
		public static int Purchase(string PublisherID, string ProductID, string ParameterList, string CustomerID,
			string CustomerPassword, string SerialCount, bool StartInNewAccount, string RegistrationData,
			string PasswordSHA1, string PasswordCrypt, string AccountTemplateID, string AffiliateID,
			ref StringCollection NewAccountInfoIDs, ref StringCollection SerialNumbers, ref StringCollection SerialNames) {
			NewAccountInfoIDs.Clear();
			SerialNumbers.Clear();
			SerialNames.Clear();
			return PurchaseNotPaid;
		}

		/// <summary>
		/// Serial validation: non-zero for a valid serial. The stand-in refuses every serial.
		/// </summary>
		public static short ValidateSerialNumber(string SerialNumber, string NameBasedKey, string ExtraDataKey, string PublisherKey) {
			return 0;
		}
	}
}
