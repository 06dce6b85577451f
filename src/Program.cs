/*
 * Entry point: runs Form1 as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace test_IPL
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
