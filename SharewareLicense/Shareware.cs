/*
 * Wraps the eWeb SDK to buy, activate and verify a license and to check for updates, keeping the
 * serial number in the registry through Reg under "SerialNumber". A successful purchase or manual
 * activation writes the serial there. isRegistered reads it back, validates it locally with the
 * publisher key and a fixed prefix, then confirms activation with the server. Each method creates
 * its own SDK object and turns the SDK's integer result into a bool, usually with a message in
 * responseStr.
 */
using System;
using Microsoft;
using eWebControl;

namespace pridaLia.SharewareLicense
{
	public class Shareware
	{
		/// <summary>
		/// Identifiers passed to the SDK calls below. The publisher key is used only for local
		/// serial validation.
		/// </summary>
		private const String publisherID = "PUBLISHER_ID_PLACEHOLDER";
		private const String eSellerID = "ESELLER_ID_PLACEHOLDER";
		private const String skuID = "SKU_ID_PLACEHOLDER";
		private const String previewID = "PREVIEW_ID_PLACEHOLDER";
		private const String activationID = "ACTIVATION_ID_PLACEHOLDER";
		private const String publisher_Key = "PUBLISHER_KEY_PLACEHOLDER";
		private const String couponID = "COUPON_ID_PLACEHOLDER";

		public Shareware()
		{

		}

		/// <summary>
		/// responseStr is left as passed when no serial is stored.
		/// </summary>
		public bool isRegistered(ref string responseStr)
		{
			if(ConfirmEsellerate(ref responseStr))
			{
				return true;
			}
			return false;

		}

		public bool CheckForUpdate(ref string responseStr)
		{
			int result;
			bool retVal=false;

			eWebSDK sdk = new eWebSDKClass();
			// Only a result of 0 returns true. Two known codes set a message, and any other code
			// leaves responseStr unchanged.
			result = ((IeWebSDK) sdk).eWeb_SilentCheckForUpdate(eSellerID, skuID, previewID, true, null);
			switch (result)
			{
				case -536739838:
					responseStr="No internet connection detected";
					break;
				case 0:
					retVal=true;
					break;
				case 1610612743:
					responseStr="This is the most current version";
					break;
			}
			
			return(retVal);	
		}

		public bool SilentCheckForUpdate()
		{
			int result;
			bool retVal=false;

			eWebSDK sdk = new eWebSDKClass();
			// Same call as CheckForUpdate, but without messages.
			result = ((IeWebSDK) sdk).eWeb_SilentCheckForUpdate(eSellerID, skuID, previewID, true, null);
			if(result==0)
			{
				retVal=true;
			}
			return(retVal);
		}

		public bool ManualRegistration(string serialNumber,ref string responseStr)
		{
			int result;
			bool retVal=false;

			eWebSDK sdk = new eWebSDKClass();
			// Only result 0 stores the serial in the registry. Codes not listed below return false
			// with responseStr unchanged.
			result = ((IeWebSDK) sdk).eWeb_ActivateSerialNumber(publisherID, activationID, serialNumber, true);
			switch(result)
			{
				case -536805372: 
					responseStr="eSellerateEngine not found";
					break;
				case -536543231: 
					responseStr="Product activation for iTSync failed. Activation ID unknown.";
					break;
				case -536543228: 
					responseStr="Product activation for iTSync failed. Unknown serial number.";
					break;
				case -536543226: 
					responseStr="Product activation for iTSync failed. Serial number is not valid.";
					break;
				case -536543225: 
					responseStr="Product activation for iTSync failed. Invalid order.";
					break;
				case -536543224: 
					responseStr="Product activation for iTSync failed. Serial number activation limit met.";
					break;
				case -536543223: 
					responseStr="Product activation for iTSync failed. Serial number is not unique.";
					break;
				case -536543222:
					responseStr="The activation of iTSync did not complete successfully.";
					break;
				case 0: // activation successful
					Reg.WriteToRegistry(serialNumber,"SerialNumber");
					responseStr="Product activation successful.";
					retVal=true;
					break;
			}

			return(retVal);
		}

		public bool Register(ref string responseStr)
		{
			bool retVal=false;
			// Any value other than "nonreg", including null from a failed read, takes the coupon
			// branch.
			string serialNumber = Reg.ReadFromOldRegistry("SerialNumber");
			if(serialNumber=="nonreg")
			{
				// no preexisting serial number
				retVal=Register(ref responseStr,"");
			}
			else
			{
				// user has an existing key, so give coupon code for discount
				retVal=Register(ref responseStr,couponID);
			}
			return(retVal);
		}

