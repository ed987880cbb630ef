/*
 * Tests LicenseTracker in a fresh temporary directory, deleted afterwards. The test follows one
 * product through first use and counted uses, then adds and removes a serial key whose text holds
 * both quote characters.
 */
using System;
using System.IO;
using galroBex.Licensing;
using Xunit;

namespace galroBex.Tests
{
	public class LicenseTrackerTests
	{
		[Fact]
		public void UsesAndSerialKeysInATemporaryContainer()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			try
			{
				// Both the directory path and the product ID are passed through Encrypt before
				// use.
				LicenseTracker t = new LicenseTracker(LicenseTracker.Encrypt(dir));
				string id = LicenseTracker.Encrypt("PRODUCT-1");

				// Before AddProduct, an unknown product reports -1 days and no serial key list.
				Assert.Equal(-1, t.GetDaysUsed(id));
				Assert.Null(t.GetSerialKeys(id));

				t.AddProduct(id);
				Assert.Equal(0, t.GetDaysUsed(id));
				Assert.Equal(1, t.RegisterUse(id));
				Assert.Equal(2, t.RegisterUse(id));
				// The two uses count as one day used.
				Assert.Equal(1, t.GetDaysUsed(id));

				Assert.True(t.RegisterSerialKey(id, "KEY-\"1'", "Someone"));
				Assert.Equal(1, t.GetSerialKeys(id).Count);
				Assert.Equal("Someone", t.GetSerialKeys(id)[0].Attributes["Name"].Value);
				Assert.True(t.UnregisterSerialKey(id, "KEY-\"1'"));
				// Removing the same key a second time returns false.
				Assert.False(t.UnregisterSerialKey(id, "KEY-\"1'"));
				Assert.Equal(0, t.GetSerialKeys(id).Count);
			}
			finally
			{
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
			}
		}
	}
}
