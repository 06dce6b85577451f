namespace test_IPL
{
	/// <summary>
	/// The settings that Form1 keeps in the XML file beside the program.
	/// </summary>
	public class config
	{
		public string d88readPath_;
	}
}
