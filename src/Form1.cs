using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using Zennorio_Tools.Net.Sockets.KeepAlive;
using System.Net.NetworkInformation;

namespace RMP_8
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the name and IP tooltip when the pointer rests on a unit tab. It is created in
        /// BuildChannels.
        /// </summary>
        ToolTip ToolTip1;
        /// <summary>
        /// Per-channel control arrays. They have 16 slots, but BuildChannels fills slots 0 to 7
        /// only, so an index k is also the channel number sent to the unit. Handlers find k by
        /// looking the sender up with IndexOf, which compares references.
        /// </summary>
        TextBox[] txtChannel;
        KnobControl.KnobControl[] lGain;
        TextBox[] lGainText;
        Button[] b48V;
        Button[] bPad;
        Button[] bHPF;
        Button[] bPol;
        Button[] bGC;
        TextBox[] lGCText;
        Button[] bLine;
        /// <summary>
        /// Eight unit tabs. Each Tag holds the unit's IP text, or "---" while the slot is empty,
        /// and each Text holds the unit name from discovery.
        /// </summary>
        Button[] bUnitID;

        /// <summary>
        /// One TCP socket per unit slot. btnConnect_Click creates it and ConnectCallback stores it
        /// again once the connect completes.
        /// </summary>
        Socket[] clientSocket = new Socket[8];
        /// <summary>
        /// 1 while the unit slot has a live connection, 0 otherwise. SendToRMP sends nothing unless
        /// the selected slot is 1, and the 2-second timer sets a slot back to 0 when its socket is
        /// found no longer connected.
        /// </summary>
        private int[] ConnectedState = new int[8];

        /// <summary>
        /// One-shot guard for knob_ValueChanged. It is set before a knob change made by code, so
        /// that change is not sent back to the unit, and the next pass of that handler clears it
        /// whatever else it did.
        /// </summary>
        private bool DontUpdate = false;

        /// <summary>
        /// Per-unit holding buffer for a partial received line. The socket read threads append to
        /// it through ParseReceivedLine.
        /// </summary>
        private static string[] ReceivedString = new string[8];
        /// <summary>
        /// Signalled by ConnectCallback once the stream and read loop exist. btnConnect_Click
        /// resets it and then waits on it for up to 2 seconds.
        /// </summary>
        static ManualResetEvent connectDone = new ManualResetEvent(false);
        static ManualResetEvent sendDone = new ManualResetEvent(false);
        static ManualResetEvent receiveDone = new ManualResetEvent(false);
        static String response = String.Empty;
        /// <summary>
        /// Index of the selected unit tab, 0 to 7. Every outgoing command and every array write
        /// made from the controls uses this value, so it must change before the controls are
        /// reloaded or used for another unit.
        /// </summary>
        static int UnitId = 0;

        /// <summary>
        /// Per-unit stream over the connected socket, created in ConnectCallback. SendToRMP,
        /// ParameterRecall and the identify and lock buttons write their command text to it.
        /// </summary>
        private NetworkStream[] stm = new NetworkStream[8];

        public Form1()
        {
            // strEnding must be set before anything builds a command. It ends every outgoing line
            // and is also what ParseReceivedLine expects at the end of a received line.
            strEnding = strLF;

            InitializeComponent();
            // The arrays are created after InitializeComponent and before BuildChannels, which
            // fills them.
            txtChannel = new TextBox[16];
            lGain = new KnobControl.KnobControl[16];
            lGainText = new TextBox[16];
            b48V = new Button[16];
            bHPF = new Button[16];
            bPad = new Button[16];
            bPol = new Button[16];
            bGC = new Button[16];
            lGCText = new TextBox[16];
            bLine = new Button[16];
            bUnitID = new Button[8];
            // Maps the c-constants, 1 to 10, to the parameter paths used in command text. Slot 0
            // stays null because no constant uses it.
            ParameterNames = new string[11];
            ParameterNames[c48VON] = str48Von;
            ParameterNames[cGAIN] = strGain;
            ParameterNames[cHPF] = strHPF;
            ParameterNames[cPad] = strPAD;
            ParameterNames[cPol] = strPOL;
            ParameterNames[cGC] = strGainComp;
            ParameterNames[cGCValue] = strGainCompValue;
            ParameterNames[cIdentify] = strChannelIdentify;
            ParameterNames[cLine] = strLine;
            ParameterNames[cName] = strChannelName;

            // Order matters here. BuildChannels creates bUnitID, which InitUnitArrays colours
            // later, and GetMyIP and FetchMacId fill the text boxes that btnDiscover_Click reads.
            BuildChannels();
            GetMyIP();
            FetchMacId();
            cboRemoteIP.DropDownStyle = ComboBoxStyle.DropDownList;
            cboRemoteIP.DrawMode = DrawMode.OwnerDrawVariable;
            cboRemoteIP.DrawItem += new DrawItemEventHandler(comboBox_DrawItem);
            cboRemoteIP.Items.Add("0.0.0.0");
            cboRemoteIP.SelectedIndex = 0;

            // Sets every per-unit array to its default and selects unit 0, so a tab click before
            // any discovery loads blank channel settings.
            InitUnitArrays();
        }
        /// <summary>
        /// Owner-draw handler for cboRemoteIP. It paints the background, then the item text in the
        /// box's foreground colour, and uses the system highlight text brush for the selected row.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            if (cbo != null)
            {
                e.DrawBackground();

                // The index is negative when there is no item to draw, for example with an empty
                // list, so only the background is painted.
                if (e.Index >= 0)
                {
                    StringFormat sf = new StringFormat();
                    // Text in the edit portion of the closed box is centred both ways. Items in
                    // the drop-down list keep the default alignment.
                    if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
                    {
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                    }
                    Brush brush = new SolidBrush(cbo.ForeColor);
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        brush = SystemBrushes.HighlightText;
                    e.Graphics.DrawString(cbo.Items[e.Index].ToString(), cbo.Font, brush, e.Bounds, sf);
                }
            }
        }
        /// <summary>
        /// Rescales the form font when the screen DPI is not 120. The designer sets AutoScaleMode
        /// to None, so Windows Forms does no scaling of its own. Example: at 96 DPI a font of size
        /// 10 becomes 10 × 125 / 96 ≈ 13.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Graphics g = this.CreateGraphics();
            int dpiX = (int)g.DpiX;
            // At 120 DPI the font is kept as designed.
            if (dpiX == 120)
            {
                return;
            }
            if (this.AutoScaleMode == AutoScaleMode.None)
            {
                this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size * 125f / g.DpiX);
            }
        }
        /// <summary>
        /// Appends one entry to the on-screen log. It must run on the UI thread; socket callbacks
        /// call AddText_far instead.
        /// </summary>
        private void AddText(string TextToAdd)
        {
            string NewText = TextToAdd;

            // Entries are cut to 70 characters, so a long command or reply shows only its start.
            if (NewText.Length > 70) NewText = NewText.Substring(0, 70);
 
            lstSendFetch.HorizontalScrollbar = true;
            lstSendFetch.Items.Add(NewText);
            // Keeps at most 20 entries by dropping the oldest, then scrolls so the newest one is
            // visible.
            if (lstSendFetch.Items.Count > 20)
            {
                lstSendFetch.Items.RemoveAt(0);
            }
            lstSendFetch.TopIndex = ((lstSendFetch.Items.Count) - 1);
            lstSendFetch.HorizontalScrollbar = true;

            // Measures every remaining entry to find the widest one, then sets the horizontal
            // scroll extent to twice that width.
            Graphics g = lstSendFetch.CreateGraphics();
            int hzSize = 0;
            for (int x = 0; x < lstSendFetch.Items.Count; x++)
            {
                int stringWidth = (int)g.MeasureString(lstSendFetch.Items[x].ToString(), lstSendFetch.Font).Width;
                if (stringWidth > hzSize)
                    hzSize = stringWidth;
            }
            g.Dispose();
            lstSendFetch.HorizontalExtent = hzSize * 2;
        }
        /// <summary>
        /// Creates the connection-check timer, the eight unit tabs and the eight channel strips at
        /// run time. Each strip is a one-column table holding, top to bottom: name, the 48V/Pad
        /// pair, gain knob, gain text box, the HPF/Pol pair, the GC button with its value, and the
        /// Line button. Every control is stored by channel index, so handlers can map a sender back
        /// to its channel.
        /// </summary>
        private void BuildChannels()
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            ToolTip1 = new ToolTip();
           
            {
                // A WinForms timer ticks on the UI thread, so TcpIsAlive_Tick can read
                // ConnectedState and write to the log without Invoke.
                t.Interval = 2000;
                t.Tick += new EventHandler(TcpIsAlive_Tick);
                t.Enabled = true;
            }
            {
                for (int i = 0; i < 8; i++)
                {
                    Button lblunit = new Button();
                    lblunit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lblunit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    lblunit.BackColor = Color.Gray;
                    lblunit.Text = "---";
                    // Tag "---" marks an empty slot. btnDiscover_Click replaces it with the unit's
                    // IP, and btnConnect_Click and ParameterRecall do nothing while it is still
                    // "---".
                    lblunit.Tag = "---";
                    lblunit.ForeColor = Color.White;
                    lblunit.Padding = new Padding(0, 0, 0, 0);
                    lblunit.Margin = new Padding(0, 0, 0, 0);
                    lblunit.FlatAppearance.BorderSize = 1;
                    lblunit.FlatStyle = FlatStyle.Popup;
                    lblunit.Click += new EventHandler(btnTab_on_Click);
                    lblunit.MouseHover += new EventHandler(btnTab_on_Hover);
                    lblunit.Font = new System.Drawing.Font(lblunit.Font.Name, 8, FontStyle.Regular);
                    this.tlpUnits.Controls.Add(lblunit, i, 0);
                    bUnitID[i] = lblunit;
                }
            }
            {
                // q stays 0, so q * 8 + i is just i and every strip goes into the single row of
                // tlp_Channels.
                int q = 0;
                for (int i = 0; i < 8; i++)
                {
                    TableLayoutPanel TLP = new TableLayoutPanel();
                    TLP.BackColor = col_NewGrey;
                    TLP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    TLP.Location = new Point(3, 3);
                    TLP.Margin = new Padding(3);
                    TLP.RowCount = 8;
                    TLP.ColumnCount = 1;
                    // Percent rows share the table height in proportion to these values. Row 7
                    // gets no control and serves as bottom spacing.
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 5.882353F));  // channel name
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 8.823529F));  //48V,Pad
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 19.117647F));
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 7.352941F)); // gain
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 8.823529F));   //hpf,pol
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 8.823529F));   //gc
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 8.823529F));   //line
                    TLP.RowStyles.Add(new RowStyle(SizeType.Percent, 2.9411764F));
                    TLP.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F));

                    tlp_Channels.Controls.Add(TLP, i, q);

                    TableLayoutPanel TLP1 = new TableLayoutPanel();
                    TLP1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    TLP1.Location = new Point(3, 3);
                    TLP1.Margin = new Padding(3);
                    TLP1.RowCount = 1;
                    TLP1.ColumnCount = 2;
                    TLP1.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0F));
                    TLP1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //48v
                    TLP1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //pad

                    TableLayoutPanel TLP2 = new TableLayoutPanel();
                    TLP2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    TLP2.Location = new Point(3, 3);
                    TLP2.Margin = new Padding(3);
                    TLP2.RowCount = 1;
                    TLP2.ColumnCount = 2;
                    TLP2.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0F));
                    TLP2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //hpf,pol
                    TLP2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //hpf,pol

                    TableLayoutPanel TLP3 = new TableLayoutPanel();
                    TLP3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    TLP3.Location = new Point(3, 3);
                    TLP3.Margin = new Padding(3);
                    TLP3.RowCount = 1;
                    TLP3.ColumnCount = 2;
                    TLP3.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0F));
                    TLP3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //gc,text
                    TLP3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //gc,text

                    TableLayoutPanel TLP4 = new TableLayoutPanel();
                    TLP4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    TLP4.Location = new Point(3, 3);
                    TLP4.Margin = new Padding(3);
                    TLP4.RowCount = 1;
                    TLP4.ColumnCount = 2;
                    TLP4.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0F));
                    TLP4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //line
                    TLP4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F / 2.0F));   //line

                    TextBox ChannelName = new TextBox();
                    ChannelName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    ChannelName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    ChannelName.ForeColor = System.Drawing.SystemColors.Info;
                    ChannelName.BackColor = col_NewInActiveBtn;
                    ChannelName.Text = "Channel " + (i + 1).ToString();
                    ChannelName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                    ChannelName.Padding = new Padding(0, 0, 0, 0);
                    ChannelName.Margin = new Padding(0,0,0,0);
                    // Names stay read-only until a Ctrl+click in ChannelLabel_Click unlocks them.
                    // Pressing Enter or leaving the box locks them again.
                    ChannelName.ReadOnly = true;
                    ChannelName.Click += new EventHandler(ChannelLabel_Click);
                    ChannelName.KeyDown += new KeyEventHandler(txtChannelName_KeyDown);
                    ChannelName.Leave += new EventHandler(txtChannelName_Leave);
                    TLP.Controls.Add(ChannelName, 0, 0);
                    txtChannel[q * 8 + i] = ChannelName;

                    Button b48 = new Button();
                    b48.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    b48.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    b48.BackColor = Color.Gray;
                    b48.ForeColor = Color.White;
                    b48.Text = "48V ";
                    b48.Padding = new Padding(0, 0, 0, 0);
                    b48.Margin = new Padding(0, 0, 0, 0);
                    b48.FlatAppearance.BorderSize = 1;
                    b48.FlatStyle = FlatStyle.Popup;
                    b48.Click += new EventHandler(btn48Von_Click);

                    TLP1.Controls.Add(b48, 0, 0);
                    b48V[q * 8 + i] = b48;

                    Button bPadOn = new Button();
                    bPadOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    bPadOn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    bPadOn.BackColor = Color.Gray;
                    bPadOn.ForeColor = Color.White;
                    bPadOn.Text = "Pad ";
                    bPadOn.Padding = new Padding(0, 0, 0, 0);
                    bPadOn.Margin = new Padding(0, 0, 0, 0);
                    bPadOn.FlatAppearance.BorderSize = 1;
                    bPadOn.FlatStyle = FlatStyle.Popup;
                    bPadOn.Click += new EventHandler(btnPadon_Click);
                    TLP1.Controls.Add(bPadOn, 1, 0);
                    bPad[q * 8 + i] = bPadOn;

                    // Gain knob with a range of 0 to 60. btnLine_Click and Line replies lower the
                    // maximum to 30.
                    KnobControl.KnobControl kc = new KnobControl.KnobControl();
                    kc.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    kc.Maximum = 60;
                    kc.Minimum = 0;
                    // Tag holds the last accepted value. knob_ValueChanged allows only one step
                    // away from it, so code that moves the knob by more than one must set Tag
                    // before Value.
                    kc.Tag = 0;
                    kc.LargeChange = 3;
                    kc.SmallChange = 1;
                    kc.ScaleDivisions = 7;
                    kc.ScaleSubDivisions = 10;
                    // The pointer sweeps from 135 to 405 degrees, a 270-degree arc.
                    kc.StartAngle = 135f;  kc.EndAngle = 405f;
                    kc.KnobPointerStyle = KnobControl.KnobControl.knobPointerStyle.line;
                    kc.ShowLargeScale = true;
                    kc.ShowSmallScale = true;
                    kc.knobBackColor = col_NewKnobColor;
                    kc.PointerColor = col_NewBlack;
                    kc.ScaleColor = System.Drawing.SystemColors.Info;
                    kc.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    kc.MouseWheelBarPartitions = 60;
                    kc.ValueChanged +=
                        new KnobControl.ValueChangedEventHandler(knob_ValueChanged);
                    kc.DisplayValueFontSize = 28;
                    kc.DisplayValue = true;
                    kc.Click += new EventHandler(knob_Click);
                    TLP.Controls.Add(kc, 0, 2);
                    lGain[q * 8 + i] = kc;

                    TextBox gv = new TextBox();
                    gv.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    gv.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    gv.Font = new System.Drawing.Font(gv.Font.Name, 10, FontStyle.Regular);
                    gv.BackColor = col_NewBlack;
                    gv.ForeColor = System.Drawing.SystemColors.Info;
                    gv.BorderStyle = System.Windows.Forms.BorderStyle.None;
                    gv.Visible = true;
                    // The text box starts with the knob's value, and knob_ValueChanged keeps it in
                    // step. Typing a number and pressing Enter moves the knob through
                    // txtGain__KeyDown.
                    gv.Text = kc.Value.ToString();
                    gv.KeyDown += new KeyEventHandler(txtGain__KeyDown);
                    TLP.Controls.Add(gv, 0, 3);
                    lGainText[q * 8 + i] = gv;

                    Button bHPF1 = new Button();
                    bHPF1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    bHPF1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    bHPF1.BackColor = Color.Gray;
                    bHPF1.ForeColor = Color.White;
                    bHPF1.Text = "HPF ";
                    bHPF1.Padding = new Padding(1, 1, 1, 1);
                    bHPF1.Margin = new Padding(0, 0, 0, 0);
                    bHPF1.FlatAppearance.BorderSize = 1;
                    bHPF1.FlatStyle = FlatStyle.Popup;
                    bHPF1.Click += new EventHandler(btnHPF_Click);
                    TLP2.Controls.Add(bHPF1, 0, 0);
                    bHPF[q * 8 + i] = bHPF1;

                    Button bPol1 = new Button();
                    bPol1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    bPol1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    bPol1.BackColor = Color.Gray;
                    bPol1.ForeColor = Color.White;
                    bPol1.Text = "Pol ";
                    bPol1.Padding = new Padding(1, 1, 1, 1);
                    bPol1.Margin = new Padding(0, 0, 0, 0);
                    bPol1.FlatStyle = FlatStyle.Popup;
                    bPol1.FlatAppearance.BorderSize = 1;
                    bPol1.Click += new EventHandler(btnPol_Click);
                    TLP2.Controls.Add(bPol1, 1, 0);
                    bPol[q * 8 + i] = bPol1;

                    Button bGC1 = new Button();
                    bGC1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    bGC1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    bGC1.BackColor = Color.Gray;
                    bGC1.Text = "GC";
                    bGC1.Padding = new Padding(1, 1, 1, 1);
                    bGC1.Margin = new Padding(0, 0, 0, 0);
                    bGC1.FlatStyle = FlatStyle.Popup;
                    bGC1.FlatAppearance.BorderSize = 1;
                    bGC1.Click += new EventHandler(btnGC_Click);
                    TLP3.Controls.Add(bGC1, 0, 0);
                    bGC[q * 8 + i] = bGC1;

                    // Read-only display of the gain captured when GC is switched on, or "--" while
                    // it is off.
                    TextBox gcText = new TextBox();
                    gcText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    gcText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    gcText.Font = new System.Drawing.Font(gcText.Font.Name, 12, gcText.Font.Style);
                    gcText.Visible = true;
                    gcText.Enabled = true;
                    gcText.ReadOnly = true;
                    gcText.Text = "--";
                    gcText.BackColor = col_NewGrey;
                    gcText.ForeColor = System.Drawing.SystemColors.Info;
                    gcText.BorderStyle = System.Windows.Forms.BorderStyle.None;
                    TLP3.Controls.Add(gcText, 1, 0);
                    lGCText[q * 8 + i] = gcText;

                    Button LineBtn = new Button();
                    LineBtn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    LineBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    LineBtn.BackColor = Color.Gray;
                    LineBtn.ForeColor = Color.White;
                    LineBtn.Text = "Line";
                    LineBtn.Padding = new Padding(1, 1, 1, 1);
                    LineBtn.Margin = new Padding(0, 0, 0, 0);
                    LineBtn.FlatAppearance.BorderSize = 1;
                    LineBtn.FlatStyle = FlatStyle.Popup;
                    LineBtn.Click += new EventHandler(btnLine_Click);
                    TLP4.Controls.Add(LineBtn, 0, 0);
                    bLine[q * 8 + i] = LineBtn;

                    // The four two-column tables go into rows 1, 4, 5 and 6 of the strip after
                    // their buttons are added.
                    TLP.Controls.Add(TLP1, 0, 1);
                    TLP.Controls.Add(TLP2, 0, 4);
                    TLP.Controls.Add(TLP3, 0, 5);
                    TLP.Controls.Add(TLP4, 0, 6);
                }
            }
        }
        /// <summary>
        /// Runs every 2 seconds. For each slot marked connected it checks the socket; if the socket
        /// is no longer connected, it marks the slot disconnected and logs the time.
        /// </summary>
        private void TcpIsAlive_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (ConnectedState[i] == 1)
                {
                    if (!clientSocket[i].IsConnected())
                    {
                        ConnectedState[i] = 0;
                        string m = DateTime.Now.ToString("h:mm:ss tt");
                        AddText("Connection with Server Lost at " + m);
                    }
                }
            }
        }
        /// <summary>
        /// Highlights the clicked knob in light green and gives the other knobs of the eight the
        /// normal colour.
        /// </summary>
        private void knob_Click(object Sender, EventArgs e)
        {
            KnobControl.KnobControl kc = (KnobControl.KnobControl)Sender;
            int k = lGain.ToList().IndexOf(kc);
            for (int i = 0; i < 8; i++)
            {
                lGain[i].knobBackColor = col_NewKnobColor;
            }
            lGain[k].knobBackColor = Color.LightGreen;
            // Syncing Tag to the current value makes the next drag start from here, so the
            // one-step limit in knob_ValueChanged is measured from the knob's real position.
            lGain[k].Tag = lGain[k].Value;
        }
        /// <summary>
        /// Ctrl+click unlocks a channel name for editing. A plain click toggles channel identify:
        /// it first clears device identify and any other identified channel, then switches this
        /// channel between green (on) and the inactive colour (off) and sends the matching 1 or 0.
        /// </summary>
        private void ChannelLabel_Click(object sender, EventArgs e)
        {
            TextBox TB = (TextBox)sender;
            if (ModifierKeys == Keys.Control)
            {
                TB.ReadOnly = false;
            }
            else
            {
                int k = txtChannel.ToList().IndexOf(TB);
                int flg = 0;
                // If device identify is on, its click handler is called to send the off command
                // and turn the button grey before a channel identify starts.
                if (btnIdentify.BackColor == Color.SpringGreen)
                {
                    btnIdentify_Click(sender, e);
                }
                // Every other channel shown green gets an identify-off command before losing its
                // colour, so at most one channel on this unit is identified at a time.
                for (int i = 0; i < 8; i++)
                {
                    if (i != k)
                    {
                        if (txtChannel[i].BackColor == Color.Green)
                        {
                            SendToRMP(cIdentify, i, 0);
                        }
                        txtChannel[i].BackColor = col_NewInActiveBtn;
                    }
                }
                if (txtChannel[k].BackColor == col_NewInActiveBtn)
                {
                    txtChannel[k].BackColor = Color.Green;
                    flg = 1;
                    // UnitIdentify keeps the identified channel index plus 1 for this unit, so
                    // that 0 still means none.
                    UnitIdentify[UnitId] = k + 1;
                }
                else
                {
                    txtChannel[k].BackColor = col_NewInActiveBtn;
                    flg = 0;
                    UnitIdentify[UnitId] = 0;
                }
                // flg is 1 when this click turned the channel on and 0 when it turned it off.
                // Example: clicking the green name of the fourth strip (k = 3) sends "set
                // IO:Event/InCh/Identify 3 0 0".
                SendToRMP(cIdentify, k, flg);
            }
        }
        /// <summary>
        /// Finds units by multicasting one request per suitable network adapter and collecting
        /// replies until a full second passes with none. Replies go into cboRemoteIP as IP and name
        /// pairs, and those pairs are then copied into the unit tabs' Tag and Text. All TCP
        /// connections are closed first, because the slot numbers are assigned again.
        /// </summary>
        private void btnDiscover_Click(object sender, EventArgs e)
        {
            string returnData = "";
            int pos = 0;
            int pos1 = 0;

            Byte[] sendBytes = new Byte[100];
            CloseAllTCPConnections();
            cboRemoteIP.Items.Clear();
            cboRemoteIP.Items.Add("0.0.0.0");
            cboRemoteIP.Items.Add("NothingYet");
            for (int i = 0; i < 8; i++)
            {
                bUnitID[i].Text = "---";
                bUnitID[i].Tag = "---";
                bUnitID[i].BackColor = Color.Gray;
            }
            bUnitID[0].BackColor = col_NewYellow;
            UnitId = 0;

            // The request starts with the ASCII tag "YSDP" and a zero byte. Replies are recognised
            // by their first three letters, checked below.
            sendBytes[pos++] = Convert.ToByte('Y');
            sendBytes[pos++] = Convert.ToByte('S');
            sendBytes[pos++] = Convert.ToByte('D');
            sendBytes[pos++] = Convert.ToByte('P');
            sendBytes[pos++] = 0x00;
            // pos1 (index 5) is where the total length byte goes. It is filled in once the rest of
            // the packet has been written.
            pos1 = pos;
            sendBytes[pos++] = 0x00;
            sendBytes[pos++] = 0x00;
            // The byte after the two zeros gives the address length, 4 for IPv4.
            sendBytes[pos++] = 4;

            // txtMyIP must hold an address that IPAddress.Parse accepts. Only its first four bytes
            // are copied, to indexes 8 to 11.
            Byte[] myIPBytes = IPAddress.Parse(txtMyIP.Text).GetAddressBytes();
            sendBytes[pos++] = myIPBytes[0];
            sendBytes[pos++] = myIPBytes[1];
            sendBytes[pos++] = myIPBytes[2];
            sendBytes[pos++] = myIPBytes[3];

            // Twelve zero bytes pad the four address bytes out to a 16-byte field that ends at
            // index 23.
            for (int i = 4; i < 16; i++)
            {
                sendBytes[pos++] = 0;
            }

            // txtMacID must hold at least 12 hexadecimal digits with no separators, which is how
            // FetchMacId writes them. Each pair becomes one byte at indexes 24 to 29; shorter or
            // non-hex text throws from Substring or Convert.ToByte.
            string m = txtMacID.Text;
            sendBytes[pos++] = Convert.ToByte(m.Substring(0, 2), 16);
            sendBytes[pos++] = Convert.ToByte(m.Substring(2, 2), 16);
            sendBytes[pos++] = Convert.ToByte(m.Substring(4, 2), 16);
            sendBytes[pos++] = Convert.ToByte(m.Substring(6, 2), 16);
            sendBytes[pos++] = Convert.ToByte(m.Substring(8, 2), 16);
            sendBytes[pos++] = Convert.ToByte(m.Substring(10, 2), 16);

            // From here on the packet holds length-prefixed ASCII strings: a length byte, then
            // that many characters. This first string is 8 bytes long and ends at index 38.
            sendBytes[pos++] = 8;
            sendBytes[pos++] = Convert.ToByte('_');
            sendBytes[pos++] = Convert.ToByte('y');
            sendBytes[pos++] = Convert.ToByte('p');
            sendBytes[pos++] = Convert.ToByte('a');
            sendBytes[pos++] = Convert.ToByte('-');
            sendBytes[pos++] = Convert.ToByte('s');
            sendBytes[pos++] = Convert.ToByte('c');
            sendBytes[pos++] = Convert.ToByte('p');
            sendBytes[pos++] = 0x00;
            // 18 is the combined size of the three strings that follow, counting each one's length
            // byte: (1 + 4) + (1 + 7) + (1 + 4) = 18.
            sendBytes[pos++] = 18;
            sendBytes[pos++] = 4;
            sendBytes[pos++] = Convert.ToByte('N');
            sendBytes[pos++] = Convert.ToByte('E');
            sendBytes[pos++] = Convert.ToByte('V');
            sendBytes[pos++] = Convert.ToByte('E');
            sendBytes[pos++] = 7;
            sendBytes[pos++] = Convert.ToByte('C');
            sendBytes[pos++] = Convert.ToByte('o');
            sendBytes[pos++] = Convert.ToByte('n');
            sendBytes[pos++] = Convert.ToByte('t');
            sendBytes[pos++] = Convert.ToByte('r');
            sendBytes[pos++] = Convert.ToByte('o');
            sendBytes[pos++] = Convert.ToByte('l');
            sendBytes[pos++] = 4;
            sendBytes[pos++] = Convert.ToByte('Y');
            sendBytes[pos++] = Convert.ToByte('0');
            sendBytes[pos++] = Convert.ToByte('0');
            sendBytes[pos++] = Convert.ToByte('0');

            // Length of everything after the length byte. pos ends at 59, so the value is 59 − 5 −
            // 1 = 53.
            sendBytes[pos1] = (Byte)(pos - pos1 - 1);
            // A trailing zero is written at index 59 but not sent, because Send below uses pos as
            // the byte count.
            sendBytes[pos] = 0x00;

            // The socket is bound to local port 54330, which is also the destination port.
            // Requests leave from this port and replies are read on it.
            UdpClient receiver = new UdpClient(54330);
            receiver.EnableBroadcast = true;
            // The RMP8_DISCOVERY_ADDRESS environment variable can override the multicast group;
            // otherwise the built-in group is used.
            IPAddress multicastaddress = System.Net.IPAddress.Parse(Environment.GetEnvironmentVariable("RMP8_DISCOVERY_ADDRESS") ?? "239.192.0.64");
            IPEndPoint groupEP = new IPEndPoint(multicastaddress, 54330);
            // With a 1-second receive timeout, Receive throws once the network has been quiet for
            // a second. That is how the reply loop below ends.
            receiver.Client.ReceiveTimeout = 1000; //Timeout, Keep reading until timeout.

            {
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
                AddText("Sending Existence Request");
                Socket socket = receiver.Client;
                    
                socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, 1);

                // The request goes out once on each adapter that is up, supports multicast, has
                // IPv4, is not loopback and lists multicast addresses. Setting MulticastInterface
                // before each Send picks the outgoing adapter, and that option needs the interface
                // index in network byte order.
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in adapters)
                {
                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties(); //IP Configuration 
                    if (adapterProperties.MulticastAddresses.Any())
                    {
                        if (adapter.SupportsMulticast                                // Interface supports multicast
                              && OperationalStatus.Up == adapter.OperationalStatus          // Operational        
                              && adapter.GetIPProperties().GetIPv4Properties() != null      // Is IPv4 enabled
                              && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback) // Not a loopback
                        {
                            //Prepare to send    
                            socket.SetSocketOption(SocketOptionLevel.IP,                  // Set the interface
                                                    SocketOptionName.MulticastInterface,
                                                    IPAddress.HostToNetworkOrder(               // Need the index in big-endian byte order
                                                          adapter.GetIPProperties().GetIPv4Properties().Index));

                            //group is the Multicast Group, adapter is the network interface device Index
                            receiver.Send(sendBytes, pos, groupEP);//Send the packet to the Multicast Address; Remote port remains constant.
                        }
                    }
                }
                Byte[] receivedBytes;

                try
                {
                    // The first reply is handled apart from the rest because it clears the
                    // placeholders and resets the controls.
                    receivedBytes = receiver.Receive(ref remoteEP);
                    returnData = Encoding.ASCII.GetString(receivedBytes);
                    AddText("Response Received from UDP: " + returnData);
                    // A reply counts only if it starts with "YSD". Bytes 8 to 11 are joined with
                    // dots to form the unit's IPv4 text. Byte 57 gives the name length and the
                    // name starts at byte 58; for example, byte 57 = 4 takes characters 58 to 61.
                    if (receivedBytes[0] == (Byte)'Y' && receivedBytes[1] == (Byte)'S' && receivedBytes[2] == (Byte)'D')
                    {
                        cboRemoteIP.Items.Clear();
                        cboRemoteIP.Items.Add(receivedBytes[8].ToString() + '.' + receivedBytes[9].ToString() + '.' + receivedBytes[10].ToString() + '.' + receivedBytes[11].ToString());
                        if (receivedBytes[57] != 0)
                        {
                            string strUnit = "";
                            for (int i = 0; i < receivedBytes[57]; i++)
                            {
                                strUnit += returnData[58 + i];
                            }
                            cboRemoteIP.Items.Add(strUnit);
                        }
                        else
                        {
                            cboRemoteIP.Items.Add("No Name");
                        }
                        cboRemoteIP.SelectedIndex = 0;
                        // InitControls resets every channel control, marks all slots disconnected
                        // and selects unit 0 before any further replies are added.
                        InitControls();
                    }
                    // Loops until Receive times out. Each valid reply appends another IP and name
                    // pair, so item 2n is a unit's IP and item 2n + 1 is its name.
                    while (true)
                    {
                        receivedBytes = receiver.Receive(ref remoteEP);
                        returnData = Encoding.ASCII.GetString(receivedBytes);
                        AddText("Response Received from UDP: " + returnData);
                        if (receivedBytes[0] == (Byte)'Y' && receivedBytes[1] == (Byte)'S' && receivedBytes[2] == (Byte)'D')
                        {
                            UnitId = 0;
                            cboRemoteIP.Items.Add(receivedBytes[8].ToString() + '.' + receivedBytes[9].ToString() + '.' + receivedBytes[10].ToString() + '.' + receivedBytes[11].ToString());
                            if (receivedBytes[57] != 0)
                            {
                                string strUnit = "";
                                for (int i = 0; i < receivedBytes[57]; i++)
                                {
                                    strUnit += returnData[58 + i];
                                }
                                cboRemoteIP.Items.Add(strUnit);
                            }
                            else
                            {
                                cboRemoteIP.Items.Add("No Name");
                            }
                        }
                    }
                }
                catch
                {
                    // Every exit from the loop lands here, including the normal timeout. "Response
                    // TimeOut" is logged only when no valid first reply replaced the placeholders.
                    returnData = null;
                    if (cboRemoteIP.Items[0].ToString() == "0.0.0.0")
                    {
                        AddText("Response TimeOut");
                    }
                }
            }
            receiver.Close();
            int len = (cboRemoteIP.Items.Count)/2;
            if (cboRemoteIP.Items[0].ToString() != "0.0.0.0")
            {
                for (int i = 0; i < len; i++)
                {
                    bUnitID[i].Tag = cboRemoteIP.Items[i + i].ToString();
                    bUnitID[i].Text = cboRemoteIP.Items[i + i + 1].ToString();
                }
            }
        }
        private string GetMyIP()
        {
            IPHostEntry host;
            string localIP = "0.0.0.0";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    localIP = ip.ToString();
                }
            }
            txtMyIP.Text = localIP;
            return localIP;
        }
        /// <summary>
        /// Shows and returns the physical address of the first interface that is up, as hex digits
        /// with no separators. If no interface is up, the result is an empty string.
        /// </summary>
        public string FetchMacId()
        {
            string macAddresses = "";

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }
            txtMacID.Text = macAddresses;
            return macAddresses;
        }

        /// <summary>
        /// Handles every knob value change. It limits movement to one step from Tag and copies the
        /// value into the gain text box. Unless DontUpdate is set, it also sends the gain to the
        /// selected unit and stores it in ChannelGain. Example: with Tag 10, a drag to 25 leaves
        /// the knob at 11.
        /// </summary>
        private void knob_ValueChanged(object Sender)
        {
            KnobControl.KnobControl kc = (KnobControl.KnobControl)Sender;
            int k = lGain.ToList().IndexOf(kc);
            // A difference of 1 or less is accepted as it is; anything larger is cut to one step
            // toward the new value. Setting Tag first, as other code does, makes the difference 0,
            // so a jump goes through.
            if (Math.Abs(((int)lGain[k].Tag) - lGain[k].Value) > 1)
            {
                if (lGain[k].Value > ((int)lGain[k].Tag))
                {
                    lGain[k].Value = ((int)lGain[k].Tag) + 1;
                }
                else
                {
                    lGain[k].Value = ((int)lGain[k].Tag) - 1;
                }
            }
            lGain[k].Tag = lGain[k].Value;
            lGainText[k].Text = lGain[k].Value.ToString();
            // When DontUpdate is set, the change came from code loading unit state, so nothing is
            // sent and ChannelGain is left to the caller.
            if (DontUpdate == false)
            {
                SendToRMP(cGAIN, k, lGain[k].Value);
                ChannelGain[UnitId, k] = lGain[k].Value;
            }
            // Cleared every time, so the flag covers exactly one pass. LoadControlsFromUnitArrays
            // and ParseReceivedLine wait for this to happen.
            DontUpdate = false;
        }
        /// <summary>
        /// Sends a numeric set command for one channel to the selected unit. Nothing is sent or
        /// logged when that unit is not connected or has no stream. A write error is logged and
        /// swallowed, so the local control and array still show the new value.
        /// </summary>
        private void SendToRMP(int Param, int Channel, int Val)
        {
            if (ConnectedState[UnitId] == 1)
            {
                // Example: SendToRMP(cGAIN, 2, 35) builds "set IO:Current/InCh/HAGain 2 0 35"
                // followed by a line feed. The fourth field is always 0.
                string s1 = strSet + " " + ParameterNames[Param] + " " + Channel.ToString() + " " + 0.ToString() + " " + Val.ToString() + strEnding;

                if (stm[UnitId] != null)
                {
                    AddText("Sending : " + s1);
                    ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                    byte[] byteSend = asciiEncoding.GetBytes(s1);
                    try
                    {
                        stm[UnitId].Write(byteSend, 0, byteSend.Length);
                    }
                    catch
                    {
                        AddText("Stream Write Failed!");
                    }
                }
            }
        }
        /// <summary>
        /// Text overload, used for channel names. Val is inserted as it is, and ParseReceivedLine
        /// splits on spaces, commas and tabs; txtChannelName_KeyDown replaces spaces before calling
        /// this.
        /// </summary>
        private void SendToRMP(int Param, int Channel, string Val)
        {
            if (ConnectedState[UnitId] == 1)
            {
                string s = strSet + " " + ParameterNames[Param] + " " + Channel.ToString() + " " + 0.ToString() + " " + Val + strEnding;
                if (stm[UnitId] != null)
                {
                    AddText("Sending : " + s);
                    ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                    byte[] byteSend = asciiEncoding.GetBytes(s);
                    try
                    {
                        stm[UnitId].Write(byteSend, 0, byteSend.Length);
                    }
                    catch
                    {
                        AddText("Stream Write Failed!");
                    }
                }
            }
        }
        /// <summary>
        /// Applies a typed gain when Enter is pressed. The text is checked and clamped, then the
        /// knob is moved, which raises ValueChanged and sends the value. Example: with Line on,
        /// typing 45 becomes 30; typing "abc" restores the knob's current value.
        /// </summary>
        private void txtGain__KeyDown(object sender, KeyEventArgs e)
        {
            TextBox TB = (TextBox)sender;
            int k = lGainText.ToList().IndexOf(TB);
            // The upper limit follows the Line button: 60 normally, 30 when the button is green.
            int f1 = 60;
            if (bLine[k].BackColor == Color.Green) f1 = 30;
            if (e.KeyCode == Keys.Enter)
            {
                // Empty or non-numeric input reverts to the knob's current value before the range
                // checks.
                if (TB.Text == "") TB.Text = lGain[k].Value.ToString();
                if (!IsNumeric(TB.Text)) TB.Text = lGain[k].Value.ToString();
                // Checked by IsNumeric first, so the text parses as a number. Decimal input such
                // as "12.5" is rounded to a whole dB here.
                if (Convert.ToDouble(TB.Text) > f1)
                    TB.Text = f1.ToString();
                if (Convert.ToDouble(TB.Text) < 0)
                    TB.Text = "0";
                TB.Text = String.Format("{0:0}", Convert.ToDouble(TB.Text));
                // Tag is set to the target first, so knob_ValueChanged accepts the jump in one
                // step instead of moving by one.
                lGain[k].Tag = Convert.ToInt32(TB.Text);
                // Removes the highlight that knob_Click may have left on any of the eight knobs.
                for (int u = 0; u < 8; u++)
                    lGain[u].knobBackColor = col_NewKnobColor;
                lGain[k].Value = Convert.ToInt32(TB.Text);
            }
        }
        /// <summary>
        /// Commits an edited channel name on Enter. An empty name reverts to the stored one and
        /// spaces become underscores; the name is then stored for the selected unit, sent, and
        /// locked again.
        /// </summary>
        private void txtChannelName_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox TB = (TextBox)sender;
            int k = txtChannel.ToList().IndexOf(TB);
            if (e.KeyCode == Keys.Enter)
            {
                if (TB.Text == "") TB.Text = ChannelNames[UnitId, k];
                // Spaces would split the name into several words in the command line. When a name
                // comes back, ParseReceivedLine joins words[5] and words[6] with '_'.
                string n = TB.Text.Replace(" ", "_");
                TB.Text = n;
                ChannelNames[UnitId, k] = n;
                SendToRMP(cName, k, n);
                TB.ReadOnly = true;
            }
        }
        /// <summary>
        /// Leaving the box throws away unsaved edits by restoring the stored name. After a commit
        /// with Enter the stored name equals the text, so this changes nothing.
        /// </summary>
        private void txtChannelName_Leave(object sender, EventArgs e)
        {
            TextBox TB = (TextBox)sender;
            int k = txtChannel.ToList().IndexOf(TB);
            TB.Text = ChannelNames[UnitId, k];
            TB.ReadOnly = true;
        }
        /// <summary>
        /// Returns false for null and DateTime, and true for Int16, Int32, Int64, Decimal, Single,
        /// Double and Boolean values. Anything else is tested by whether its text form parses as a
        /// Double in the current culture.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            if (Expression == null || Expression is DateTime)
                return false;

            if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
                return true;

            try
            {
                if (Expression is string)
                    Double.Parse(Expression as string);
                else
                    Double.Parse(Expression.ToString());
                return true;
            }
            catch { } // just dismiss errors but return false
            return false;
        }
        /// <summary>
        /// Opens a TCP connection to the selected unit if it is not connected and has an IP from
        /// discovery. BeginConnect runs ConnectCallback on a pool thread, and this handler blocks
        /// the UI for up to 2 seconds waiting for it. A failure logged by ConnectCallback is passed
        /// to the UI thread with Invoke, so it shows only after this wait ends.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            {
                // Tag is still "---" for a slot that Discover did not fill.
                if (ConnectedState[UnitId] == 0 && bUnitID[UnitId].Tag != "---")
                {
                    try
                    {
                        clientSocket[UnitId] = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The keep-alive setting from the imported extension namespace is applied
                        // before connecting.
                        clientSocket[UnitId].SetKeepAlive(2000, 10);

                        // The unit's IP comes from the tab's Tag, set by Discover. The port is
                        // fixed.
                        IPEndPoint serverEP = new IPEndPoint(IPAddress.Parse(bUnitID[UnitId].Tag.ToString()), 49280); // server IP on User Interface

                        // Reset comes before BeginConnect, so that a callback that finishes very
                        // quickly still signals the wait below.
                        connectDone.Reset();
                        clientSocket[UnitId].BeginConnect(serverEP, new AsyncCallback(ConnectCallback), clientSocket[UnitId]);
                        // True only if ConnectCallback reached its Set within 2 seconds. If the
                        // callback completes later, it still marks the slot connected, but this
                        // handler has already logged the timeout and left the tab colour
                        // unchanged.
                        Boolean success = connectDone.WaitOne(TimeSpan.FromSeconds(2));
                        if (success)
                        {
                            AddText("Connect successful");
                            bUnitID[UnitId].BackColor = col_NewGreen;
                        }
                        else AddText("Connect Timeout");
                    }
                    catch (SocketException ex)
                    {
                        AddText("TCP Connect Socket Error " + ex.Message);
                    }
                    catch (ObjectDisposedException ie)
                    {
                        AddText("TCP Connect Error " + ie.Message);
                    }
                }
                else
                {
                    // The unit is already connected or the slot is empty: nothing is sent, and the
                    // Connect button is just shown grey.
                    btnConnect.BackColor = Color.Gray;
                }
            }
        }
        /// <summary>
        /// Pad toggle, where grey means off. The click switches the colour, sends 1 or 0 for this
        /// channel to the selected unit and records the value in ChannelPad. The 48V, HPF, Pol, GC
        /// and Line handlers follow the same pattern.
        /// </summary>
        private void btnPadon_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = bPad.ToList().IndexOf(C1);
            int f1 = 0;
            // State is read from the colour, so any colour other than grey counts as on.
            if (bPad[cc].BackColor == Color.Gray)
            {
                bPad[cc].BackColor = Color.Green;
                f1 = 1;
            }
            else
            {
                bPad[cc].BackColor = Color.Gray;
                f1 = 0;
            }
            SendToRMP(cPad, cc, f1);
            ChannelPad[UnitId, cc] = f1;
        }
        private void btn48Von_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = b48V.ToList().IndexOf(C1);
            int f1 = 0;
            if (b48V[cc].BackColor == Color.Gray)
            {
                b48V[cc].BackColor = Color.Green;
                f1 = 1;
            }
            else
            {
                b48V[cc].BackColor = Color.Gray;
                f1 = 0;
            }
            SendToRMP(c48VON, cc, f1);
            Channel48Von[UnitId ,cc] = f1;
        }
        /// <summary>
        /// Selects a unit tab. UnitId changes first, so the reload below and all later sends use
        /// the new unit. Colours: selected and connected is green, selected only is yellow, other
        /// connected units are dark green, and the rest are grey.
        /// </summary>
        private void btnTab_on_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int u = bUnitID.ToList().IndexOf(C1);
            UnitId = u;
            for (int i = 0; i < 8; i++)
            {
                if (i == u)
                {
                    if (ConnectedState[i] == 1)
                    {
                        bUnitID[i].BackColor = col_NewGreen;
                    }
                    else
                    {
                        bUnitID[i].BackColor = col_NewYellow;
                    }
                }
                else
                {
                    if (ConnectedState[i] == 1)
                    {
                        bUnitID[i].BackColor = col_NewDkGreen;
                    }
                    else
                    {
                        bUnitID[i].BackColor = Color.Gray;
                    }
                }
            }
            // Refills the channel controls, panel lock and identify buttons from the stored arrays
            // for the new unit.
            LoadControlsFromUnitArrays();
        }
        private void btnHPF_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = bHPF.ToList().IndexOf(C1);
            int f1 = 0;
            if (bHPF[cc].BackColor == Color.Gray)
            {
                bHPF[cc].BackColor = Color.Green;
                f1 = 1;
            }
            else
            {
                bHPF[cc].BackColor = Color.Gray;
                f1 = 0;
            }
            SendToRMP(cHPF, cc, f1);
            ChannelHPF[UnitId, cc] = f1;
        }
        /// <summary>
        /// Polarity uses coral for on, as ParseReceivedLine and LoadControlsFromUnitArrays do.
        /// </summary>
        private void btnPol_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = bPol.ToList().IndexOf(C1);
            int f1 = 0;
            if (bPol[cc].BackColor == Color.Gray)
            {
                bPol[cc].BackColor = Color.Coral;
                f1 = 1;
            }
            else
            {
                bPol[cc].BackColor = Color.Gray;
                f1 = 0;
            }
            SendToRMP(cPol, cc, f1);
            ChannelPol[UnitId, cc] = f1;
        }
        /// <summary>
        /// Gain compensation toggle. Turning it on copies the current gain text into the GC value
        /// box; turning it off shows "--". The shown value is stored in ChannelGCValue, so it is
        /// kept across a tab switch.
        /// </summary>
        private void btnGC_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = bGC.ToList().IndexOf(C1);
            int f1 = 0;
            if (bGC[cc].BackColor == Color.Gray)
            {
                bGC[cc].BackColor = Color.Aquamarine;
                lGCText[cc].Text = lGainText[cc].Text;
                f1 = 1;
            }
            else
            {
                bGC[cc].BackColor = Color.Gray;
                lGCText[cc].Text = "--";
                f1 = 0;
            }
            SendToRMP(cGC, cc, f1);
            ChannelGC[UnitId, cc] = f1;
            ChannelGCValue[UnitId, cc] = lGCText[cc].Text;
        }
        /// <summary>
        /// Line toggle. Turning it on lowers the knob range to 30 and, if the gain is above 30,
        /// moves the knob to 30 with DontUpdate set so that change is not sent. Turning it off
        /// restores the range to 60 without changing the gain.
        /// </summary>
        private void btnLine_Click(object sender, EventArgs e)
        {
            Button C1 = (Button)sender;
            int cc = bLine.ToList().IndexOf(C1);
            int f1 = 0;
            if (bLine[cc].BackColor == Color.Gray)
            {
                bLine[cc].BackColor = Color.Green;
                lGain[cc].Maximum = 30;
                lGain[cc].MouseWheelBarPartitions = 30;
                if (lGain[cc].Value > 30)
                {
                    // Setting Tag before Value lets the knob jump straight to 30. Example: a gain
                    // of 45 becomes 30 in one step.
                    DontUpdate = true;
                    lGain[cc].Tag = 30;
                    lGain[cc].Value = 30;
                }
                f1 = 1;
            }
            else
            {
                bLine[cc].BackColor = Color.Gray;
                lGain[cc].Maximum = 60;
                lGain[cc].MouseWheelBarPartitions = 60;
                f1 = 0;
            }
            SendToRMP(cLine, cc, f1);
            ChannelLine[UnitId, cc] = f1;
        }
        /// <summary>
        /// Asks the selected unit for every setting this window stores: all eight channels for each
        /// parameter in turn, then the panel lock. The unit answers with "OK get" lines, which
        /// ParseReceivedLine applies. A write error is logged, and the remaining requests are still
        /// tried.
        /// </summary>
        private void ParameterRecall()
        {
            if (bUnitID[UnitId].Tag == "---") return;
            if (stm[UnitId] == null)
            {
                AddText("Must Connect before Recall");
                return;
            }
            string s;
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] byteSend;
            for (int i = 0; i < 8; i++)
            {
                // Example: i = 2 builds "get IO:Current/InCh/HAGain 2 0" followed by a line feed.
                s = "get " + ParameterNames[cGAIN] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch
                {
                    AddText("Stream Write Failed!");
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[c48VON] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch
                {
                    AddText("Stream Write Failed!");
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cHPF] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cPad] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cPol] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cGC] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            // The compensated gain value is requested only for channels whose GC button is shown
            // on. A GC-on reply also triggers its own value request in ParseReceivedLine.
            for (int i = 0; i < 8; i++)
            {
                if (bGC[i].BackColor != Color.Gray)
                {
                    s = "get " + ParameterNames[cGCValue] + " " + i.ToString() + " 0" + strEnding;
                    byteSend = asciiEncoding.GetBytes(s);
                    try
                    {
                        stm[UnitId].Write(byteSend, 0, byteSend.Length);
                    }
                    catch (Exception ex)
                    {
                        AddText("Stream Write Failed!" + ex.StackTrace);
                    }
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cLine] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                s = "get " + ParameterNames[cName] + " " + i.ToString() + " 0" + strEnding;
                byteSend = asciiEncoding.GetBytes(s);
                try
                {
                    stm[UnitId].Write(byteSend, 0, byteSend.Length);
                }
                catch (Exception ex)
                {
                    AddText("Stream Write Failed!" + ex.StackTrace);
                }
            }
            // Panel lock is a device setting, so the channel and the fourth field are both 0.
            s = "get " + strFPLock + " 0 0" + strEnding;
            byteSend = asciiEncoding.GetBytes(s);
            try
            {
                stm[UnitId].Write(byteSend, 0, byteSend.Length);
            }
            catch (Exception ex)
            {
                AddText("Stream Write Failed!" + ex.StackTrace);
            }
        }
        private void bRecall_Click(object sender, EventArgs e)
        {
            ParameterRecall();
        }
        /// <summary>
        /// Socket read callback, run on a pool thread for one unit's connection. It decodes the
        /// bytes as ASCII and logs them. It then passes them to ParseReceivedLine with the unit
        /// kept in state rather than the selected UnitId, so units on other tabs keep their arrays
        /// current. Finally it clears the buffer and starts the next read; a zero-byte read means
        /// the peer closed the connection, and no further read is started.
        /// </summary>
        private void ReceiveCallback(IAsyncResult AR)
        { try { 
            StateObject state = (StateObject)AR.AsyncState;
            Socket client = state.workSocket;

            int bytesRead = client.EndReceive(AR);
            if (bytesRead == 0)
            {
                return;
            }
            receiveDone.Set();
            // The whole buffer is decoded and then cut to bytesRead, so only the bytes of this
            // read are parsed.
            string s = Encoding.ASCII.GetString(state.buffer);
            s = s.Substring(0, bytesRead);
            AddText_far("Server says: " + s);
            ParseReceivedLine(s, state.workUnit);
            Array.Clear(state.buffer, 0, state.buffer.Length);
            client.BeginReceive(state.buffer, 0, state.buffer.Length, 0, new AsyncCallback(ReceiveCallback), state);
} catch (SocketException ex) { AddText_far(ex.Message); }
  catch (ObjectDisposedException io) { AddText_far(io.Message); }
        }
        /// <summary>
        /// Completes the TCP connect on a pool thread. UnitId is read here, at completion, to
        /// choose the slot. The callback marks the slot connected, wraps the socket in a
        /// NetworkStream for writes and starts the read loop with a StateObject that remembers the
        /// slot.
        /// </summary>
        private void ConnectCallback(IAsyncResult AR)
        {
            try
            {
                Socket client = (Socket)AR.AsyncState;
                client.EndConnect(AR);
                ConnectedState[UnitId] = 1;
                StateObject state = new StateObject();
                // workUnit ties this connection's replies to its slot for as long as it lasts,
                // even after the user selects another tab.
                state.workUnit = UnitId;
                state.workSocket = client;
                clientSocket[UnitId] = client;
                state.strm = new NetworkStream(client);
                stm[UnitId] = state.strm;
                Array.Clear(state.buffer, 0, state.buffer.Length);
                client.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                // Signalled last, after the stream and read are in place. A successful wait in
                // btnConnect_Click therefore means the unit is ready to send to.
                connectDone.Set();
            }
            catch (SocketException ex)
            {
                ((Socket)AR.AsyncState).Close();
                // The socket is closed after a failed connect. The slot stays disconnected because
                // ConnectedState had not yet been set.
                AddText_far("ConnectCallback Socket Error : " + ex.Message);
            }
            catch (ObjectDisposedException io)
            {
                AddText_far("ConnectCallbackError : " + io.Message);
            }
        }
        /// <summary>
        /// Sends raw text asynchronously on the selected unit's socket; SendCallback completes the
        /// send.
        /// </summary>
        private void Send(string data)
        {
            byte[] byteData = Encoding.ASCII.GetBytes(data);
            try
            {
                clientSocket[UnitId].BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), clientSocket[UnitId]);
            }
            catch (Exception ex)
            {
                AddText(ex.Message);
            }
        }
        private void SendCallback(IAsyncResult AR)
        {
            try
            {
                clientSocket[UnitId].EndSend(AR);
            }
            catch (SocketException ex)
            {
                AddText_far(ex.Message);
            }
            catch (ObjectDisposedException io)
            {
                AddText_far(io.Message);
            }
        }

        /// <summary>
        /// Line feed. Through strEnding it ends every outgoing command, and ParseReceivedLine uses
        /// it to separate received lines.
        /// </summary>
        private string strLF = "\n";

        /// <summary>
        /// With strGet as the second word, this first word marks a reply to a get.
        /// ParseReceivedLine accepts that form and strNOTIFY followed by strSet.
        /// </summary>
        private string strOK = "OK";
        private string strNOTIFY = "NOTIFY";
        private string strSet = "set";
        private string strGet = "get";
        private string strCRLF = "\r\n\n\n";

        /// <summary>
        /// Set to strLF in the constructor before any command is built.
        /// </summary>
        private string strEnding;
        private string[] ParameterNames;

        /// <summary>
        /// Indexes into ParameterNames. Callers pass them to SendToRMP to name the parameter.
        /// </summary>
        private int cGAIN = 1;
        private int cHPF = 2;
        private int c48VON = 3;
        private int cPad = 4;
        private int cPol = 5;
        private int cGC = 6;
        private int cGCValue = 7;
        private int cIdentify = 8;
        private int cLine = 9;
        private int cName = 10;

        /// <summary>
        /// Parameter paths. Each one goes into the second field of outgoing commands and is matched
        /// against the third word of replies.
        /// </summary>
        private string str48Von = "IO:Current/InCh/48VOn";
        private string strGain = "IO:Current/InCh/HAGain";
        private string strHPF = "IO:Current/InCh/HPFOn";
        private string strPAD = "IO:Current/InCh/PadOn";
        private string strPOL = "IO:Current/InCh/PolOn";
        private string strGainComp = "IO:Current/InCh/GainCmpOn";
        private string strGainCompValue = "IO:Current/InCh/CmpGain";
        private string strChannelIdentify = "IO:Event/InCh/Identify";
        private string strLine = "IO:Current/InCh/Line";
        private string strFPLock = "IO:Event/Dev/FPLock";
        private string strChannelName = "IO:Current/InCh/ChnName";

        /// <summary>
        /// Per-unit cache indexed [unit, channel], 8 by 8. The controls show one unit at a time,
        /// and these arrays hold all eight, so a tab switch can reload without asking the unit.
        /// Replies fill the row of the unit they came from, and clicks fill the selected unit's row
        /// with 0 or 1.
        /// </summary>
        private int[,] ChannelGain = new int[8, 8];
        private int[,] ChannelPad = new int[8, 8];
        private int[,] ChannelPol = new int[8, 8];
        private int[,] ChannelLine = new int[8, 8];
        private int[,] Channel48Von = new int[8, 8];
        private int[,] ChannelHPF = new int[8, 8];
        private int[,] ChannelGC = new int[8, 8];
        private string[,] ChannelGCValue = new string[8, 8];
        /// <summary>
        /// Panel lock state per unit, as sent or received.
        /// </summary>
        private int[] UnitFPLock = new int[8];
        /// <summary>
        /// Identify state per unit: 0 for none, 1 to 8 for the identified channel plus 1, 256 for
        /// device identify.
        /// </summary>
        private int[] UnitIdentify = new int[8];

        private string[,] ChannelNames = new string[8, 8];

        /// <summary>
        /// Buttons keep their on/off state in BackColor, and handlers compare against these colours
        /// and the named ones. Changing a colour therefore means changing every comparison that
        /// uses it.
        /// </summary>
        Color col_NewGreen = Color.FromArgb(141, 194, 37);
        Color col_NewYellow = Color.FromArgb(249, 168, 25);
        Color col_NewRed = Color.FromArgb(240, 12, 35);
        Color col_NewBlack = Color.FromArgb(38, 38, 34);
        Color col_NewGrey = Color.FromArgb(51, 50, 47);
        Color col_NewActiveBtn = Color.FromArgb(77, 76, 71);
        Color col_NewInActiveBtn = Color.FromArgb(64, 63, 59);
        Color col_NewKnobColor = Color.FromArgb(96, 96, 96);
        Color col_NewDkGreen = Color.FromArgb(70, 97, 19);
        /// <summary>
        /// Runs AddText on the UI thread for code on socket threads. Invoke blocks the caller until
        /// the UI thread has added the entry.
        /// </summary>
        private void AddText_far(String texttoprint)
        {
            this.Invoke(new System.Action(() => AddText(texttoprint)));
        }
        /// <summary>
        /// Toggles device identify on the selected unit. Turning it on first sends identify-off for
        /// any green channel, so channel and device identify are not active together. The command
        /// is written straight to the stream without the connection check that SendToRMP makes;
        /// with no stream the write throws, and the catch logs the failure.
        /// </summary>
        private void btnIdentify_Click(object sender, EventArgs e)
        {
            string s = null;
            if (btnIdentify.BackColor == Color.Gray)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (txtChannel[i].BackColor == Color.Green)
                    {
                        SendToRMP(cIdentify, i, 0);
                    }
                    txtChannel[i].BackColor = col_NewInActiveBtn;
                }
                // 256 marks device-level identify. LoadControlsFromUnitArrays treats any value
                // above 8 as "device identify on" and values 1 to 8 as a channel index plus 1.
                UnitIdentify[UnitId] = 256;
                btnIdentify.BackColor = Color.SpringGreen;
                // Device identify uses 0 for both the channel and the fourth field. The last field
                // is 1 for on and 0 for off.
                s = "set " + "IO:Event/Dev/Identify 0 0 1" + strEnding;
                AddText("Sending: " + s);
            }
            else
            {
                UnitIdentify[UnitId] = 0;
                btnIdentify.BackColor = Color.Gray;
                s = "set " + "IO:Event/Dev/Identify 0 0 0" + strEnding;
                AddText("Sending: " + s);
            }
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] byteSend = asciiEncoding.GetBytes(s);
            try
            {
                stm[UnitId].Write(byteSend, 0, byteSend.Length);
            }
            catch
            {
                AddText("Stream Write Failed!");
            }
        }
        /// <summary>
        /// Splits received text into lines and applies each valid reply or notification. Values are
        /// stored in the per-unit arrays for StreamID. Controls change only when StreamID is the
        /// selected unit, and then through Invoke, because this runs on a socket thread.
        /// </summary>
        private void ParseReceivedLine(string Input, int StreamID)
        {
            int f = 0;
            // Bytes from a socket read can end in the middle of a line. The unfinished tail is
            // therefore kept in the unit's own ReceivedString and put in front of the next chunk.
            // Only whole lines ending in strLF are handled here.
            ReceivedString[StreamID] += Input;
            string a1 = ReceivedString[StreamID];
            // An empty line (a line feed at position 0) is taken too, and skipped below as too
            // short.
            while ((f = a1.IndexOf(strLF)) >= 0)
            {
                string a = a1.Substring(0, f + 1);
                a1 = a1.Substring(f + 1);
                AddText_far("Processing : " + a);
                // Accepts the line only if its first strEnding is its last character.
                if ((a.IndexOf(strEnding) + 1) == a.Length)
                {
                    string llin = a;
                    // Drops the trailing line feed before splitting.
                    llin = llin.Substring(0, llin.Length - 1);
                    // Spaces, commas and tabs all separate words. Example: "NOTIFY set
                    // IO:Current/InCh/HAGain 3 0 42" gives six words: channel 3, value 42.
                    char[] delimiters = { ' ', ',', '\t' };
                    String[] words = llin.Split(delimiters);
                    int channel;
                    // Lines with fewer than six words, or with a channel outside 0 to 7, are
                    // skipped. The same check applies to the panel lock line, which carries
                    // channel 0.
                    if (words.Length < 6 || !int.TryParse(words[3], out channel) || channel < 0 || channel >= ChannelGain.GetLength(1))
                    {
                        continue;
                    }
                    // Only replies to a get ("OK get") and changes reported by the unit ("NOTIFY
                    // set") are applied. Other lines are ignored.
                    if ((words[0] == strOK && words[1] == strGet) || words[0] == strNOTIFY && words[1] == strSet)
                    {
                        if (words[2] == str48Von)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                // The array row is written for the unit the line came from, even
                                // when another tab is selected.
                                Channel48Von[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { b48V[p].BackColor = Color.Gray; };
                                        // Invoke runs the colour change on the UI thread and waits
                                        // until it is done.
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { b48V[p].BackColor = Color.Green; };
                                        this.Invoke(Act1);
                                    }
                                }
                            }
                        }
                        // Gain: the knob is moved with Tag set first and DontUpdate set, so the
                        // new value is shown but not sent back. The delegate then pumps messages
                        // until knob_ValueChanged clears DontUpdate.
                        if (words[2] == strGain)
                        {

                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                ChannelGain[StreamID, p] = System.Convert.ToInt32(words[5]);
                                if (StreamID == UnitId)
                                {
                                    if (Act1 == null)
                                        Act1 = delegate
                                        {
                                            if (words[0] == strNOTIFY || (words[0] == strOK && words[1] == strGet))
                                            {
                                                DontUpdate = true;
                                                lGain[p].Tag = System.Convert.ToInt32(words[5]);
                                                lGain[p].Value = System.Convert.ToInt32(words[5]);
                                                while (DontUpdate)
                                                {
                                                    Application.DoEvents();
                                                }
                                            }
                                            else
                                            {
                                                DontUpdate = false;
                                                lGain[p].Tag = System.Convert.ToInt32(words[5]);
                                                lGain[p].Value = System.Convert.ToInt32(words[5]);
                                            }
                                        };
                                    this.Invoke(Act1);
                                }
                            }
                        }
                        if (words[2] == strHPF)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                ChannelHPF[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bHPF[p].BackColor = Color.Gray; };
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bHPF[p].BackColor = Color.Green; };
                                        this.Invoke(Act1);
                                    }
                                }
                            }
                        }
                        if (words[2] == strPAD)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                ChannelPad[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bPad[p].BackColor = Color.Gray; };
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bPad[p].BackColor = Color.Green; };
                                        this.Invoke(Act1);
                                    }
                                }
                            }
                        }
                        if (words[2] == strPOL)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                ChannelPol[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bPol[p].BackColor = Color.Gray; };
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bPol[p].BackColor = Color.Coral; };
                                        this.Invoke(Act1);
                                    }
                                }
                            }
                        }
                        // When GC is reported on for the selected unit, the compensated value is
                        // requested at once, and the reply that follows fills the value box.
                        if (words[2] == strGainComp)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                ChannelGC[StreamID,p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bGC[p].BackColor = Color.Gray; };
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bGC[p].BackColor = Color.Aquamarine; };
                                        this.Invoke(Act1);
                                        String s = "get " + ParameterNames[cGCValue] + " " + p.ToString() + " 0" + strEnding;
                                        ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                                        byte[] byteSend = asciiEncoding.GetBytes(s);
                                        try
                                        {
                                            stm[UnitId].Write(byteSend, 0, byteSend.Length);
                                        }
                                        catch (Exception ex)
                                        {
                                            AddText_far("Stream Write Failed!" + ex.StackTrace);
                                        }
                                    }
                                }
                            }
                        }
                        // The compensated value is kept as text, just as it arrived, and shown
                        // directly.
                        if (words[2] == strGainCompValue)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                ChannelGCValue[StreamID, p] = words[5];
                                if (StreamID == UnitId)
                                {
                                    if (Act1 == null)
                                        Act1 = delegate { lGCText[p].Text = words[5]; };
                                    this.Invoke(Act1);
                                }
                            }
                        }
                        // Line on lowers the knob range to 30; if the gain is above 30, it moves
                        // the knob to 30 without sending and stores 30 for this unit. Line off
                        // restores the range to 60.
                        if (words[2] == strLine)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int z = System.Convert.ToInt32(words[5]);
                                ChannelLine[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (z == 0)
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate { bLine[p].BackColor = Color.Gray; lGain[p].Maximum = 60; lGain[p].MouseWheelBarPartitions = 60; };
                                        this.Invoke(Act1);
                                    }
                                    else
                                    {
                                        if (Act1 == null)
                                            Act1 = delegate
                                            {
                                                bLine[p].BackColor = Color.Green; lGain[p].Maximum = 30; lGain[p].MouseWheelBarPartitions = 30;
                                                if (lGain[p].Value > 30)
                                                {
                                                    DontUpdate = true;
                                                    lGain[p].Tag = 30;
                                                    lGain[p].Value = 30;
                                                    ChannelGain[StreamID, p] = 30;
                                                }
                                            };
                                        this.Invoke(Act1);
                                    }
                                }
                            }
                        }
                        // Panel lock applies to the whole unit, not one channel. The channel word
                        // is used only by the range check above.
                        if (words[2] == strFPLock)
                        {
                            Action Act1 = null;
                            int z = System.Convert.ToInt32(words[5]);
                            UnitFPLock[StreamID] = z;
                            if (StreamID == UnitId)
                            {
                                if (z == 0)
                                {
                                    if (Act1 == null)
                                        Act1 = delegate { bFPLock.BackColor = Color.Gray; };
                                    this.Invoke(Act1);
                                }
                                else  {
                                    if (Act1 == null)
                                        Act1 = delegate { bFPLock.BackColor = Color.Green; };
                                    this.Invoke(Act1);
                                }
                            }
                        }
                        // A channel name can arrive as two words, which are joined with '_', the
                        // form txtChannelName_KeyDown sends. Example: the words "Kick" and "In"
                        // become "Kick_In". Words after words[6] are not used.
                        if (words[2] == strChannelName)
                        {
                            {
                                Action Act1 = null;
                                int p = System.Convert.ToInt32(words[3]);
                                int s = words.Length;
                                string z = words[5];
                                if (s > 6) z = z + '_' + words[6];
                                ChannelNames[StreamID, p] = z;
                                if (StreamID == UnitId)
                                {
                                    if (Act1 == null)
                                        Act1 = delegate { txtChannel[p].Text = z; };
                                    this.Invoke(Act1);
                                }
                            }
                        }
                    }
                }
            }
            // Whatever follows the last line feed is kept for the next call. This means a line
            // split across two reads is parsed once, after its second half arrives. Each unit has
            // its own buffer, so a partial line is finished only by the same unit's next read.
            ReceivedString[StreamID] = a1;
        }
        /// <summary>
        /// Returns the controls and connection state to their starting look after a new discovery.
        /// All toggles show off, gains are 0 and names are the defaults; every slot is marked
        /// disconnected and unit 0 is selected.
        /// </summary>
        private void InitControls()
        {
            btnIdentify.BackColor = Color.Gray;
            btnConnect.BackColor = Color.Gray;
            for (int i = 0; i < 8; i++)
            {
                b48V[i].BackColor = Color.Gray;
                // Setting the knob here raises ValueChanged. Sends are skipped because every unit
                // has just been marked disconnected. Tag is set first, so the knob goes to 0 in one
                // jump.
                lGain[i].Tag = 0;
                lGain[i].Value = 0;
                bHPF[i].BackColor = Color.Gray;
                bPad[i].BackColor = Color.Gray;
                bPol[i].BackColor = Color.Gray;
                bGC[i].BackColor = Color.Gray;
                lGCText[i].Text = "--";
                txtChannel[i].BackColor = col_NewInActiveBtn;
                txtChannel[i].Text = "Channel " + (i + 1).ToString();
                bUnitID[i].BackColor = Color.Gray;
                ConnectedState[i] = 0;
            }
            for (int k = 0; k < 8; k++)
            {
                for (int j = 0; j < 8; j++)
                {
                    ChannelNames[k, j] = "Channel " + (j + 1).ToString();
                }
            }
            UnitId = 0;
            bUnitID[UnitId].BackColor = col_NewYellow;
            CloseAllTCPConnections();
        }
        private void CloseAllTCPConnections()
        {

            for (int i = 0; i < 8; i++)
            {
                CloseSingleTCPConnection(i);
            }
        }
        /// <summary>
        /// Closes one slot's stream and socket if the slot is marked connected, ignoring any error
        /// while closing. The slot is marked disconnected in every case.
        /// </summary>
        private void CloseSingleTCPConnection(int WhichOne)
        {
            try
            {
                // Release the socket.
                if (ConnectedState[WhichOne] == 1)
                {
                    if (stm[WhichOne] != null)
                    {
                        stm[WhichOne].Dispose();
                        stm[WhichOne].Close();
                    }
                    if (clientSocket[WhichOne] != null)
                    {
                        // Shuts the socket down, then closes it to release its handle.
                        clientSocket[WhichOne].Shutdown(SocketShutdown.Both);
                        clientSocket[WhichOne].Close();
                        AddText("Client socket disconnected");
                    }
                }
            }
            catch (Exception)
            {
            }
            ConnectedState[WhichOne] = 0;
        }
        /// <summary>
        /// Sets every per-unit array to its starting value: off, gain 0, GC value "--" and default
        /// names. It then selects unit 0. The constructor calls it once, after BuildChannels.
        /// </summary>
        private void InitUnitArrays()
        {
            for (int k = 0; k < 8; k++)
            {
                for (int j = 0; j < 8; j++)
                {
                    ChannelGain[k, j] = 0;
                    ChannelPad[k, j] = 0;
                    ChannelPol[k, j] = 0;
                    ChannelLine[k, j] = 0;
                    Channel48Von[k, j] = 0;
                    ChannelHPF[k, j] = 0;
                    ChannelGC[k, j] = 0;
                    ChannelGCValue[k, j] = "--";
                    ChannelNames[k, j] = "Channel " + (j + 1).ToString();
                }
                UnitFPLock[k] = 0;
                UnitIdentify[k] = 0;
                ConnectedState[k] = 0;
            }
            UnitId = 0;
            bUnitID[UnitId].BackColor = col_NewYellow;
        }
        /// <summary>
        /// Copies the selected unit's stored settings onto the channel controls and the panel lock
        /// and identify buttons. For each channel, gain is set with DontUpdate on and the message
        /// loop is pumped until knob_ValueChanged clears the flag, so loading sends no gain changes
        /// to the unit.
        /// </summary>
        private void LoadControlsFromUnitArrays()
        {
            int s;
            for (int i = 0; i < 8; i++)
            {
                s = Channel48Von[UnitId, i];
                if (s == 0)
                {
                    b48V[i].BackColor = Color.Gray;
                }
                else
                {
                    b48V[i].BackColor = Color.Green;
                }

                s = ChannelPad[UnitId, i];
                if (s == 0)
                {
                    bPad[i].BackColor = Color.Gray;
                }
                else
                {
                    bPad[i].BackColor = Color.Green;
                }

                s = ChannelPol[UnitId, i];
                if (s == 0)
                {
                    bPol[i].BackColor = Color.Gray;
                }
                else
                {
                    bPol[i].BackColor = Color.Coral;
                }

                s = ChannelLine[UnitId, i];
                if (s == 0)
                {
                    bLine[i].BackColor = Color.Gray;
                    lGain[i].Maximum = 60;
                    lGain[i].MouseWheelBarPartitions = 60;
                }
                else
                {
                    bLine[i].BackColor = Color.Green;
                    lGain[i].Maximum = 30;
                    lGain[i].MouseWheelBarPartitions = 30;
                    if (lGain[i].Value > 30)
                    {
                        // Same clamp as btnLine_Click, but the stored gain is also set to 30, so
                        // the gain load further down uses 30.
                        DontUpdate = true;
                        lGain[i].Tag = 30;
                        lGain[i].Value = 30;
                        ChannelGain[UnitId, i] = 30;
                    }
                }

                s = ChannelHPF[UnitId, i];
                if (s == 0)
                {
                    bHPF[i].BackColor = Color.Gray;
                }
                else
                {
                    bHPF[i].BackColor = Color.Green;
                }

                s = ChannelGC[UnitId, i];
                if (s == 0)
                {
                    bGC[i].BackColor = Color.Gray;
                }
                else
                {
                    bGC[i].BackColor = Color.Aquamarine;
                }

                lGCText[i].Text = ChannelGCValue[UnitId, i];

                txtChannel[i].Text = ChannelNames[UnitId, i];

                s = ChannelGain[UnitId , i];
                DontUpdate = true;
                lGain[i].Tag = s;
                lGain[i].Value = s;
                // Waits for knob_ValueChanged to clear the flag before the next channel, so one
                // flag setting never covers two knob changes.
                while (DontUpdate)
                {
                    Application.DoEvents();
                }
            }
            if (UnitFPLock[UnitId] == 0)
            {
                bFPLock.BackColor = Color.Gray;
            }
            else
            {
                bFPLock.BackColor = Color.Green;
            }
            for (int i = 0; i < 8; i++)
            {
                txtChannel[i].BackColor = col_NewInActiveBtn;
            }
            btnIdentify.BackColor = Color.Gray;
            // Values above 8 mean device identify, set as 256 in btnIdentify_Click. Smaller
            // positive values are a channel index into txtChannel, plus 1.
            if (UnitIdentify[UnitId] > 8)
            {
                btnIdentify.BackColor = Color.SpringGreen;
            }
            else
                if (UnitIdentify[UnitId] > 0)
                {
                    txtChannel[UnitIdentify[UnitId] - 1].BackColor = Color.Green;
                }
            // A final pass clears knob highlights and syncs each Tag to its knob's value, ready
            // for the next drag.
            for (int i = 0; i < 8; i++)
            {
                lGain[i].knobBackColor = col_NewKnobColor;
                lGain[i].Tag = lGain[i].Value;
            }

        }
        private void cboRemoteIP_SelectedValueChanged(object sender, EventArgs e)
        {
            InitControls();
        }

        /// <summary>
        /// Shows the unit's name and IP in a tooltip over a discovered tab. Empty tabs hide the
        /// tooltip.
        /// </summary>
        private void btnTab_on_Hover(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            if (b.Tag != "---")
            {
                ToolTip1.Show("Full Name = " + b.Text +
                Environment.NewLine + "IP Address = " + b.Tag, b);
            }
            else
            {
                ToolTip1.Hide(b);
            }
        }
        /// <summary>
        /// Toggles the panel lock on the selected unit between green (1) and grey (0), stores the
        /// value in UnitFPLock and writes the command straight to the stream. Example: locking
        /// sends "set IO:Event/Dev/FPLock 0 0 1" followed by a line feed.
        /// </summary>
        private void bFPLock_Click(object sender, EventArgs e)
        {
            string s = null;
            if (bFPLock.BackColor == Color.Green)
            {
                bFPLock.BackColor = Color.Gray;
                s = "set " + strFPLock + " 0 0 0" + strEnding;
                UnitFPLock[UnitId] = 0;
            }
            else
            {
                bFPLock.BackColor = Color.Green;
                s = "set " + strFPLock + " 0 0 1" + strEnding;
                UnitFPLock[UnitId] = 1;
            }
            AddText("Sending: " + s);
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] byteSend = asciiEncoding.GetBytes(s);
            try
            {
                stm[UnitId].Write(byteSend, 0, byteSend.Length);
            }
            catch
            {
                AddText("Stream Write Failed!");
            }
        }

        /// <summary>
        /// The MAC field is read only when Discover builds its request, so leaving the field does
        /// nothing.
        /// </summary>
        private void txtMacID_Leave(object sender, EventArgs e)
        {
        }
    }
}
