using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	public class SaveTests
	{
		[Fact]
		public void StoredValueIsReadBackAfterSaveAndLoad()
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "testKey", "stored");
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());

			UserSettings fresh = new UserSettings();
			Assert.Equal(ESaveValbezoError.NoError, fresh.Load());
			string value;
			Assert.True(fresh.GetStoredValue(EEnvDict.Player, "testKey", out value));
			Assert.Equal("stored", value);
		}
	}
}
