/*
 * Stores and reads string values under fixed Software subkeys of the Windows registry. A missing
 * or empty value comes back as the sentinel "nonreg". Writes go only to the current user hive.
 * ReadFromRegistry tries the local machine hive first and falls back to the current user hive,
 * while ReadFromOldRegistry reads a different subkey of the current user hive. Errors are silently
 * dropped, except for the current-user read in ReadFromRegistry, which passes its message back
 * through err.
 */
using System;
using Microsoft.Win32;

namespace pridaLia.SharewareLicense
{
	public class Reg
	{
		public static void WriteToRegistry(string value,string key)
		{
			RegistryKey r = Registry.CurrentUser;

			try
			{
				// CreateSubKey opens the key or creates it if it is missing. Any exception is
				// swallowed, so a failed write just leaves the value unstored.
				r = r.CreateSubKey(@"Software\iTSync");
				r.SetValue(key,value);
			}
			catch(Exception)
			{
				
			}
			finally
			{
				r.Close();
			}
		}
		public static string ReadFromRegistry(string key,out string err)
		{
			string returnString=null;
			RegistryKey rkey = Registry.LocalMachine;
			RegistryKey ukey = Registry.CurrentUser;

			bool local_key_opened=false;
			err="";


			// try local machine first
			try
			{
				rkey = rkey.CreateSubKey(@"Software\iTSync");
				returnString=rkey.GetValue(key,"nonreg").ToString();
				local_key_opened=true;
				// An empty stored value is treated the same as a missing one.
				if(returnString=="")
				{returnString="nonreg";}
			}
			catch(Exception)
			{
				//silently ignore
			}
			finally
			{
				rkey.Close();
			}
			// The machine hive wins only when it opened and holds a real value. For example, an
			// empty machine value becomes "nonreg", so the user hive is read next.
			if(local_key_opened && (string.Compare(returnString,"nonreg")!=0))
			{
				// if a valid key, or a valid non-key exists, then return
				return(returnString);
			}

			// if local hkey was not in whicever form, then try user local hkey
			try
			{
				ukey=ukey.CreateSubKey(@"Software\iTSync");
				returnString=ukey.GetValue(key,"nonreg").ToString();
				if(returnString=="")
				{returnString="nonreg";}
			}
			catch(Exception e2)
			{
				// If this read fails, returnString stays null (when the machine read also failed)
				// or stays "nonreg" from the machine read.
				err=e2.Message;
			}
			finally
			{
				ukey.Close();
			}
			return(returnString);
		}
		public static string ReadFromOldRegistry(string key)
		{
			string returnString=null;
			
			RegistryKey rkey = Registry.CurrentUser;
			try
			{
				// Reads the older subkey. Any failure leaves returnString null.
				rkey = rkey.CreateSubKey(@"Software\TeldeVik");
				returnString=rkey.GetValue(key,"nonreg").ToString();
				if(returnString=="")
				{
					returnString="nonreg";
				}
			}
			catch(Exception)
			{
				
			}
			finally
			{
				rkey.Close();
			}
			return (returnString);
		}
	}
}
