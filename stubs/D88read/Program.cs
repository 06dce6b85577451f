// Stand-in for the outside tool D88read, written for this project from Form1's call:
//   D88read "<image>" -T<track> -S<sector> -C<size> "<output>"
// It writes to <output> the first <size> bytes read sector after sector from track T
// sector S of a headerless 2D image or a D88 image.
using System;
using System.IO;

namespace D88read
{
	static class Program
	{
		static int Main(string[] args)
		{
			string image = null, output = null;
			int track = -1, sector = -1, size = -1;
			foreach (string a in args)
			{
				if (a.StartsWith("-T")) track = Number(a);
				else if (a.StartsWith("-S")) sector = Number(a);
				else if (a.StartsWith("-C")) size = Number(a);
				else if (image == null) image = a;
				else output = a;
			}
			if (output == null || track < 0 || sector < 1 || size < 0)
			{
				Console.Error.WriteLine("usage: D88read <image> -T<track> -S<sector> -C<size> <output>");
				return 1;
			}
			byte[] b;
			try
			{
				b = File.ReadAllBytes(image);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot read " + image + ": " + e.Message);
				return 2;
			}
			bool d88 = b.Length != 327680;
			if (d88 && (b.Length < 688 || (b[27] != 0 && b[27] != 0x10 && b[27] != 0x20)))
			{
				Console.Error.WriteLine(image + " is neither a 2D nor a D88 image");
				return 2;
			}
			MemoryStream data = new MemoryStream();
			while (data.Length < size)
			{
				int length, count;
				int offset = d88 ? FindD88(b, track, sector, out length, out count) : Find2D(track, sector, out length, out count);
				if (offset < 0 || offset + length > b.Length)
				{
					Console.Error.WriteLine("track " + track + " sector " + sector + " not found");
					return 3;
				}
				data.Write(b, offset, (int)Math.Min(length, size - data.Length));
				if (sector >= count) { track++; sector = 1; } else sector++;
			}
			File.WriteAllBytes(output, data.ToArray());
			return 0;
		}

		static int Number(string a)
		{
			int n;
			return int.TryParse(a.Substring(2), out n) ? n : -1;
		}

		// 80 tracks of 16 sectors of 256 bytes, track t sector s at (t*16+s-1)*256.
		static int Find2D(int track, int sector, out int length, out int count)
		{
			length = 256;
			count = 16;
			return track < 80 && sector <= 16 ? (track * 16 + sector - 1) * 256 : -1;
		}

		// Track offsets from byte 32; each sector a 16-byte header (R at 2, the track's
		// sector count at 4..5, data length at 14..15) followed by its data.
		static int FindD88(byte[] b, int track, int sector, out int length, out int count)
		{
			length = count = 0;
			if (track >= 164) return -1;
			long p = BitConverter.ToUInt32(b, 32 + track * 4);
			if (p == 0 || p + 16 > b.Length) return -1;
			count = BitConverter.ToUInt16(b, (int)p + 4);
			for (int i = 0; i < count && p + 16 <= b.Length; i++)
			{
				length = BitConverter.ToUInt16(b, (int)p + 14);
				if (b[p + 2] == sector) return (int)p + 16;
				p += 16 + length;
			}
			return -1;
		}
	}
}
