/*
 * Tests shareware registration against the SerialNumber value stored under three registry keys:
 * the user and machine keys of the program and one older key. The constructor records each value
 * and whether its key existed, then clears it, and Dispose puts back what was found, so each test
 * starts with no serial anywhere. Tests then set single values by index, and the purchase tests
 * prime eWebSDKClass with CompleteNextPurchase before calling Register.
 */
using System;
using Microsoft.Win32;
using eWebControl;
using pridaLia.SharewareLicense;
using Xunit;

namespace iTSync.Tests
{
	/// <summary>
	/// Each test puts back the registry values and keys that it found.
	/// </summary>
	public class LicenseTests : IDisposable
	{
		/// <summary>
		/// Index 0 is the user key, 1 the machine key and 2 the older key; the three arrays line up
		/// by index.
		/// </summary>
		static readonly RegistryKey[] roots = {Registry.CurrentUser, Registry.LocalMachine, Registry.CurrentUser};
		static readonly string[] paths = {@"Software\iTSync", @"Software\iTSync", @"Software\TeldeVik"};
		object[] found = new object[3];
		bool[] existed = new bool[3];
		Shareware shareware = new Shareware();
		string response = "";

		public LicenseTests()
		{
			for (int i = 0; i < 3; i++)
			{
				using (RegistryKey key = roots[i].OpenSubKey(paths[i]))
				{
					existed[i] = key != null;
					found[i] = key == null ? null : key.GetValue("SerialNumber");
				}
				// Set creates the key if it is absent, so Dispose has to delete keys that did not
				// exist before.
				Set(i, null);
			}
		}

		public void Dispose()
		{
			for (int i = 0; i < 3; i++)
			{
				if (existed[i])
					Set(i, found[i]);
				else
					roots[i].DeleteSubKeyTree(paths[i], false);
			}
		}

		static void Set(int i, object value)
		{
			using (RegistryKey key = roots[i].CreateSubKey(paths[i]))
			{
				if (value == null)
					key.DeleteValue("SerialNumber", false);
				else
					key.SetValue("SerialNumber", value);
			}
		}

		/// <summary>
		/// Reads through the program's own registry reader; its error text is ignored.
		/// </summary>
		string Stored()
		{
			string error;
			return Reg.ReadFromRegistry("SerialNumber", out error);
		}

		[Fact]
		public void NoSerialAndARefusedSerialAreBothUnregistered()
		{
			// A stored serial that is not accepted still leaves the program unregistered, yet
			// GetSerialNumber returns it as written.
			Assert.False(shareware.isRegistered(ref response));
			Set(0, "ITSYNC2-1234");
			Assert.False(shareware.isRegistered(ref response));
			string error;
			Assert.Equal("ITSYNC2-1234", shareware.GetSerialNumber(out error));
		}

		[Fact]
		public void ManualRegistrationIsRefusedAndStoresNothing()
		{
			Assert.False(shareware.ManualRegistration("ITSYNC2-1234", ref response));
			Assert.Equal("Product activation for iTSync failed. Unknown serial number.", response);
			Assert.Equal("nonreg", Stored());
		}

		[Fact]
		public void APurchaseStoresItsSerialOnlyWhenCompletedWithACheck()
		{
			// With no purchase primed, Register reports a cancel; a purchase whose check string is
			// empty fails; only "checked" stores the serial.
			Assert.False(shareware.Register(ref response));
			Assert.Equal("Activation canceled.", response);
			Assert.Equal("nonreg", Stored());

			eWebSDKClass.CompleteNextPurchase("ITSYNC2-5678", "");
			Assert.False(shareware.Register(ref response));
			Assert.Equal("Activation failed.", response);
			Assert.Equal("nonreg", Stored());

			eWebSDKClass.CompleteNextPurchase("ITSYNC2-5678", "checked");
			Assert.True(shareware.Register(ref response));
			Assert.Equal("Product activation successful.", response);
			Assert.Equal("ITSYNC2-5678", Stored());
		}

		[Fact]
		public void UpdateChecksFindNoConnection()
		{
			Assert.False(shareware.CheckForUpdate(ref response));
			Assert.Equal("No internet connection detected", response);
			Assert.False(shareware.SilentCheckForUpdate());
		}

		/// <summary>
		/// The machine value wins over the user value, an empty value counts as absent, and with
		/// none left the reader returns "nonreg".
		/// </summary>
		[Fact]
		public void TheMachineValueComesFirstAndAnEmptyOneIsNonreg()
		{
			Set(0, "user");
			Set(1, "machine");
			Assert.Equal("machine", Stored());
			Set(1, "");
			Assert.Equal("user", Stored());
			Set(0, "");
			Assert.Equal("nonreg", Stored());
			Assert.Equal("nonreg", Reg.ReadFromOldRegistry("SerialNumber"));
			Set(2, "old");
			Assert.Equal("old", Reg.ReadFromOldRegistry("SerialNumber"));
		}
	}
}
