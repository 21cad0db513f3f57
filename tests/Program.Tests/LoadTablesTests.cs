using main;
using Xunit;

namespace Program.Tests
{
    // The tables as the start loads them: res/data next to the program, through AppData's load step.
    public class LoadTablesTests
    {
        [Fact]
        public void EveryTableLoadsFromTheShippedFiles()
        {
            AppData app = AppData.GetInstance();
            app.LoadResources();
            app.LoadTables();
            object[][] list = app.GetDataList();
            foreach (object[] entry in list)
            {
                Assert.NotEmpty((data.BaseData[])entry[0]);
            }
            Assert.Equal(3, app.townData_[3].id_);
            Assert.IsType<data.TownData>(app.townData_[3]);
            // A new game's tables read the calendar of the system data (the start loads it first).
            app.LoadSystem();
            app.NewGameTables();
        }
    }
}
