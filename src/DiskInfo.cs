namespace test_IPL
{
	/// <summary>
	/// What Form1 knows of the open disk image.
	/// </summary>
	public class DiskInfo
	{
		public bool ProtectedFlag;
		public bool ViewOnlyFlag;
		public bool OpenedFlag;
		public int Size;
		public int MaxTracks;
		public int SectorSize;
		public int SectorPerTrack;
		public byte DiskMedia;
		// Offsets of the tracks, as the 164 entries of a D88 header's track table.
		public uint[] TrackIndex = new uint[164];
		public string Name;
	}
}
