// Transitional, only while the work is staged: members that live in AppData pieces which are not
// in the build yet (AppData.cs, AppData.3.cs, AppData.10.cs, AppData.unity.cs). Program.csproj
// drops this file, and it is deleted, as soon as those pieces come in.
namespace main
{
	public partial class AppData
	{
		public int[] gameObjectSize_;
		public int[][][] gameObjects_;

		public bool CheckTermScript(int[][] terms)
		{
			throw new System.NotImplementedException();
		}

		public override void OnSaveGame(bool auto)
		{
			throw new System.NotImplementedException();
		}

		public override void OnSaveSystem()
		{
			throw new System.NotImplementedException();
		}
	}
}
