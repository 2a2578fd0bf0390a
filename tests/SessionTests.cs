/*
 * Tests Init.SetDefaultValue, which fills Business.Sys.DefaultValue from a query and inserts a row
 * first when the table is empty, and Init.StartLoad, which runs a statement file only with the
 * StartAutoPrompt option on. Both run on a fresh, logged-in Business account, and the Filiale row
 * count shows which inserts took effect.
 */
using System.IO;
using Business.Document;
using Xunit;

namespace Business.Tests
{
	public class SessionTests
	{
		public SessionTests()
		{
			Db.Start();
		}

		[Fact]
		public void SetDefaultValueFindsTheValueOrInsertsItFirst()
		{
			Init init = new Init();
			// A blank key, a missing query or a missing insert gives false. The final count of 1
			// shows that only the insert on the call returning true ran.
			Assert.False(init.SetDefaultValue("Business", " ", "select Name from Filiale", null));
			Assert.False(init.SetDefaultValue("Business", "Filiale", null, "insert into Filiale values ('F1', '总店')"));
			Assert.False(init.SetDefaultValue("Business", "Filiale", "select Name from Filiale", null));
			Assert.True(init.SetDefaultValue("Business", "Filiale", "select Name from Filiale", "insert into Filiale values ('F1', '总店')"));
			Assert.Equal("总店", Business.Sys.DefaultValue.Values["Filiale"]);
			Db.Local.ExecSQL("Business", "update Filiale set Name = '分店'");
			// The table already has a row, so the query result 分店 is used and 新店 is not inserted.
			Assert.True(init.SetDefaultValue("Business", "Filiale", "select Name from Filiale", "insert into Filiale values ('F2', '新店')"));
			Assert.Equal("分店", Business.Sys.DefaultValue.Values["Filiale"]);
			Assert.Equal(1L, Db.Value("Business", "select count(*) from Filiale"));
		}

		[Fact]
		public void StartLoadRunsTheFileOnlyWithTheOptionOn()
		{
			File.WriteAllText("Start.test.txt", "insert into Filiale values ('F1', '总店')\n\n");
			Init init = new Init();
			Assert.False(init.StartLoad("Start.test.txt"));
			Db.Local.ExecSQL("Business", "update SysOption set Value = 1 where Name = 'StartAutoPrompt'");
			// SetInit is called after the option is changed so that the new value takes effect.
			Assert.True(init.SetInit("Business", false));
			Assert.False(init.StartLoad("Missing.txt"));
			Assert.True(init.StartLoad("Start.test.txt"));
			// A second run returns false and adds no row.
			Assert.False(init.StartLoad("Start.test.txt"));
			Assert.Equal(1L, Db.Value("Business", "select count(*) from Filiale"));
		}
	}
}
