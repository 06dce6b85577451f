/*
 * A window for disk image files (.2d or .d88) that finds a boot program on the image and hands it
 * to an external D88read tool for extraction. An image comes in from the Open menu or by
 * drag-and-drop, and open_diskimage reads the whole file into disk and records its layout in
 * diskInfo. getIPL then reads track 0 sector 1 through getIndexFromTrackAndSector, and it relies
 * on that state being filled first. When the sector's signature matches, the program's length and
 * start track and sector are shown and the extract button is enabled. The D88read path is loaded
 * from an XML file next to the executable at startup and written back on close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace test_IPL
{
	/// <summary>
	/// Form1 の概略説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Both objects are reused for every image, so each open overwrites the buffer and the
		/// parsed media code, track offsets and flags.
		/// </summary>
		private DiskInfo diskInfo;
		private Disk disk;
		/// <summary>
		/// Stays null until the settings file or the settings dialog provides a path.
		/// </summary>
		private string d88readPath;
		private bool okFlag;
		/// <summary>
		/// Length, track and sector of the located program, written only when getIPL accepts the
		/// boot sector.
		/// </summary>
		private int size_, tr_, sec_;
		private string extractFileName;
		/// <summary>
		/// Path of the last accepted image, passed to D88read as the source file.
		/// </summary>
		private string imageName;
    
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイルFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 開くOToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 終了XToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private ToolStripMenuItem ヘルプHToolStripMenuItem;
        private Label label5;
        private Label label6;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private Button button1;
        private Label label7;
        private Label label8;
        private ToolStripMenuItem 設定SToolStripMenuItem;
        private Panel panel1;
        private SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem バージョン情報AToolStripMenuItem;

		private System.ComponentModel.Container components = null;

        //コンストラクタ
		public Form1()
		{
			// If InitializeComponent or a constructor throws, the finally block releases the
			// partly built form, and the exception still propagates.
			bool constructed = false;
            try
            {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				diskInfo=new DiskInfo();
				disk=new Disk();
				constructed = true;
			}
            finally{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}


		private void DisposeComponents()
		{
			if(components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// When disposing, the designer container is released first, and the base dispose still
		/// runs if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			menuStrip1 = new System.Windows.Forms.MenuStrip();
            ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            開くOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            終了XToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            設定SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            バージョン情報AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            button1 = new System.Windows.Forms.Button();
            label7 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            menuStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            ファイルFToolStripMenuItem,
            設定SToolStripMenuItem,
            ヘルプHToolStripMenuItem});
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            menuStrip1.Size = new System.Drawing.Size(288, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // ファイルFToolStripMenuItem
            // 
            ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            開くOToolStripMenuItem,
            toolStripSeparator,
            終了XToolStripMenuItem});
            ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
            ファイルFToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
            ファイルFToolStripMenuItem.Text = "ファイル(&F)";
            // 
            // 開くOToolStripMenuItem
            // 
            開くOToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("開くOToolStripMenuItem.Image")));
            開くOToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            開くOToolStripMenuItem.Name = "開くOToolStripMenuItem";
            開くOToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            開くOToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            開くOToolStripMenuItem.Text = "開く(&O)...";
            開くOToolStripMenuItem.Click += new System.EventHandler(this.開くOToolStripMenuItem_Click);
            // 
            // toolStripSeparator
            // 
            toolStripSeparator.Name = "toolStripSeparator";
            toolStripSeparator.Size = new System.Drawing.Size(157, 6);
            // 
            // 終了XToolStripMenuItem
            // 
            終了XToolStripMenuItem.Name = "終了XToolStripMenuItem";
            終了XToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            終了XToolStripMenuItem.Text = "終了(&X)";
            終了XToolStripMenuItem.Click += new System.EventHandler(this.終了XToolStripMenuItem_Click);
            // 
            // 設定SToolStripMenuItem
            // 
            設定SToolStripMenuItem.Name = "設定SToolStripMenuItem";
            設定SToolStripMenuItem.Size = new System.Drawing.Size(69, 20);
            設定SToolStripMenuItem.Text = "設定(&S)...";
            設定SToolStripMenuItem.Click += new System.EventHandler(this.設定SToolStripMenuItem_Click);
            // 
            // ヘルプHToolStripMenuItem
            // 
            ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            バージョン情報AToolStripMenuItem});
            ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
            ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // バージョン情報AToolStripMenuItem
            // 
            バージョン情報AToolStripMenuItem.Name = "バージョン情報AToolStripMenuItem";
            バージョン情報AToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            バージョン情報AToolStripMenuItem.Text = "バージョン情報(A)...";
            バージョン情報AToolStripMenuItem.Click += new System.EventHandler(this.バージョン情報AToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            openFileDialog1.Filter = "ディスクイメージ(*.2d;*.d88)|*.2d;*.d88|全てのファイル(*.*)|*.*";
            openFileDialog1.Title = "ディスクイメージを開く";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(23, 65);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(47, 12);
            label1.TabIndex = 2;
            label1.Text = "Record :";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(38, 38);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(32, 12);
            label2.TabIndex = 3;
            label2.Text = "Size :";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(76, 65);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(0, 12);
            label3.TabIndex = 4;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(76, 38);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(0, 12);
            label4.TabIndex = 5;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(3, 7);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(40, 12);
            label5.TabIndex = 6;
            label5.Text = "Track :";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(65, 7);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(48, 12);
            label6.TabIndex = 7;
            label6.Text = "Sector : ";
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripStatusLabel1,
            toolStripStatusLabel2});
            statusStrip1.Location = new System.Drawing.Point(0, 132);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new System.Drawing.Size(288, 22);
            statusStrip1.Stretch = false;
            statusStrip1.TabIndex = 8;
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new System.Drawing.Size(173, 17);
            toolStripStatusLabel1.Text = "ディスクイメージが開かれていません";
            // 
            // toolStripStatusLabel2
            // 
            toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            toolStripStatusLabel2.Size = new System.Drawing.Size(94, 17);
            toolStripStatusLabel2.Text = "D88readが未設定";
            // 
            // button1
            // 
            button1.Enabled = false;
            button1.Location = new System.Drawing.Point(107, 96);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 9;
            button1.Text = "抽出";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(43, 7);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(0, 12);
            label7.TabIndex = 10;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(113, 7);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(0, 12);
            label8.TabIndex = 11;
            // 
            // panel1
            // 
            panel1.Controls.Add(label7);
            panel1.Controls.Add(label8);
            panel1.Controls.Add(label6);
            panel1.Controls.Add(label5);
            panel1.Location = new System.Drawing.Point(97, 59);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(145, 31);
            panel1.TabIndex = 12;
            // 
            // Form1
            // 
            AllowDrop = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(288, 154);
            Controls.Add(panel1);
            Controls.Add(button1);
            Controls.Add(statusStrip1);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(menuStrip1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MainMenuStrip = menuStrip1;
            MaximizeBox = false;
            Name = "Form1";
            Text = "X1IPL Program Extractor";
            Load += new System.EventHandler(this.Form1_Load);
            DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

		}
		#endregion

		
		
		
		
		private void 開くOToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if(this.openFileDialog1.ShowDialog()==DialogResult.OK )
			{
				open_diskimage(this.openFileDialog1.FileName);
			}
		}
		private void 開くOToolStripButton_Click(object sender, System.EventArgs e)
		{
			if( this.openFileDialog1.ShowDialog()==DialogResult.OK )
			{
                open_diskimage(this.openFileDialog1.FileName);
            }
		}
		
		/// <summary>
		/// The whole file is read into memory. The 688-byte minimum is a 32-byte header plus 164
		/// four-byte track offsets, so smaller files are rejected.
		/// </summary>
		private void open_diskimage(string filename)
		{
			FileStream dskfile=new FileStream(filename,FileMode.Open,FileAccess.Read);
			BinaryReader reader=new BinaryReader(dskfile);
			diskInfo.ProtectedFlag=false;
			diskInfo.ViewOnlyFlag=false;
			diskInfo.OpenedFlag=false;
			diskInfo.Size=(int)dskfile.Length;
			disk.Buffer=reader.ReadBytes(diskInfo.Size);
			
			if(diskInfo.Size>=688)
			{
				// 327680 bytes is 80 tracks × 16 sectors × 256 bytes. Such a file is treated as a
				// raw image with no headers and gets internal media code 21.
				if(diskInfo.Size==327680)
				{
					diskInfo.DiskMedia=21;
					diskInfo.MaxTracks=80;
					diskInfo.SectorSize=256;
					disk.NumberOfEntryInSector=8;
					diskInfo.SectorPerTrack=16;
				}
				else
				{
					// Otherwise byte 27 is the media type. Its three accepted values map to codes
					// 18, 34 and 66, and any other value rejects the image.
					diskInfo.DiskMedia=disk.Buffer[27];
					switch(diskInfo.DiskMedia)
					{
						case 0:
							diskInfo.DiskMedia= 18;  //2d
							break;
						case 0x10:
							diskInfo.DiskMedia= 34;  //2dd
							break;
						case 0x20:
							diskInfo.DiskMedia= 66;  //2hd
							break;
						default:
							goto MisDiskEnd;
					}
				}
				// Bit 1 is set in 18, 34 and 66 and clear in 21, so this test and the later &2
				// tests mean "image with headers".
				if( (diskInfo.DiskMedia&2)!=0 )
				{
					if( BitConverter.ToInt32(disk.Buffer,36)>diskInfo.Size )
					{
						goto MisDiskEnd;
					}
					diskInfo.MaxTracks=164;
				}
				
				if(diskInfo.DiskMedia!=21 )
				{
					// Reads 164 offsets starting at byte 32. Any offset past the end of the file
					// rejects the image.
					for(int i=0,k=32; i<diskInfo.MaxTracks; k+=4,i++)	// TrackIndex
					{
						diskInfo.TrackIndex[i]
						  =BitConverter.ToUInt32(disk.Buffer,k);  //each of track
						
						if(diskInfo.TrackIndex[i]>diskInfo.Size )
						{
							goto MisDiskEnd;
						}
					}
				}
				// MaxTracks becomes the count of leading nonzero offsets. For example, nonzero
				// offsets in the first 80 entries give 80, and a zero first entry gives 0.
				int maxTrack=0;
				if( diskInfo.TrackIndex[0]!=0 )
				{
					do
					{
						maxTrack++;
					}while(maxTrack<diskInfo.MaxTracks && diskInfo.TrackIndex[maxTrack]!= 0);
				}
				diskInfo.MaxTracks= maxTrack;
				
				// Byte 26 equal to 1, or a read-only file attribute, marks the image protected.
				if( disk.Buffer[26]==1 )
				{
					diskInfo.ProtectedFlag=true;
				}
				diskInfo.OpenedFlag=true;
				if( ( File.GetAttributes(filename)&FileAttributes.ReadOnly)==FileAttributes.ReadOnly )
				{
					diskInfo.ProtectedFlag=true;
				}
				diskInfo.Name=filename;
				this.toolStripStatusLabel1.Text= filename;
				imageName=filename;
			}
		// Every path closes the file. Only an accepted image runs getIPL; a rejected one is
		// reported as not bootable.
		MisDiskEnd:
			dskfile.Close();
			reader.Close();
			if( diskInfo.OpenedFlag ) {getIPL();} else {mesNoIPL();}
		}
		
		/// <summary>
		/// Returns a byte offset into disk.Buffer, or -1. For raw images this is
		/// (track*16+sector-1)*256, so track 2 sector 3 gives 8704. For header images it is the
		/// offset of that sector's 16-byte header.
		/// </summary>
		int getIndexFromTrackAndSector(int trackNum,int sectorNum)
		{
			int index,i;
			int numberOfSectors;
			byte dm;
			
			dm=diskInfo.DiskMedia;
			if(dm==21 )
			{
				return ((trackNum*0x10+sectorNum)<<8)-0x100;
			}
			else
			{
				if( trackNum>=diskInfo.MaxTracks )
				{
					return -1;
				}
				index=(int) diskInfo.TrackIndex[trackNum];
				if( (dm&0x18)==0x18 && trackNum==0 )
				{  //  for X1turbo Disk
                    numberOfSectors=9;
				}else{
                    // The sector count is the low byte at offset 4 of the track's first sector
                    // header. It is 0 when past the buffer, so the search below finds nothing.
                    numberOfSectors=index+4<disk.Buffer.Length ? disk.Buffer[index+4] : 0;
				}
				for(i=0; i<numberOfSectors; ++i)
				{
					// Each header holds its sector number at byte 2 and its data length at bytes
					// 14-15, so the next header lies length+16 further on. Running off the buffer
					// or through every sector yields -1.
					if(index+16>disk.Buffer.Length) {i=numberOfSectors; break;}
					if(disk.Buffer[index+2]==sectorNum) {break;}
					index+= BitConverter.ToUInt16(disk.Buffer,index+14)+16;
				}
				if(i>=numberOfSectors)
				{
					index=-1;
				}
			}
			return index;
		}
		
		/// <summary>
		/// Clears the shown values and disables extraction for an image without a usable boot
		/// sector.
		/// </summary>
		private void mesNoIPL()
		{
			this.toolStripStatusLabel2.Text= "Not a bootable disk";
			this.okFlag=false;
			this.button1.Enabled=false;
			this.label3.Text="";
			this.label4.Text="";
			this.label7.Text="";
			this.label8.Text="";
			
		}
		private void getIPL()
		{
			int index;
			int len, record,sectorsInTrack,sector;
			int rest;
			byte[] s;
			int track=0;
			
			index=getIndexFromTrackAndSector(0,1);
			
			if ((diskInfo.DiskMedia& 2)!=0 && index>=0 )
			{    		//  for MVals & X1turbo
				// Header images put a 16-byte header before the sector data, so this skips to the
				// data. A sector that is not found stays -1.
				index+=16; 
			}
			
			//データ読みの前にデータ存在チェック
			if(index<0 || index+32>disk.Buffer.Length)
			{
				mesNoIPL();
				return;
			}
			// The bounds check above guarantees bytes 0 to 31 exist. The first byte must be 1, and
			// bytes 14 to 16 must equal three fixed signature bytes.
			if(disk.Buffer[index]!=1 )
			{
				mesNoIPL();
			}
			else
			{
				s=disk.Buffer;
				if(s[index+14]!=0x53)
				{
					mesNoIPL();
				}
				else
				{
					if(s[index+15]!=0x79)
					{
						mesNoIPL();
					}
					else
					{
						if(s[index+16]!=0x73)
						{
							mesNoIPL();
						}
						else
						{
							this.okFlag=true;
							// len is the little-endian 16-bit value at offsets 18-19, so bytes
							// 0x00,0x10 give 4096.
							index+=19;
							len=s[index]*256;
							index-=1;
							len+=s[index];
							// record takes offset 30 as its low byte, 31 as its middle byte and 29
							// as its high byte. For example, 0, 0x23, 0 at offsets 29-31 gives 35.
							index+=11;
							record=s[index]*256;
							index+=2;
							record=s[index-1]+(s[index]+record)*256;
							this.label3.Text=Convert.ToString(record);
							this.label4.Text=Convert.ToString(len);
							
							if(diskInfo.DiskMedia==21)
							{
								// Raw images have 16 sectors per track, so record 35 gives track
								// 2, sector 4.
								track=record/16;
								sector=record%16+1;
							}
							else
							{
								
								// Subtracts each track's sector count in turn. Record 35 with
								// 16-sector tracks gives rest 19, then 3, then -13, ending at
								// track 2, sector 3+1=4. A missing track aborts.
								sector=record;
								index=getIndexFromTrackAndSector(0,1);
								sectorsInTrack=getSectorInTrack(index);
								rest=record-sectorsInTrack;
								while(rest>=0)
								{
									sector=rest;
									track+=1;
									index=getIndexFromTrackAndSector(track,1);
									if(index<0)
									{
										mesNoIPL();
										return;
									}
									sectorsInTrack=getSectorInTrack(index);
									rest=sector-sectorsInTrack;
								}
								sector=sector+1;
							}
							this.label7.Text=Convert.ToString(track);
							this.label8.Text=Convert.ToString(sector);
							this.toolStripStatusLabel2.Text="";
							this.button1.Enabled=true;
							
							tr_=track;
							sec_=sector;
							size_=len;
						}
					}
				}
			}
		}
		/// <summary>
		/// Reads the little-endian 16-bit sector count at offset+4 of a sector header.
		/// </summary>
		private int getSectorInTrack(int offset)
		{
			byte[] s=disk.Buffer;
			return s[offset+5]*256+s[offset+4];
			
		}
		private void 終了XToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
		}

        /// <summary>
        /// The entered path is kept even when the file does not exist, and an error is shown.
        /// </summary>
        private void 設定SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Form2 dlg = new Form2();
            dlg.textBox1.Text=d88readPath;
            DialogResult result = dlg.ShowDialog(this);
            if (result== DialogResult.OK )
            {
                d88readPath = dlg.d88readPath_;
                if( File.Exists(d88readPath))
                {
                    this.toolStripStatusLabel2.Text = "";
                }else{
                    MessageBox.Show("D88read.exeがありません", "設定", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            dlg.Dispose();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            config settings=new config();
            // The settings file is the program path with its extension changed to .xml. If
            // deserializing fails, d88readPath is left as it was and a warning is shown.
            string xmlpath = Path.ChangeExtension(Environment.GetCommandLineArgs()[0], ".xml");
			if(File.Exists(xmlpath) ){
				System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(settings.GetType());
				FileStream fs = new FileStream(xmlpath, FileMode.Open);
				try{
				settings = s.Deserialize(fs) as config;
				d88readPath=settings.d88readPath_;
                this.toolStripStatusLabel2.Text = "";
				}
				catch(Exception){
                    MessageBox.Show("d88readが見つかりません。", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				fs.Close();
			}
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            config settings=new config();
            string xmlpath = Path.ChangeExtension(Environment.GetCommandLineArgs()[0], ".xml");
			// A null path is stored as an empty string, and the settings file is recreated on
			// every close.
			if( d88readPath==null) {d88readPath="";}
            settings.d88readPath_ = d88readPath;
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(settings.GetType());
			FileStream fs = new FileStream(xmlpath, FileMode.Create);
            s.Serialize(fs, settings);
            fs.Close();
        }

        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, so other dragged data is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }else{
                e.Effect = DragDropEffects.None;
            }
        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
			// Only the first dropped file is opened.
			string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop,false);
            toolStripStatusLabel1.Text = fileNames[0];
            open_diskimage(fileNames[0]);
		}

        private void button1_Click(object sender, EventArgs e)
        {
            // D88read has to be set in 設定 before anything is extracted.
            if( !File.Exists(d88readPath))
            {
                MessageBox.Show("D88read.exeがありません", "抽出", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if( saveFileDialog1.ShowDialog() == DialogResult.OK )
            {
                // The arguments are the quoted image path, -T track, -S sector and -C length taken
                // from the labels, then the quoted output path. The process is started and not
                // awaited.
                string para="\""+imageName+"\" -T"+this.label7.Text+" -S"+this.label8.Text+" -C"+this.label4.Text+" \""+saveFileDialog1.FileName+"\"";
                System.Diagnostics.Process.Start(d88readPath, para);
            }
        }
		private void バージョン情報AToolStripMenuItem_Click(object sender, EventArgs e)
        {
			// Shows the version dialog modally, centered on this form, and disposes it once it is
			// closed.
			var frm = new VersionDialog();
			frm.StartPosition = FormStartPosition.CenterParent;
			frm.ShowDialog();
			frm.Dispose();
        }

    }  // class Form1
}
