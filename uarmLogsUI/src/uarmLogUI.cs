/*
 * Shows log records in a list control and lets the user set how each record type looks.
 * TerminalList keeps a bounded list of LogRecord entries and counts records per type. It builds
 * list rows on request from the VirtualListSize and the RetrieveVirtualItem and CacheVirtualItems
 * events, reusing a cached block of rows. LogMsgOption holds one type's enabled flag, font, color,
 * brush and pen, and can be written to and read back from a delimited string. LogMsgOptionCtrl
 * edits one such option as a row with a checkbox, a sample text box, and color and font buttons.
 * LogOptionsDialog stacks four of these rows and three flags for a caller to read after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using obveza.Logs;
using uarm.Common.UI;
using obveza.Tools;

namespace uarm.Logs.UI
{
	/// <summary>
	/// One settings row for a message type. The sample text box itself stores the chosen font and
	/// color, and every property below reads or writes its child controls directly.
	/// </summary>
	public class LogMsgOptionCtrl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button btnColor;
		private System.Windows.Forms.Button btnFont;
		private System.Windows.Forms.CheckBox chbEnabled;
		private System.Windows.Forms.TextBox tbText;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogMsgOptionCtrl));
            this.btnColor = new System.Windows.Forms.Button();
            this.tbText = new System.Windows.Forms.TextBox();
            this.chbEnabled = new System.Windows.Forms.CheckBox();
            this.btnFont = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnColor
            // 
            this.btnColor.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnColor.Image = ((System.Drawing.Image)(resources.GetObject("btnColor.Image")));
            this.btnColor.Location = new System.Drawing.Point(240, 0);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new System.Drawing.Size(24, 24);
            this.btnColor.TabIndex = 6;
            this.toolTip.SetToolTip(this.btnColor, "Выбор цвета текста");
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // tbText
            // 
            this.tbText.AutoSize = false;
            this.tbText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbText.Location = new System.Drawing.Point(32, 0);
            this.tbText.MaxLength = 40;
            this.tbText.Name = "tbText";
            this.tbText.Size = new System.Drawing.Size(200, 24);
            this.tbText.TabIndex = 4;
            this.tbText.Text = "";
            this.toolTip.SetToolTip(this.tbText, "Пример текста сообщения");
            this.tbText.WordWrap = false;
            // 
            // chbEnabled
            // 
            this.chbEnabled.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.chbEnabled.Location = new System.Drawing.Point(8, 0);
            this.chbEnabled.Name = "chbEnabled";
            this.chbEnabled.Size = new System.Drawing.Size(16, 24);
            this.chbEnabled.TabIndex = 3;
            this.toolTip.SetToolTip(this.chbEnabled, "Признак вывода сообщения этого типа");
            // 
            // btnFont
            // 
            this.btnFont.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnFont.Image = ((System.Drawing.Image)(resources.GetObject("btnFont.Image")));
            this.btnFont.Location = new System.Drawing.Point(272, 0);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(24, 24);
            this.btnFont.TabIndex = 7;
            this.toolTip.SetToolTip(this.btnFont, "Выбор шрифта");
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // LogMsgOptionCtrl
            // 
            this.Controls.Add(this.btnColor);
            this.Controls.Add(this.tbText);
            this.Controls.Add(this.chbEnabled);
            this.Controls.Add(this.btnFont);
            this.Name = "LogMsgOptionCtrl";
            this.Size = new System.Drawing.Size(304, 24);
            this.ResumeLayout(false);

		}

		public LogMsgOptionCtrl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
        }

		/// <summary>
		/// The dialog opens on the sample's current color, and the new color is applied only when
		/// the user confirms with OK. Cancel leaves the sample unchanged.
		/// </summary>
		private void btnColor_Click(object sender, System.EventArgs e)
		{
			ColorDialog dlg = new LocalizedColorDialog();
			dlg.Color = tbText.ForeColor;
		    if (dlg.ShowDialog() == DialogResult.OK) tbText.ForeColor = dlg.Color;
		}

		/// <summary>
		/// Works like the color button: the dialog is seeded with the sample font, and the new font
		/// is applied only on OK.
		/// </summary>
		private void btnFont_Click(object sender, System.EventArgs e)
		{
			FontDialog dlg = new LocalizedFontDialog();
			dlg.Font = tbText.Font;
		    if (dlg.ShowDialog() == DialogResult.OK) tbText.Font = dlg.Font;
		}

		#region Properties
		[Description("Признак включения данного типа сообщения")]
		[Category("Appearance")]
		[Browsable(true)]
		public bool Checked
		{
			set
			{
				chbEnabled.Checked = value;
			}
			get
			{
				return chbEnabled.Checked;
			}
		}
		
		/// <summary>
		/// Sets whether the user may toggle the checkbox. The error row sets this to false in the
		/// dialog, so error output cannot be switched off there.
		/// </summary>
		[Description("Признак запрещения выключения данного типа сообщения")]
		[Category("Appearance")]
		[Browsable(true)]
		public bool CheckedEnabled
		{
			set { chbEnabled.Enabled = value; }
			get { return chbEnabled.Enabled;  }
		}

		[Description("Текст в окне примера")]
		[Category("Appearance")]
		[Browsable(true)]
		public string ExampleText
		{
			set
			{
				tbText.Text = value;
			}
			get
			{
				return tbText.Text;
			}
		}

		[Description("Цвет текста")]
		[Category("Appearance")]
		[Browsable(true)]
		public Color Color
		{
			set
			{
				tbText.ForeColor = value;
			}
			get
			{
				return tbText.ForeColor;
			}
		}

		[Description("Шрифт текста")]
		[Category("Appearance")]
		[Browsable(true)]
		public Font TextFont
		{
			set
			{
				tbText.Font = value;
			}
			get
			{
				return tbText.Font;
			}
		}

		/// <summary>
		/// The setter copies only Enabled, Font and Color, so ExampleText is unchanged. The getter
		/// builds a new LogMsgOption on every call, so each read also creates a new Brush and Pen
		/// from the current color.
		/// </summary>
		internal LogMsgOption Option
		{
			set
			{
				Checked      = value.Enabled;
				tbText.Font  = value.Font;
				tbText.ForeColor = value.Color;
			}
			get
			{
				return new LogMsgOption(Checked, tbText.Font, tbText.ForeColor);
			}
		}
		#endregion
	}

	/// <summary>
	/// Buttons with a DialogResult close a modal dialog with OK or Cancel. CancelButton also maps
	/// Esc to Cancel.
	/// </summary>
	public class LogOptionsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		internal uarm.Logs.UI.LogMsgOptionCtrl lmocError;
		internal uarm.Logs.UI.LogMsgOptionCtrl lmocWarn;
		internal uarm.Logs.UI.LogMsgOptionCtrl lmocInfo;
		internal uarm.Logs.UI.LogMsgOptionCtrl lmocTrace;
		private System.Windows.Forms.CheckBox checkBoxTop;
		private System.Windows.Forms.CheckBox checkBoxGrid;
		private System.Windows.Forms.CheckBox checkBoxTrace;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;

		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxTrace = new System.Windows.Forms.CheckBox();
            this.checkBoxGrid = new System.Windows.Forms.CheckBox();
            this.checkBoxTop = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lmocError = new uarm.Logs.UI.LogMsgOptionCtrl();
            this.lmocWarn = new uarm.Logs.UI.LogMsgOptionCtrl();
            this.lmocInfo = new uarm.Logs.UI.LogMsgOptionCtrl();
            this.lmocTrace = new uarm.Logs.UI.LogMsgOptionCtrl();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxTrace);
            this.groupBox2.Controls.Add(this.checkBoxGrid);
            this.groupBox2.Controls.Add(this.checkBoxTop);
            this.groupBox2.Location = new System.Drawing.Point(8, 165);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(328, 111);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Дополнительно";
            // 
            // checkBoxTrace
            // 
            this.checkBoxTrace.AutoSize = true;
            this.checkBoxTrace.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxTrace.Location = new System.Drawing.Point(15, 27);
            this.checkBoxTrace.Name = "checkBoxTrace";
            this.checkBoxTrace.Size = new System.Drawing.Size(228, 19);
            this.checkBoxTrace.TabIndex = 2;
            this.checkBoxTrace.Text = "Помещать в протокол трассировку";
            this.checkBoxTrace.UseVisualStyleBackColor = true;
            // 
            // checkBoxGrid
            // 
            this.checkBoxGrid.AutoSize = true;
            this.checkBoxGrid.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxGrid.Location = new System.Drawing.Point(15, 52);
            this.checkBoxGrid.Name = "checkBoxGrid";
            this.checkBoxGrid.Size = new System.Drawing.Size(131, 19);
            this.checkBoxGrid.TabIndex = 3;
            this.checkBoxGrid.Text = "Отображать сетку";
            this.checkBoxGrid.UseVisualStyleBackColor = true;
            // 
            // checkBoxTop
            // 
            this.checkBoxTop.AutoSize = true;
            this.checkBoxTop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxTop.Location = new System.Drawing.Point(15, 77);
            this.checkBoxTop.Name = "checkBoxTop";
            this.checkBoxTop.Size = new System.Drawing.Size(136, 19);
            this.checkBoxTop.TabIndex = 4;
            this.checkBoxTop.Text = "Поверх других окон";
            this.checkBoxTop.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lmocError);
            this.groupBox1.Controls.Add(this.lmocWarn);
            this.groupBox1.Controls.Add(this.lmocInfo);
            this.groupBox1.Controls.Add(this.lmocTrace);
            this.groupBox1.Location = new System.Drawing.Point(8, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(328, 155);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Атрибуты текста";
            // 
            // lmocError
            // 
            this.lmocError.Checked = true;
            this.lmocError.CheckedEnabled = false;
            this.lmocError.Color = System.Drawing.Color.Red;
            this.lmocError.ExampleText = "Ошибки";
            this.lmocError.Location = new System.Drawing.Point(8, 25);
            this.lmocError.Name = "lmocError";
            this.lmocError.Size = new System.Drawing.Size(305, 29);
            this.lmocError.TabIndex = 0;
            this.lmocError.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // lmocWarn
            // 
            this.lmocWarn.Checked = true;
            this.lmocWarn.CheckedEnabled = true;
            this.lmocWarn.Color = System.Drawing.Color.Brown;
            this.lmocWarn.ExampleText = "Предупреждения";
            this.lmocWarn.Location = new System.Drawing.Point(8, 55);
            this.lmocWarn.Name = "lmocWarn";
            this.lmocWarn.Size = new System.Drawing.Size(305, 29);
            this.lmocWarn.TabIndex = 0;
            this.lmocWarn.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // lmocInfo
            // 
            this.lmocInfo.Checked = true;
            this.lmocInfo.CheckedEnabled = true;
            this.lmocInfo.Color = System.Drawing.SystemColors.WindowText;
            this.lmocInfo.ExampleText = "Информация";
            this.lmocInfo.Location = new System.Drawing.Point(8, 85);
            this.lmocInfo.Name = "lmocInfo";
            this.lmocInfo.Size = new System.Drawing.Size(305, 29);
            this.lmocInfo.TabIndex = 0;
            this.lmocInfo.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // lmocTrace
            // 
            this.lmocTrace.Checked = true;
            this.lmocTrace.CheckedEnabled = true;
            this.lmocTrace.Color = System.Drawing.Color.Gray;
            this.lmocTrace.ExampleText = "Трассировка";
            this.lmocTrace.Location = new System.Drawing.Point(8, 115);
            this.lmocTrace.Name = "lmocTrace";
            this.lmocTrace.Size = new System.Drawing.Size(305, 29);
            this.lmocTrace.TabIndex = 0;
            this.lmocTrace.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOK.Location = new System.Drawing.Point(130, 285);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(100, 30);
            this.bOK.TabIndex = 3;
            this.bOK.Text = "Сохранить";
            this.bOK.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(235, 285);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(100, 30);
            this.bCancel.TabIndex = 4;
            this.bCancel.Text = "Отменить";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // LogOptionsDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(344, 323);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LogOptionsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки окна протокола";
            this.Load += new System.EventHandler(this.LogOptionsDialog_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// InitializeComponent here never assigns this container, so it stays null and Dispose only
		/// calls the base class.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public LogOptionsDialog()
		{
			InitializeComponent();
        }

		#region Properties
		/// <summary>
		/// The three flags map straight onto their checkboxes. Values are read back after the
		/// dialog closes.
		/// </summary>
		internal bool LogTopMost
		{
			set{ checkBoxTop.Checked = value; }
			get{ return checkBoxTop.Checked; }
		}
		
		internal bool GridVisible
		{
			set{ checkBoxGrid.Checked = value; }
			get{ return checkBoxGrid.Checked; }
		}

		internal bool Tracing
		{
			set{ checkBoxTrace.Checked = value; }
			get{ return checkBoxTrace.Checked; }
		}
		#endregion

		/// <summary>
		/// Keeps the dialog above other windows whatever value LogTopMost holds.
		/// </summary>
		private void LogOptionsDialog_Load(object sender, System.EventArgs e)
		{
			TopMost = true;
        }
    }

	/// <summary>
	/// Brush and Pen are built from Color when the object is constructed. Assigning Color later
	/// does not rebuild them, so code that changes the color must also replace both.
	/// </summary>
	public class LogMsgOption
	{
		#region internal fields
		internal bool        Enabled;
		internal Font        Font;
		internal Color       Color;
		internal Brush       Brush;
		internal Pen         Pen;
		#endregion

		public LogMsgOption()
		{
			Enabled = true;
			Font = new System.Drawing.Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
			Color = System.Drawing.SystemColors.ControlText;
			Brush = new SolidBrush(Color);
			Pen	  = new Pen(Color);
		}

		public LogMsgOption(bool en, Font fnt, Color clr)
		{
			Enabled	= en;
			Font	= fnt;
			Color	= clr;
			Brush	= new SolidBrush(Color);
			Pen		= new Pen(Color);
		}

		/// <summary>
		/// Writes "Enabled|Family;Size;Bold;Italic|R;G;B", for example
		/// "True|Arial;8;False;False|255;0;0". Alpha, underline and strikeout are dropped. Size is
		/// formatted with the current culture, so 7.8 may be written as "7,8".
		/// </summary>
		public override string ToString()
		{
			string sfont = string.Format("{0};{1};{2};{3}", Font.FontFamily.Name, Font.Size, Font.Bold, Font.Italic);
			string scolor = string.Format("{0};{1};{2}", Color.R, Color.G, Color.B);
			return string.Format("{0}|{1}|{2}", Enabled, sfont, scolor);
		}

		/// <summary>
		/// Reverses ToString. Null or empty input returns the defaults. Any parse error is
		/// swallowed: fields set before the failure keep their parsed values, and the rest stay at
		/// their defaults. For example, a good Enabled part followed by a bad font part gives the
		/// parsed Enabled with the default font and color.
		/// </summary>
		internal static LogMsgOption FromString(string str)
		{
			LogMsgOption opt = new LogMsgOption();
			if(string.IsNullOrEmpty(str)) return opt;
			try
			{
				string[] prop = str.Split (new char[]{'|'});
				if (prop.Length != 3) throw new ArgumentException("Неверный формат LogMsgOption");
				opt.Enabled = Convert.ToBoolean(prop[0]);

				string[] font = prop[1].Split(new char[]{';'});
				if (font.Length != 4) throw new ArgumentException("Неверный формат LogMsgOption.Font");
				// Regular is zero, so OR-ing the two flags gives Regular, Bold, Italic or
				// Bold|Italic.
				FontStyle fs = ((Convert.ToBoolean(font[2]) == true)? FontStyle.Bold : FontStyle.Regular);
				fs |= ((Convert.ToBoolean(font[3]) == true)? FontStyle.Italic : FontStyle.Regular);
				opt.Font = new Font(font[0], (float)Convert.ToDouble(font[1]), fs);

				string[] color = prop[2].Split(new char[]{';'});
				if (color.Length != 3) throw new ArgumentException("Неверный формат LogMsgOption.Color");
				// Base-10 parse. Values outside 0–255 make FromArgb throw before Color is
				// assigned, so Brush and Pen still match the default color.
				opt.Color = Color.FromArgb(Convert.ToInt32(color[0],10), Convert.ToInt32(color[1],10), Convert.ToInt32(color[2],10));
				opt.Brush = new SolidBrush(opt.Color);
				opt.Pen	  = new Pen(opt.Color);
			}
			catch{}
			return opt;
		}
	}
	/// <summary>
	/// Расширение ListView для вывода терминала
	/// </summary>
	public class TerminalList : System.Windows.Forms.ListView
	{
        #region options headers
        private readonly ColumnHeader chText;
        /// <summary>
        /// Has one entry per message type, indexed by (int)LogMsgTypes. The constructor fills the
        /// four slots, and all four share one Font instance.
        /// </summary>
        internal LogMsgOption[] lmoOptions = new LogMsgOption[4];
        public bool TipEnabled { get; set; } = true;
        /// <summary>
        /// Changes the shared option in place. Records are filtered when Print runs, so rows
        /// already stored stay visible.
        /// </summary>
        public void SetOption(LogMsgTypes type, bool enabled)
		{
			lmoOptions[(int)type].Enabled = enabled;
        }

		/// <summary>
		/// Rows use the new option once the cache is dropped and rebuilt, which happens on the next
		/// updateListSize call.
		/// </summary>
		public void SetOption(LogMsgTypes type, LogMsgOption options)
		{
			lmoOptions[(int)type] = options;
        }

        #endregion
        #region data fields

        /// <summary>
        /// Prebuilt rows for the range the list last asked to cache. firstItem is the list index of
        /// myCache[0].
        /// </summary>
        private ListViewItem[] myCache; //array to cache items for the virtual list
        private int firstItem;          //stores the index of the first item in the cache
        private ToolTip tip;
        private readonly StringFormat sfText = new StringFormat();
        private readonly List<LogRecord> listTable = new List<LogRecord>(); // Internal datatable
        /// <summary>
        /// Most records kept. When Capacity is zero or negative, Print never trims the list.
        /// </summary>
        public int Capacity { get; set; } = 1000;
        /// <summary>
        /// Slots 0–3 count records of each type, and slot 4 counts all records. Records are counted
        /// even when their type is disabled.
        /// </summary>
        int[] Counters = new int[5];
        /// <summary>
        /// Where the last tooltip was shown, so mouse moves reported at the same point do not show
        /// it again.
        /// </summary>
        private Point curMousePos = Point.Empty;

        #endregion
        #region construction

		public TerminalList()
		{
			ForeColor			  = System.Drawing.SystemColors.WindowText;
			BackColor			  = System.Drawing.SystemColors.Window;
			GridLines			  = false;
			FullRowSelect		  = true;
			HeaderStyle			  = ColumnHeaderStyle.Nonclickable;
            ResizeRedraw          = true;
            View                  = View.Details;

            sfText.Alignment	  = StringAlignment.Near;

			System.Drawing.Font monospace = new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f);
			lmoOptions[0]		  = new LogMsgOption(true, monospace , Color.Red);
			lmoOptions[1]		  = new LogMsgOption(true, monospace , Color.Brown);
			lmoOptions[2]		  = new LogMsgOption(true, monospace , Color.Black);
			lmoOptions[3]		  = new LogMsgOption(true, monospace , Color.Gray);

            // init columns

			Columns.Clear();

			ColumnHeader chIcon = new ColumnHeader();
			chIcon.Name			= "chIcon";
			chIcon.Text			= "";
			chIcon.Width		= 25;
			chIcon.TextAlign	= HorizontalAlignment.Center;

			ColumnHeader chTime	= new ColumnHeader();
			chTime.Name			= "chTime";
			chTime.Text			= "Время";
			chTime.Width		= 130;
			chTime.TextAlign	= HorizontalAlignment.Center;

            // Column "Computer"
            var chComp = new ColumnHeader();
            chComp.Name = "chComp";
            chComp.Text = "Компьютер";
            chComp.Width = 80;
            chComp.TextAlign = HorizontalAlignment.Center;

            // Column "Users"
            var chUser = new ColumnHeader();
            chUser.Name = "chUser";
            chUser.Text = "Пользователь";
            chUser.Width = 80;
            chUser.TextAlign = HorizontalAlignment.Center;

            ColumnHeader chProg	= new ColumnHeader();
			chProg.Name			= "chProg";
			chProg.Text			= "Действие";
			chProg.Width		= 100;
			chProg.TextAlign	= HorizontalAlignment.Left;

			chText				= new ColumnHeader();
			chText.Name			= "chText";
			chText.Text			= "Текст";
			chText.Width		= -3;
			chText.TextAlign	= HorizontalAlignment.Left;
				
            // Four columns are shown, in the order icon, time, action, text. Their positions match
            // SubItems 0–3 filled in UpdateLVI.
            Columns.AddRange(new ColumnHeader[] {chIcon, chTime, chProg, chText});

            AllowColumnReorder = true;

            RetrieveVirtualItem += this_RetrieveVirtualItem;
            CacheVirtualItems += this_CacheVirtualItems;

            MouseMove += this_MouseMove;
            MouseLeave += this_MouseLeave;

            SizeChanged += TerminalList_SizeChanged;

            // Для выравнивания ширины последней колонки и при переставлении колонок ("Текст" после "Действие" )
            ColumnReordered += TerminalList_ColumnReordered;
            ColumnWidthChanging += TerminalList_ColumnWidthChanging;
        }

        /// <summary>
        /// Runs only while the text column is displayed last. It takes the rest of the client
        /// width, but never less than 100. Example: client width 400 minus 25+130+100 gives 145.
        /// With a client width of 300 the result is 45, so the width is raised to 100.
        /// </summary>
        private void TerminalList_SizeChanged(object sender, EventArgs e)
        {
            if (chText.DisplayIndex == Columns.Count - 1)
            {
                int ofs = 0;
                foreach (ColumnHeader ch in Columns) ofs += ch.Equals(chText) ? 0 : ch.Width;
                chText.Width = Math.Max(100, ClientRectangle.Width - ofs);
            }
        }

        /// <summary>
        /// Cancels any move into or out of display position 0, so the icon column always stays
        /// first.
        /// </summary>
        private void TerminalList_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            e.Cancel = e.OldDisplayIndex == 0 || e.NewDisplayIndex == 0;
        }

        /// <summary>
        /// Blocks resizing of the column at index 0, the icon column.
        /// </summary>
        private void TerminalList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = e.ColumnIndex <= 0;
        }

        #endregion

        /// <summary>
        /// UpdateLVI sets ImageIndex to the message type number, so images must follow the
        /// LogMsgTypes order.
        /// </summary>
        public ImageList ImageList { get { return SmallImageList; } set { SmallImageList = value; } }
		// Количество сообщений определённого типа
        public int GetCounter(LogMsgTypes type)
		{
			return Counters[(int)type];
        }

		// Обновление количества строк списка
        private void updateListSize()
		{
			try
			{
				BeginUpdate();
                myCache = null;
				VirtualListSize = listTable.Count;
			}
			catch(Exception ex)
			{
				ObvezaLog.PrintEx(LogMsgTypes.Error, "Ошибка при обновление списка: {0}", ex.ToString());
			}
			finally
			{
				EndUpdate();
				Application.DoEvents();
			}
        }
		/// <summary>
		/// Печать в протокол
		/// </summary>
		public void Print(List<LogRecord> arrRecs)
		{
            bool updatePosition = (SelectedIndices.Count > 0 && SelectedIndices[0] == listTable.Count - 1);
            foreach (LogRecord lrow in arrRecs)
			{
				int idx = (int)lrow.Type;
				Counters[idx]++;  Counters[4]++;
				// если включен вывод - вывести, иначе - ничего не делать
				if(lmoOptions[idx].Enabled)
				{
					if (listTable.Count >= Capacity && Capacity > 0) listTable.RemoveAt(0);
                    listTable.Add(lrow);
				}
			}
			updateListSize();
            if (updatePosition && listTable.Count > 0 && SelectedIndices.Count > 0)
            {
                SelectedIndices.Clear();
                SelectedIndices.Add(listTable.Count - 1);
            }
        }
		/// <summary>
		/// Очистить терминал
		/// </summary>
		public void Clear()
		{
			if(VirtualListSize > 0) EnsureVisible(0);
			VirtualListSize = 0;

            listTable.Clear();
			Application.DoEvents();

			Counters = new int[5];
            updateListSize();
        }
        #region event handlers
		/// <summary>
		/// A failure while the window handle is created is shown in an ErrorBox instead of being
		/// thrown to the caller.
		/// </summary>
		protected override void CreateHandle()
		{
			try
			{
				base.CreateHandle();
			}
			catch(Exception ex)
			{
				ErrorBox.Show(ex, "CreateHandle");
			}
        }

        /// <summary>
        /// Keeps the current cache when the requested range fits inside it. Otherwise it builds the
        /// whole range anew: a request for rows 10..29 gives firstItem 10 and 20 cached rows.
        /// </summary>
        private void this_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            //check if cache exists & whether we need to create a
            //new one for the range of items requested
            if (myCache != null && e.StartIndex >= firstItem && e.EndIndex <= firstItem + myCache.Length) return;
            //store the index of the first item that we have cached
            firstItem = e.StartIndex;

            //determine the number of items to store in the cache
            //based on the new range requested
            int length = e.EndIndex - e.StartIndex + 1; //indices are 0-based
            myCache = new ListViewItem[length];
            for (int i = 0; i < length; i++)
            {
                //build a cache of list items that we need for the current
                //range from the DataTable and store it in our cache
                var lvi = new ListViewItem(new string[Columns.Count + 1]);
                UpdateLVI(ref lvi, listTable[firstItem + i]);

                myCache[i] = lvi;
            }
        }

        /// <summary>
        /// A cache hit is found by offset: with firstItem 10, row 15 is myCache[5]. On a miss the
        /// row is built directly and is not stored in the cache.
        /// </summary>
        private void this_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            //try to get the list item from the cache first                
            if (myCache != null && e.ItemIndex >= firstItem && e.ItemIndex < firstItem + myCache.Length)
            {
                e.Item = myCache[e.ItemIndex - firstItem];
            }
            else
            {
                //otherwise, retrieve the requested list item from the
                //DataTable and display it
                var lvi = new ListViewItem(new string[Columns.Count + 1]);
                UpdateLVI(ref lvi, listTable[e.ItemIndex]);
                e.Item = lvi;
            }
        }
        #endregion

        /// <summary>
        /// UseItemStyleForSubItems applies the type's font and color to the whole row. The time is
        /// cut from the last space onward and keeps that space: "day 12:34:56" becomes " 12:34:56".
        /// Time must therefore contain a space. Tag keeps the source record for whoever reads the
        /// row later.
        /// </summary>
        private void UpdateLVI(ref ListViewItem lvi, LogRecord lrow)
		{
			lvi.UseItemStyleForSubItems = true;		    
			int idx			        = (int)lrow.Type;
			lvi.ImageIndex			= idx;
			lvi.Font		        = lmoOptions[idx].Font;
			lvi.ForeColor	        = lmoOptions[idx].Color;
			lvi.SubItems[0].Text	= "";
            lvi.SubItems[1].Text = lrow.Time.Substring(lrow.Time.LastIndexOf(' '));
            lvi.SubItems[2].Text = lrow.Prog;
			lvi.SubItems[3].Text	= lrow.Text;
			lvi.Tag			        = lrow;
        }

        /// <summary>
        /// The tooltip is created on first use. Nothing is shown when tips are off or the form
        /// lacks focus. Over an empty area, or outside any subitem, the tip is hidden. Text is cut
        /// to 256 characters and shown 20 px below the cursor, but only when it does not fit its
        /// cell.
        /// </summary>
        private void this_MouseMove(object sender, MouseEventArgs e) // TipSupport
		{
            if (tip == null)
            {
                tip = new ToolTip {AutoPopDelay = 10000, AutomaticDelay = 10000, ReshowDelay = 10000, ShowAlways = true};
            }
            if (!TipEnabled || !FindForm().ContainsFocus) return;
			ListViewItem lvi = GetItemAt(e.X, e.Y);
			if (lvi == null)
            {
                tip.Hide(this);
            }
			else
            {
                if (curMousePos.X == e.X && curMousePos.Y == e.Y) return;
                ListViewHitTestInfo ht = HitTest(e.X, e.Y);
                if (ht.SubItem == null) { tip.Hide(this); return; }
                string str = ht.SubItem.Text.Substring(0, Math.Min(256, ht.SubItem.Text.Length));
                if (!TestWidth(str, ht.SubItem.Bounds.Width))
                {
                    tip.Show(str, this, e.X, (e.Y + 20));
                    curMousePos = new Point(e.X, e.Y);
                }
                else tip.Hide(this);
            }
        }
        /// <summary>
        /// Проверка необходимости отображения всплывающей подсказки
        /// </summary>
        private bool TestWidth(string text, int widthColumn)
        {
            using (var g = CreateGraphics())
            {
                var strWidth = g.MeasureString(text, Font);
                return strWidth.Width + 13 <= widthColumn;
            }
        }

        /// <summary>
        /// Hides any open tooltip when the pointer leaves the list.
        /// </summary>
        private void this_MouseLeave(object sender, EventArgs e) // TipSupport
		{
            if (tip != null) tip.Hide(this);
        }
    }
}
