using Xunit;
namespace DataAccess.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Provider() { Assert.Equal("System.Data.SqlClient", DataBase.getProviderName(Common.DatabaseTypeEnum.SqlBase)); }
    }
}
