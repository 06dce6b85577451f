namespace test_IPL
{
	/// <summary>
	/// The bytes of the open disk image.
	/// </summary>
	public class Disk
	{
		public byte[] Buffer;
		public int NumberOfEntryInSector;
	}
}