		public bool Register(ref string responseStr,string couponID)
		{
			int result;
			string sn;
			bool retVal=false;

			string errTxt,itemName;
			string versionStr,htmlNotes;
			string tmpGuid,unitPrice,itemCheck;

			eWebSDK sdk = new eWebSDKClass();
			eWebResultData myResult = new eWebResultDataClass();

			result=((IeWebSDK) sdk).eWeb_Purchase(eSellerID, null, null, null, null, null, null, null, null, myResult);
			switch (result)
			{
				case -536805372:
					responseStr="eSellerateEngine not found";
					break;
				case -536543231:
					responseStr="Product activation for iTSync failed. Activation ID unknown.";
					break;
				case -536543228:
					responseStr="Product activation for iTSync failed. Unknown serial number.";
					break;
				case -536543226:
					responseStr="Product activation for iTSync failed. Serial number is not valid.";
					break;
				case -536543225:
					responseStr="Product activation for iTSync failed. Invalid order.";
					break;
				case -536543224:
					responseStr="Product activation for iTSync failed. Serial number activation limit met.";
					break;
				case -536543223:
					responseStr="Product activation for iTSync failed. Serial number is not unique.";
					break;
				case -536543220:
					responseStr="Activation canceled.";
					break;
				case -536543221:
					responseStr=String.Format("Product activation for iTSync failed. Unknown error {0}",result);
					break;
				case -536543222:
					responseStr="The activation of iTSync did not complete successfully.";
					break;
				case -536870909: //file could not be opened.  This shouldn't happen
					responseStr="Product activation for iTSync failed. Internal engine error.";
					break;
				case 0:
					((IeWebResultData) myResult).eWeb_GetOrderItemsByIndex((System.Int16)0, out errTxt, out versionStr, out htmlNotes, out tmpGuid, out sn, out itemName, out unitPrice, out itemCheck,out tmpGuid);
					if(itemCheck!="")
					{
						Reg.WriteToRegistry(sn,"SerialNumber");
						responseStr="Product activation successful.";
						retVal=true;
					}
					else
					{
						responseStr="Activation failed.";
						retVal=false;
					}
					break;
				// Any code not listed above reports its number in the message, the same text used
				// for -536543221.
				default:
					responseStr=String.Format("Product activation for iTSync failed. Unknown error {0}",result);
					break;
			}
			return(retVal);
		}

		public string GetSerialNumber(out string error)
		{
			
			// Returns "nonreg" when neither hive holds a value, and null when both reads fail.
			// error carries the current-user exception message.
			return(Reg.ReadFromRegistry("SerialNumber",out error));
		}

		private bool ConfirmEsellerate(ref string responseStr)
		{
			int result;
			bool retVal=false;
			string tmpStr,err="";

			eWebSDK sdk = new eWebSDKClass();

			
			// A missing or empty serial returns false before any validation, with responseStr
			// untouched.
			string serialNumber =Reg.ReadFromRegistry("SerialNumber",out err);
			if(serialNumber=="nonreg")
			{
				return(false);
			}
			// confirm locally that the serial number is valid
			result=((IeWebSDK) sdk).eWeb_ValidateSerialNumber(serialNumber,"","",publisher_Key);
			tmpStr="ITSYNC2";
			if(result>0)
			{
				// The serial must start with the seven characters of tmpStr. Resetting result to 0
				// skips the server check, so the method returns false with this message.
				if(serialNumber.Substring(0,7)!=tmpStr)
				{
					responseStr=String.Format("Serial number prefix is incorrect- {0}",serialNumber);		
					result=0;
				}
			}
			if(result > 0)
			{	// now check it with server

				// A server result of 0 passes, and 537198593 is turned into 0 so it passes too.
				// Any other result triggers a fresh activation attempt whose code replaces it.
				result = ((IeWebSDK) sdk).eWeb_ValidateActivation(publisherID, activationID, serialNumber);
				switch (result)
				{
					case 537198593:
						result=0;
						break;
					case 0:
						// all is well
						break;
					default:
						result = ((IeWebSDK) sdk).eWeb_ActivateSerialNumber(publisherID, activationID, serialNumber, false);
						break;
				}


				// Only a final code of 0 returns true. -536543227 and any unlisted code fall to
				// the generic message with the number.
				switch (result)
				{
					case -536805372:
						responseStr="eSellerateEngine not found";
						break;
					case -536543231:
						responseStr="Failure checking activation status. Activation ID unknown.";
						break;
					case -536543228:
						responseStr="Failure checking activation status. Unknown serial number.";
						break;
					case -536543226:
						responseStr="Failure checking activation status. Serial number is not valid.";
						break;
					case -536543225:
						responseStr="Failure checking activation status. Invalid order.";
						break;
					case -536543224:
						responseStr="Failure checking activation status. Serial number activation limit met.";
						break;
					case -536543223:
						responseStr="Failure checking activation status. Serial number is not unique.";
						break;
					case -536739840:
						responseStr="Failure checking activation status. Connection failure";
						break;
					case -536543222:
						responseStr="The activation of iTSync did not complete successfully.";
						break;
					case -536543227:
					default:
						responseStr=String.Format("Failure checking activation status.- {0}",result);
						break;
					case 0: // activation successful
						retVal=true;
						break;
				}
			}
			return(retVal);
		}



	}
}
