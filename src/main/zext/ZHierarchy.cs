namespace main.zext
{

	/// <summary>
	/// Parent and child pass run on a Z list after ZExtension.Execute (AppData.Zsort) and cleared
	/// with it (ZExtension.Clear).
	/// </summary>
	public class ZHierarchy
	{

		private ZHierarchy()
		{
		}

		// Nothing in the game links a game object to a parent, so a list never holds any links:
		// there is nothing to drop here, and Execute leaves the depths ZExtension wrote as they
		// are.
		public static void  Clear(int listId)
		{
		}

		public static void  Execute(int listId)
		{
		}

	}

}
