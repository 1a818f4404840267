// STAND-IN: this is not the eSellerate SDK. The licence server and the store are not rebuilt;
// this file holds only the members that Shareware.cs calls. No serial number is ever accepted,
// the update server is never reached, and a purchase stays unpaid unless a test's own call has
// set a completed order.
namespace eWebControl
{
	public interface IeWebSDK
	{
		int eWeb_SilentCheckForUpdate(string eSellerID, string skuID, string previewID, bool silent, string updateInfo);
		int eWeb_ActivateSerialNumber(string publisherID, string activationID, string serialNumber, bool askUser);
		int eWeb_Purchase(string eSellerID, string skuID, string previewID, string couponID, string affiliateID,
			string addOns, string trackingID, string language, string options, eWebResultData resultData);
		int eWeb_ValidateSerialNumber(string serialNumber, string name, string extraData, string publisherKey);
		int eWeb_ValidateActivation(string publisherID, string activationID, string serialNumber);
	}

	public interface eWebSDK : IeWebSDK
	{
	}

	public class eWebSDKClass : eWebSDK
	{
		const int NoConnection = -536739838;
		const int UnknownSerialNumber = -536543228;
		const int SerialNumberNotValid = -536543226;
		const int Canceled = -536543220;

		static string orderSerialNumber, orderItemCheck;

		/// <summary>
		/// For tests only: the next purchase completes with this order instead of staying unpaid.
		/// </summary>
		public static void CompleteNextPurchase(string serialNumber, string itemCheck)
		{
			orderSerialNumber = serialNumber;
			orderItemCheck = itemCheck;
		}

		public int eWeb_SilentCheckForUpdate(string eSellerID, string skuID, string previewID, bool silent, string updateInfo)
		{
			return NoConnection;
		}

		public int eWeb_ActivateSerialNumber(string publisherID, string activationID, string serialNumber, bool askUser)
		{
			return UnknownSerialNumber;
		}

		public int eWeb_Purchase(string eSellerID, string skuID, string previewID, string couponID, string affiliateID,
			string addOns, string trackingID, string language, string options, eWebResultData resultData)
		{
			if (orderSerialNumber == null)
				return Canceled;
			((eWebResultDataClass) resultData).serialNumber = orderSerialNumber;
			((eWebResultDataClass) resultData).itemCheck = orderItemCheck;
			orderSerialNumber = orderItemCheck = null;
			return 0;
		}

		/// <summary>
		/// Above 0 means valid; no key is.
		/// </summary>
		public int eWeb_ValidateSerialNumber(string serialNumber, string name, string extraData, string publisherKey)
		{
			return 0;
		}

		public int eWeb_ValidateActivation(string publisherID, string activationID, string serialNumber)
		{
			return SerialNumberNotValid;
		}
	}

	public interface IeWebResultData
	{
		void eWeb_GetOrderItemsByIndex(short index, out string errorText, out string version, out string htmlNotes,
			out string guid, out string serialNumber, out string itemName, out string unitPrice, out string itemCheck,
			out string skuGuid);
	}

	public interface eWebResultData : IeWebResultData
	{
	}

	/// <summary>
	/// The order of one purchase, with its one item at index 0.
	/// </summary>
	public class eWebResultDataClass : eWebResultData
	{
		internal string serialNumber = "", itemCheck = "";

		public void eWeb_GetOrderItemsByIndex(short index, out string errorText, out string version, out string htmlNotes,
			out string guid, out string serialNumber, out string itemName, out string unitPrice, out string itemCheck,
			out string skuGuid)
		{
			errorText = version = htmlNotes = guid = itemName = unitPrice = skuGuid = "";
			serialNumber = index == 0 ? this.serialNumber : "";
			itemCheck = index == 0 ? this.itemCheck : "";
		}
	}
}
