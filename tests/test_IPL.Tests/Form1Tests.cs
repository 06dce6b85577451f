/*
 * Drives Form1 without showing it: helpers reach its private fields and handlers by reflection,
 * build 2D and D88 images in memory, and open them through the drop handler. Each test compares
 * the labels, status text and whether 抽出 is enabled, or checks what a click or the settings file
 * leaves behind.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using test_IPL;
using Xunit;

public class Form1Tests
{
	static object Field(Form1 form, string name)
	{
		// GetField returns null for an unknown name, so a renamed control makes the test throw
		// instead of passing.
		return typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
	}

	static void Call(Form1 form, string name, params object[] args)
	{
		typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
	}

	static string Text(Form1 form, string name)
	{
		object o = Field(form, name);
		// Status bar items are ToolStripItems, not Controls, so each needs its own cast.
		return o is ToolStripItem ? ((ToolStripItem)o).Text : ((Control)o).Text;
	}

	// Opens the image the way a drop on the window does, and returns
	// Size, Record, Track, Sector, the status text and whether 抽出 is enabled.
	static string Drop(Form1 form, byte[] image)
	{
		// The temp file is deleted in finally, so a handler that throws still leaves nothing
		// behind.
		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllBytes(path, image);
			DataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
			Call(form, "Form1_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
		}
		finally
		{
			File.Delete(path);
		}
		return string.Join(" ", Text(form, "label4"), Text(form, "label3"), Text(form, "label7"), Text(form, "label8"),
			"[" + Text(form, "toolStripStatusLabel2") + "]", ((Button)Field(form, "button1")).Enabled);
	}

	// An IPL sector: byte 0 = 1, "Sys" at 14..16, size at 18..19, record at 29 (high), 30 (low), 31 (middle).
	static void Ipl(byte[] b, int at, int size, int record)
	{
		b[at] = 1;
		Encoding.ASCII.GetBytes("Sys").CopyTo(b, at + 14);
		b[at + 18] = (byte)size;
		b[at + 19] = (byte)(size >> 8);
		// Record 0x0122 puts 0x00 at 29, 0x22 at 30 and 0x01 at 31.
		b[at + 29] = (byte)(record >> 16);
		b[at + 30] = (byte)record;
		b[at + 31] = (byte)(record >> 8);
	}

	// A D88 image whose track t has counts[t] sectors of 256 bytes; track 0 holds sector 2 before sector 1.
	static byte[] D88(byte media, int[] counts, int size, int record)
	{
		MemoryStream m = new MemoryStream();
		// The 688 zero bytes are the D88 header; media, size and track offsets are written after
		// the sectors.
		m.Write(new byte[688], 0, 688);
		uint[] offsets = new uint[counts.Length];
		for (int t = 0; t < counts.Length; t++)
		{
			offsets[t] = (uint)m.Length;
			for (int i = 0; i < counts[t]; i++)
			{
				byte[] sector = new byte[16 + 256];
				sector[0] = (byte)t;
				// On track 0, i = 0 gives R 2 and i = 1 gives R 1, so a reader must find sectors
				// by R, not by position.
				sector[2] = (byte)(t == 0 && i < 2 ? 2 - i : i + 1);
				sector[3] = 1;
				sector[4] = (byte)counts[t];
				sector[15] = 1;
				if (sector[2] == 1 && t == 0) Ipl(sector, 16, size, record);
				m.Write(sector, 0, sector.Length);
			}
		}
		byte[] b = m.ToArray();
		b[27] = media;
		BitConverter.GetBytes(b.Length).CopyTo(b, 28);
		for (int t = 0; t < counts.Length; t++)
			BitConverter.GetBytes(offsets[t]).CopyTo(b, 32 + t * 4);
		return b;
	}

	[Fact]
	public void Opens2DImage()
	{
		Form1 form = new Form1();
		Assert.False(((Button)Field(form, "button1")).Enabled);
		// 327680 bytes is 80 tracks of 16 sectors of 256 bytes, the length D88read reads as a
		// headerless 2D image.
		byte[] image = new byte[327680];
		Ipl(image, 0, 1000, 0x0122);
		// Record 290 is track 18, sector 3 at 16 sectors a track.
		Assert.Equal("1000 290 18 3 [] True", Drop(form, image));
	}

	[Fact]
	public void OpensD88ImageByItsTracksSectorCounts()
	{
		// Record 30 passes track 0 (16 sectors) and track 1 (10 sectors): track 2, sector 5.
		Assert.Equal("512 30 2 5 [] True", Drop(new Form1(), D88(0x00, new[] { 16, 10, 16 }, 512, 30)));
	}

	[Fact]
	public void RejectsWhatIsNotBootable()
	{
		Form1 form = new Form1();
		// Four empty labels, the refusal in the status bar and 抽出 disabled.
		string no = "    [Not a bootable disk] False";
		byte[] image = new byte[327680];
		Ipl(image, 0, 1000, 33);
		// A good image is opened first, so the asserts below also show that a rejection empties
		// what it had filled.
		Drop(form, image);
		image[0] = 0;
		Assert.Equal(no, Drop(form, image));
		image[0] = 1;
		image[16] = (byte)'t';
		Assert.Equal(no, Drop(form, image));
		// A media byte that Form1 does not know, and a record past the last track.
		Assert.Equal(no, Drop(new Form1(), D88(0x30, new[] { 16 }, 512, 3)));
		// 40 is past the 32 sectors of two 16-sector tracks.
		Assert.Equal(no, Drop(new Form1(), D88(0x00, new[] { 16, 16 }, 512, 40)));
	}

	[Fact]
	public void ExtractWithoutD88readSaysSoAndGoesNoFurther()
	{
		Form1 form = new Form1();
		string seen = null;
		Timer timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) =>
		{
			// Copied first because closing a form changes Application.OpenForms while it is being
			// enumerated.
			foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
				if (f != form) { seen = f.Text; f.Close(); }
		};
		timer.Start();
		// Returns only after the timer has closed what the click showed; seen stays null if no
		// other form opened.
		Call(form, "button1_Click", form, EventArgs.Empty);
		timer.Stop();
		Assert.Equal("抽出", seen);
	}

	[Fact]
	public void KeepsTheD88readPathInTheSettingsFile()
	{
		// The settings file sits beside the program: its path with the extension changed to .xml.
		string xml = Path.ChangeExtension(Environment.GetCommandLineArgs()[0], ".xml");
		byte[] earlier = File.Exists(xml) ? File.ReadAllBytes(xml) : null;
		try
		{
			Form1 closed = new Form1();
			typeof(Form1).GetField("d88readPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(closed, "/opt/D88read.exe");
			Call(closed, "Form1_FormClosing", closed, null);
			Form1 loaded = new Form1();
			Call(loaded, "Form1_Load", loaded, EventArgs.Empty);
			Assert.Equal("/opt/D88read.exe", Field(loaded, "d88readPath"));
			Assert.Equal("", Text(loaded, "toolStripStatusLabel2"));
		}
		finally
		{
			if (earlier == null) File.Delete(xml); else File.WriteAllBytes(xml, earlier);
		}
	}
}
