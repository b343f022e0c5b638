/*
 * Runs the main window of a desktop client for a USB HID thickness gauge. It sends start, stop and
 * download commands, turns the gauge's 65-byte reports into grid rows and points on two charts,
 * and keeps running statistics and alarm limits. Reports arrive in Usb_OnDataRecieved, are
 * appended to RecieveBuffer under a lock, and are parsed on the dispatcher by UpdateUI according
 * to Mode, which the Start, Stop and Download buttons set. Readings move between μm, mm and mil
 * through ThansformtoSourceValue and ThansformtoDestinyValue, using the unit index and limits kept
 * in set.txt by ReadHistory and WriteHistory. Data_Device is saved to and loaded from line-based
 * .ctg files and Excel sheets, and a tree lists the timestamped download folders, while the text
 * in Result doubles as the unsaved-data mark that open, download and close check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Data;
using System.Text;

using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;
using UsbLibrary;
using Visifire.Charts;
namespace ElmeNex
{
	
    public partial class MainWindow : Window
    {
		#region Variable
		/// <summary>
		/// Created in the constructor; OnSourceInitialized hands it the window handle, and WndProc
		/// passes every window message on to its ParseMessages.
		/// </summary>
		private UsbHidPort usb;
		/// <summary>
		/// Root of all stored data: set.txt and the timestamped download folders live under its
		/// Thickness_gauge2110 subfolder, which PaintTreeView creates when it is missing.
		/// </summary>
		private string PathStorage = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BRIBEVIK";
		/// <summary>
		/// Decides how incoming reports are treated. It starts at Init, the enum's first value, in
		/// which the receive handler stores nothing and UpdateUI does nothing; only the Start, Stop
		/// and Download handlers change it.
		/// </summary>
		public _Mode Mode = new _Mode();		
		/// <summary>
		/// dataSeries1 feeds the spline chart and dataSeries0 the column chart; every loader fills
		/// both with one point per Data_Device row, so the grid and both charts stay in step.
		/// </summary>
		private DataSeries dataSeries0, dataSeries1;
		/// <summary>
		/// Raw 65-byte reports in arrival order. It is also the lock object shared by the receive
		/// handler, UpdateUI and the button handlers that clear it.
		/// </summary>
		private List<byte> RecieveBuffer = new List<byte>();
		/// <summary>
		/// Rows bound to the grid. Values are held in the unit saved in set.txt, except while a
		/// download is being parsed, when they stay in μm until the last page has been written.
		/// </summary>
		private ObservableCollection<_Member> Data_Device = new ObservableCollection<_Member>();
                /// <summary>
                /// Full path of the .ctg file opened from the tree; empty means Save_Click asks for
                /// a file name instead of overwriting a file in place.
                /// </summary>
                string FilePath = "";
                /// <summary>
                /// Count of live readings since the last Start; SetValue uses it as the sample size
                /// and as one more than the ValueBuffer index of the newest sample.
                /// </summary>
                public int Num_RealMeasure = 0;
                /// <summary>
                /// Download watchdog, created anew by each Download_Click. It runs for the whole
                /// transfer, not per report, and UpdateUI stops it when the closing report is
                /// handled.
                /// </summary>
                private System.Windows.Threading.DispatcherTimer Timeout;
                /// <summary>
                /// Name of the timestamp folder most recently created by SaveFile; PaintTreeView
                /// expands the folder with this name and UpdateUI shows it in Result.
                /// </summary>
                string NewPath = "";
                /// <summary>
                /// Dialog for limits and unit, created on first use and reused afterwards; its
                /// event handlers are attached only at creation.
                /// </summary>
                private SetParameter SPara;
                /// <summary>
                /// Characters typed into the low or high limit box since the last reset, dots
                /// excluded, used to cap an entry at six characters. While empty, the next
                /// keystroke first clears the box.
                /// </summary>
                string SPLText = "";
                string SPHText = "";
                /// <summary>
                /// Becomes true once the unit list has been opened, so SPOK_Click takes
                /// SelectedIndex as the new unit only after SPCombo_DropDownOpened has refilled the
                /// list.
                /// </summary>
                bool SPComboHappen = false;
                /// <summary>
                /// Byte 6 of the latest download header seen by the receive handler;
                /// ProgressTask_Completed takes the progress maximum from it.
                /// </summary>
                private byte pMax = 0;
                /// <summary>
                /// Live readings in measured order, 10000 slots, allocated on the first reading
                /// after Start and dropped by ClearValue. The standard deviation is recomputed from
                /// every stored sample, so all of them must be kept.
                /// </summary>
                private float[] ValueBuffer;
                /// <summary>
                /// Headers of the tree node last selected and of its parent, set by Tvi_Selected.
                /// GetParent is empty for the root node, the root's name for a folder node and the
                /// folder's name for a file node.
                /// </summary>
                private string GetParent;
                private string GetItem;
                /// <summary>
                /// Dictionary name without the .xaml suffix, such as zh-cn or en-us; static so that
                /// the static UpdateLanguage can read it.
                /// </summary>
                public static string Lang { get; set; }
                public void ReadHistory(double[] array)
                {
                    if (File.Exists(PathStorage + "\\Thickness_gauge2110\\set.txt"))
                    {
                        using (StreamReader streamReader = new StreamReader(PathStorage + "\\Thickness_gauge2110\\set.txt"))
                        {
                            array[0] = Convert.ToDouble(streamReader.ReadLine());
                            array[1] = Convert.ToDouble(streamReader.ReadLine());
                            array[2] = Convert.ToDouble(streamReader.ReadLine());
                        }
                    }
                    else
                    {
                        array[0] = 100.0;
                        array[1] = 0.0;
                        array[2] = 1.0;
                    }
                }
                /// <summary>
                /// Overwrites set.txt with the three values in ReadHistory's order. The folder must
                /// already exist, which PaintTreeView ensures during Loaded; numbers are written
                /// and read back with the current culture's format.
                /// </summary>
                public void WriteHistory(double[] array)
                {
                    using (StreamWriter streamWriter = new StreamWriter(PathStorage + "\\Thickness_gauge2110\\set.txt"))
                    {
                        streamWriter.WriteLine(array[0]);
                        streamWriter.WriteLine(array[1]);
                        streamWriter.WriteLine(array[2]);
                        streamWriter.Flush();
                    }
                }
		#endregion		
		#region MainWindow
		public MainWindow()
        {
            // The saved language goes last among the merged dictionaries before the window is
            // built, so the grid headers' StaticResource lookups find its texts.
            GetLanguage();
            InitializeComponent();
            // The counts include this process itself, so a count above one means another copy is
            // already running.
            Process[] localAll = Process.GetProcesses();
            int people1 = localAll.Where(p => p.ProcessName.Equals("ElmeNex")).Count();
            int people2 = localAll.Where(p => p.ProcessName.Equals("ElmeNexCH")).Count();
            //判断本程序是否已经打开
            if (people1 > 1 || people2 > 1)
            {
                //如果已经打开就退出本程序
                App.Current.Shutdown();
                System.Windows.Forms.MessageBox.Show(FindResource("tip5") as string);
            }
            else
            {
                // Called before the port exists; it only sets the three buttons' enabled state and
                // images.
                Button_Disconnect();
                usb = new UsbHidPort();
                usb.OnDataRecieved += new DataRecievedEventHandler(Usb_OnDataRecieved);  //读取USB数据委托
                usb.OnDataSend += new System.EventHandler(Usb_OnDataSend);  //发送USB数据委托
                usb.OnDeviceArrived += new System.EventHandler(Usb_OnDeviceArrived);    //插入任意USB设备委托
                usb.OnDeviceRemoved += new System.EventHandler(Usb_OnDeviceRemoved);    //拔除任意USB设备委托
                usb.OnSpecifiedDeviceArrived += new System.EventHandler(Usb_OnSpecifiedDeviceArrived);  //插入指定USB设备委托
                usb.OnSpecifiedDeviceRemoved += new System.EventHandler(Usb_OnSpecifiedDeviceRemoved);  //拔除指定USB设备委托
                // Both IDs are parsed from hexadecimal text; Usb_OnSpecifiedDeviceArrived later
                // shows them again as four hex digits each.
                usb.VendorId = Int32.Parse("0483", NumberStyles.HexNumber);
                usb.ProductId = Int32.Parse("15FF", NumberStyles.HexNumber);
                // Loaded is hooked only when this copy keeps running. It fires after
                // OnSourceInitialized, so by then the port already has the window handle.
                this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            }
        }
		/// <summary>
		/// Finishes setup once the window exists: routes window messages to the port, asks it to
		/// look for a gauge that is already attached, prepares the data folder, tree, grid and both
		/// charts, and draws the saved limits. Closing is subscribed only here, so the unsaved-data
		/// question is asked only after Loaded has run.
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //指定窗口句柄，以指定Windows消息被送到该窗口
            //邦定WndProc的回调函数到指定窗口控制
            HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            // Every message the window receives now passes through WndProc to the port.
            source.AddHook(new HwndSourceHook(WndProc));

            //插入USB设备时，也可搜索指定USB设备
            usb.CheckDevicePresent();

            try
            {
                //创建存储路径
                if (!Directory.Exists(PathStorage))
                    Directory.CreateDirectory(PathStorage); //创建DIR  
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Also creates the Thickness_gauge2110 subfolder that WriteHistory writes set.txt
            // into.
            PaintTreeView(Document, PathStorage, "Thickness_gauge2110");
            Dgv.ItemsSource = Data_Device;
            dataSeries0 = new DataSeries();
            dataSeries1 = new DataSeries();
            _Chart.Series.Add(dataSeries1);
            _Column.Series.Add(dataSeries0);
            Title _Title = new Title();
            // The title text comes from the active language dictionary; the language menu handlers
            // rebuild the titles after switching.
            _Title.Text =(FindResource("tip0") as string);
            _Title.FontSize = 8;
            _Title.TextAlignment = TextAlignment.Left;
            _Title.Padding = new Thickness(0, 0, 0, 0);
            _Chart.Titles.Add(_Title);
            _Column.Titles.Add(_Title);

            // The saved upper and lower limits become horizontal trend lines on both charts, the
            // lower ones drawn black. They are in the saved unit, the same unit the readings are
            // shown in.
            double[] setArry = new double[3];
            ReadHistory(setArry);
            TrendLine _Up = new TrendLine();
            _Up.Value = setArry[0];
            _Up.LineThickness = 1;
            TrendLine _Low = new TrendLine();
            _Low.Value = setArry[1];
            _Low.LineThickness = 1;
            _Low.LineColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            _Chart.TrendLines.Add(_Up);
            _Chart.TrendLines.Add(_Low);
            TrendLine _Up1 = new TrendLine();
            TrendLine _Low1 = new TrendLine();
            _Up1.Value = setArry[0];
            _Up1.LineThickness = 1;
            _Low1.Value = setArry[1];
            _Low1.LineThickness = 1;
            _Low1.LineColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            _Column.TrendLines.Add(_Up1);
            _Column.TrendLines.Add(_Low1);
            // Decimal places per unit, as in ThansformtoDestinyValue: 4 for mm, 1 for μm, 3 for
            // mil. The index goes through GetName and Parse, so an index outside 0 to 2 yields a
            // null name and Parse throws.
            int round = 1;
            switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2])))
            {
                case _Unit.mm:
                    round = 4;
                    break;
                case _Unit.μm:
                    round = 1;
                    break;
                case _Unit.mil:
                    round = 3;
                    break;
                default:
                    break;
            }
            // With no set.txt the labels show 100 and 0 with unit μm.
            Dat_High.Content = (float)Math.Round(setArry[0], round);
            Dat_Low.Content = (float)Math.Round(setArry[1], round);
            Dat_Unit.Content = Enum.GetName(typeof(_Unit), (int)setArry[2]);
            Closing += MainWindow_Closing;
        }
		/// <summary>
		/// Ends the whole process with Environment.Exit once closing is allowed. When Result still
		/// holds the tip1 text that UpdateUI writes after a live reading, the user is asked first
		/// and Cancel keeps the window open; a null Result, meaning nothing was ever shown there,
		/// closes without asking.
		/// </summary>
		private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (Result.Content == null)
            {
                usb.Dispose();
                System.Environment.Exit(0);
                e.Cancel = false;
            }
            else if (Result.Content.ToString().Contains((FindResource("tip1")) as string))
            {
                if (MessageBox.Show((FindResource("tip4")) as string, "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                    e.Cancel = true;
                else
                {                    
                    System.Environment.Exit(0);
                    usb.Dispose();
                    e.Cancel = false;
                }
            }
            else
            {
                System.Environment.Exit(0);
                usb.Dispose();
                e.Cancel = false;
            }
        }
		/// <summary>
		/// Copies the WPF message fields into a Windows Forms Message because ParseMessages takes
		/// that type. It returns zero and leaves handled false, so WPF still processes every
		/// message as usual.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            System.Windows.Forms.Message m = new System.Windows.Forms.Message();

            m.HWnd = hwnd;
            m.Msg = msg;
            m.WParam = wParam;
            m.LParam = lParam;

            usb.ParseMessages(ref m);
            return IntPtr.Zero;
        }
        /// <summary>
        /// Registers the handle with the port as soon as the native window exists, which is before
        /// Loaded.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            //指定窗口句柄，以指定Windows消息被送到该窗口
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            usb.RegisterHandle(handle);
        }
		/// <summary>
		/// General device arrival and removal are subscribed but cause no action; only the
		/// Specified handlers below change the UI.
		/// </summary>
		private void Usb_OnDeviceRemoved(object sender, EventArgs e)
        {
            
        }
		private void Usb_OnDeviceArrived(object sender, EventArgs e)
        {
            
        }
		/// <summary>
		/// Shows the disconnected text and disables all three command buttons while no gauge is
		/// attached.
		/// </summary>
		private void Usb_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            string str = FindResource("string15") as string;
            State.Content = str;
            State_Info.Content = "";
            Button_Disconnect();            
        }
		/// <summary>
		/// Shows the connected text with both IDs in four hex digits, such as VID=0483, and enables
		/// Start and Download; Stop stays disabled until Start is pressed.
		/// </summary>
		private void Usb_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            string str = FindResource("string14") as string;
            State.Content = str;
            State_Info.Content = String.Format("VID={0:X4} PID={1:X4}", usb.VendorId, usb.ProductId);
            Button_Connect();
        }
		private void Usb_OnDataSend(object sender, System.EventArgs e)
        {
            
        }
		/// <summary>
		/// In Start and Stop mode it appends each report and queues one UpdateUI per report. In
		/// Download mode reports are only collected: a download header (bytes 1 to 4 matching the
		/// header pattern with 0x21) also queues a progress step and stores byte 6 in pMax.
		/// UpdateUI is then queued once, by a report whose bytes 1 to 3 are all 0xff, and that
		/// report is not itself added to the buffer.
		/// </summary>
		private void Usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            // The lock covers the whole switch, so UpdateUI never reads a report that is only half
            // appended.
            lock (RecieveBuffer)
            switch (Mode)
            {
                case _Mode.Start:
                    RecieveBuffer.AddRange(args.data);
                    break;
                case _Mode.Stop:
                    RecieveBuffer.AddRange(args.data);
                    break;
                case _Mode.Download:
                    // Every report except the all-0xff one is stored and returns here without
                    // queuing UpdateUI, so the whole transfer is parsed in one pass at the end.
                    if (!(args.data[1] == 0xff && args.data[2] == 0xff && args.data[3] == 0xff))
                    {
                        if (args.data[1] == 0xff && args.data[2] == 0x57 && args.data[3] == 0x4c && args.data[4] == 0x21)
                        {
                            // The queued action itself only sets the window's name; the work is
                            // done by the Completed handler, which runs on the dispatcher after
                            // the action.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                 ((MainWindow)Application.Current.MainWindow).Name = "Main")).Completed += new EventHandler(ProgressTask_Completed);
                            pMax = args.data[6];
                        }
                        RecieveBuffer.AddRange(args.data);
                        return;
                    }
                    break;
                // In Init mode nothing is stored, yet UpdateUI is still queued below and finds
                // nothing to do.
                default:
                    break;
            }
            // Reached for each report in Start and Stop mode, only for the closing all-0xff report
            // in Download mode, and in Init mode.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                ((MainWindow)Application.Current.MainWindow).Name = "Main")).Completed += new System.EventHandler(UpdateUI);
        }
        /// <summary>
        /// Advances the bar by one for each download header. The maximum is taken from pMax only
        /// while the bar still reads 0; UpdateUI and the watchdog set it back to 0 when a transfer
        /// ends.
        /// </summary>
        private void ProgressTask_Completed(object sender, System.EventArgs e)
        {
            if(Progress.Value == 0)
                Progress.Maximum = pMax;
            Progress.Value = (Progress.Value + 1);
        }
		/// <summary>
		/// Updates the statistics labels for one live reading that is already counted in
		/// Num_RealMeasure and already in the display unit. It shows the last value (SNG), its
		/// change from the previous one (Dif), running mean, population standard deviation,
		/// coefficient of variation in percent, maximum and minimum, each rounded to the unit's
		/// places. Intermediate results live only in the label texts and are parsed back on the
		/// next call, so every step starts from rounded figures. Example in μm: readings 10 then 12
		/// give Dif 2, Avg 11, Sdev 1 and CV 9.1.
		/// </summary>
		public void SetValue(float value, _Unit unit, _Basis basis)
        {
            int round = 1;
            switch (unit)
            {
                case _Unit.mm:
                    round = 4;
                    break;
                case _Unit.μm:
                    round = 1;
                    break;
                case _Unit.mil:
                    round = 3;
                    break;
                default:
                    break;
            }
            Dat_Num.Content = Num_RealMeasure;
            // The first reading seeds minimum, maximum and SNG with itself and the mean text with
            // 0.00, so the running mean below yields the reading itself and Dif yields 0.
            if (Num_RealMeasure == 1)
            {
                // Allocated anew on every first reading, which discards the samples of an earlier
                // run.
                ValueBuffer = new float[10000];
                Dat_Min.Content = (float)Math.Round(value, round);
                Dat_Max.Content = (float)Math.Round(value, round);
                Dat_Avg.Content = 0.ToString("F2");
                Dat_Dif.Content = 0.ToString("F2");
                Dat_SNG.Content = (float)Math.Round(value, round);
            }
            if (Num_RealMeasure > 0)
            {
                Dat_Basis.Content = basis;
                Dat_Unit.Content = unit;
                // Readings from the ten-thousandth on are counted and shown in Dat_Num but neither
                // stored nor added to the statistics, and the message appears for each of them.
                if (Num_RealMeasure >= 10000)
                {
                    System.Windows.Forms.MessageBox.Show(FindResource("tip3") as string);
                    return;
                }
                else
                    ValueBuffer[Num_RealMeasure - 1] = value;
                // Uses the previous SNG before the next statement replaces it, so these two
                // statements must stay in this order.
                Dat_Dif.Content = (float)Math.Round(value - double.Parse(Dat_SNG.Content.ToString()), round);
                Dat_SNG.Content = (float)Math.Round(value, round);
                // Running mean: new = (old × (n − 1) + value) / n. With n = 3, old mean 11 and
                // value 14: (22 + 14) / 3 = 12.
                Dat_Avg.Content = (float)Math.Round(((float.Parse(Dat_Avg.Content.ToString()) * (Num_RealMeasure - 1)) + value) / Num_RealMeasure, round);
                float buf;
                float sum = 0f;
                for (int i = 0; i < Num_RealMeasure; i++)
                {
                    // Squares each sample's deviation from the rounded mean; dividing by n below
                    // gives the population, not the sample, standard deviation.
                    buf = ValueBuffer[i] - float.Parse(Dat_Avg.Content.ToString());
                    sum = sum + buf * buf;
                }
                sum = sum / Num_RealMeasure;
                Dat_Sdev.Content = (float)Math.Round(Math.Sqrt(sum), round);
                // CV = Sdev / Avg × 100 in float arithmetic, so a mean of 0 gives infinity or NaN
                // rather than an exception.
                Dat_CV.Content = (float)Math.Round(float.Parse(Dat_Sdev.Content.ToString()) / float.Parse(Dat_Avg.Content.ToString()) * 100, round);
                float getValue = 0;
                // The previous maximum and minimum are parsed back from their labels, which hold
                // them in the same unit as value.
                getValue = float.Parse(Dat_Max.Content.ToString());
                if (value > getValue)
                    Dat_Max.Content = (float)Math.Round(value, round);
                getValue= float.Parse(Dat_Min.Content.ToString());
                if (value < getValue)
                    Dat_Min.Content = (float)Math.Round(value, round);          
            }
        }
		/// <summary>
		/// Resets the reading count and drops the sample buffer. The statistics labels are emptied
		/// except Dat_SNG, which shows 0.0; limits, unit and basis labels keep their text.
		/// </summary>
		public void ClearValue()
        {
            Num_RealMeasure = 0;
            Dat_Num.Content = Num_RealMeasure;
            Dat_Dif.Content = "";
            Dat_SNG.Content = "0.0";
            Dat_Min.Content = "";
            Dat_Max.Content = "";
            Dat_Avg.Content = "";
            Dat_Sdev.Content = "";
            Dat_CV.Content = "";
            ValueBuffer = null;
        }
        /// <summary>
        /// Converts a μm value to destinyUnit and rounds to that unit's places: mm divides by 1000
        /// and keeps 4 places, mil divides by 25.4 and keeps 3, μm is only rounded to 1 place.
        /// Example: 254 μm gives 0.254 mm or 10.000 mil.
        /// </summary>
        public float ThansformtoDestinyValue(_Unit destinyUnit, float value)
        {
            float buf= value;
            int round = 1;
            switch (destinyUnit)
            {
                case _Unit.mm:      
                    buf = value / 1000;                    
                    round = 4;
                    break;
                case _Unit.μm:
                    buf = value;
                    round = 1;
                    break;
                case _Unit.mil:
                    buf = value/25.4f;
                    round = 3;
                    break;
                default:
                    break;
            }
            return (float)Math.Round(buf, round);
        }      
        /// <summary>
        /// Inverse of ThansformtoDestinyValue: returns sourceUnit's value in μm, without rounding.
        /// Example: 0.254 mm gives 254, and 10 mil gives 254. Callers pair the two methods to move
        /// any value between units by way of μm.
        /// </summary>
        public float ThansformtoSourceValue( _Unit sourceUnit,float value)
        {
            float buf = value;
            switch (sourceUnit)
            {
                case _Unit.mm:
                    buf = value * 1000;
                    break;
                case _Unit.μm:
                    buf = value;
                    break;
                case _Unit.mil:
                    buf = value * 25.4f;
                    break;
                default:
                    break;
            }
            return buf;
        }
        /// <summary>
        /// Runs on the dispatcher through the Completed events queued by Usb_OnDataRecieved and
        /// consumes reports from the front of RecieveBuffer under its lock. In Start mode it takes
        /// one report and adds a reading when it is a measurement; in Stop mode it takes one report
        /// for a status tip; in Download mode it parses the whole transfer and saves each page as
        /// its own .ctg file.
        /// </summary>
        private void UpdateUI(object sender, System.EventArgs e)
        {
            _Member member = null;
            DataPoint dataPoint;
            DataPoint dataPoint2;
            byte[] inBuffer = new byte[65];
            int pagesum1 = 0;
            int pageCUR1 = 0;
            int pageCUR = 0;
            lock (RecieveBuffer)
            switch (Mode)
            {
                case _Mode.Start:
                    member = new _Member();
                    // Takes the oldest report; each queued call matches one appended report, and
                    // the code relies on at least 65 bytes being present.
                    inBuffer = RecieveBuffer.GetRange(0, 65).ToArray();
                    // A report with the common header in bytes 1 to 3 and 0x81 in byte 4 only
                    // changes the tip text.
                    if (inBuffer[1] == 0xff && inBuffer[2] == 0x57 && inBuffer[3] == 0x4c && inBuffer[4] == 0x81)
                        Tip.Content = (FindResource("string21") as string);
                    // Measurement report: bytes 6 and 7 hold the reading low byte first in tenths
                    // of a μm, and byte 8 the basis. Example: byte 6 = 0x2C and byte 7 = 0x01 give
                    // (256 + 44) / 10 = 30.0 μm.
                    if (inBuffer[1] == 0xff && inBuffer[2] == 0x57 && inBuffer[3] == 0x4c && inBuffer[4] == 0x00 && inBuffer[5] == 0x03)
                    {
                        member.NO = Data_Device.Count + 1;
                        // Time is when the report is parsed here, not a value sent by the gauge.
                        member.Time = DateTime.Now;
                        member.Value = (inBuffer[7] * 256 + inBuffer[6]) / 10f;
                        // Counted before SetValue runs, because SetValue needs n to include this
                        // reading.
                        Num_RealMeasure++;
                        double[] setArry = new double[3];
                        // The display unit is read from set.txt for every reading, so a unit
                        // changed in the dialog applies from the next reading on.
                        ReadHistory(setArry);                        
                        member.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                        member.Value = (ThansformtoDestinyValue(member.Unit, member.Value));                        
                        // Byte 8 equal to 1 marks nFe; every other value counts as Fe.
                        if (inBuffer[8] == 1)
                            member.Basis = _Basis.nFe;
                        else
                            member.Basis = _Basis.Fe;
                        // Grid row, both chart points and the statistics are all updated for the
                        // same reading, keeping Data_Device, the two series and ValueBuffer in
                        // step.
                        Data_Device.Add(member);
                        dataPoint = new DataPoint();
                        dataPoint2 = new DataPoint();
                        dataPoint.XValue = (double)member.NO;
                        dataPoint.YValue = (double)member.Value;
                        dataPoint2.XValue = (double)member.NO;
                        dataPoint2.YValue = (double)member.Value;
                        dataSeries0.RenderAs = RenderAs.Column;
                        dataSeries0.DataPoints.Add(dataPoint2);
                        dataSeries1.RenderAs = RenderAs.Spline;
                        dataSeries1.DataPoints.Add(dataPoint);
                        SetValue(member.Value, member.Unit, member.Basis);
                        Dgv.ScrollIntoView(member);
                        // Marks the data as unsaved: the tip1 text is what the close, open and
                        // download handlers search Result for. With a file opened from the tree,
                        // the text names that file as parent//item.ctg.
                        if (FilePath == "")
                            Result.Content = (FindResource("tip1") as string) + " " + "*.ctg";
                        else
                            Result.Content = (FindResource("tip1") as string) + " " + GetParent + "//" + GetItem + ".ctg";
                    }
                    // Only this report's 65 bytes are removed, so a report that arrived before this
                    // update ran is left for its own queued update.
                    RecieveBuffer.RemoveRange(0, 65);
                    break;
                case _Mode.Stop:
                    inBuffer = RecieveBuffer.GetRange(0, 65).ToArray();
                    // In Stop mode only a 0x81 report has a visible effect, a different tip; every
                    // report is still removed.
                    if (inBuffer[1] == 0xff && inBuffer[2] == 0x57 && inBuffer[3] == 0x4c && inBuffer[4] == 0x81)
                        Tip.Content = (FindResource("string22") as string);
                    RecieveBuffer.RemoveRange(0, 65);
                    break;
                case _Mode.Download:
                    // The closing report has arrived, so the watchdog must not fire while the
                    // transfer is being parsed.
                    Timeout.Stop();
                    // Shows how many bytes were collected for the transfer.
                    Percent.Content = (FindResource("string20") as string) + " " + RecieveBuffer.Count + " " + (FindResource("string19") as string);
                    inBuffer = RecieveBuffer.GetRange(0, 65).ToArray();
                    // First report: a header whose byte 6 is the number of pages. Without such a
                    // header pagesum1 stays 0 and the transfer counts as empty.
                    if (inBuffer[1] == 0xff && inBuffer[2] == 0x57 && inBuffer[3] == 0x4c && inBuffer[4] == 0x21)
                    {
                        pagesum1 = inBuffer[6];
                        RecieveBuffer.RemoveRange(0, 65);
                    }
                    // Empty transfer: discards the buffer, re-enables the window and Download,
                    // resets the bar and reports it with tip13.
                    if (pagesum1 == 0)
                    {
                        RecieveBuffer.Clear();
                        this.IsEnabled = true;
                        Download.IsEnabled = true;
                        Button_Download(Download.IsEnabled);     
                        Progress.Maximum=100;
                        Progress.Value = 0;
                        System.Windows.Forms.MessageBox.Show(FindResource("tip13") as string);
                        break;
                    }
                    // One pass per page. A page header gives the page number in byte 6, used for
                    // the file name G<number>, and the record count in byte 7. Each page starts
                    // from an empty grid and empty charts, so only the last page stays on screen.
                    while (pagesum1 > 0)
                    {
                        inBuffer = RecieveBuffer.GetRange(0, 65).ToArray();
                        if (inBuffer[1] == 0xff && inBuffer[2] == 0x57 && inBuffer[3] == 0x4c && inBuffer[4] == 0x21)
                        {
                            pageCUR = inBuffer[6];
                            pageCUR1 = inBuffer[7];
                            RecieveBuffer.RemoveRange(0, 65);
                        }
                        Data_Device.Clear();
                        dataSeries0.DataPoints.Clear();
                        dataSeries1.DataPoints.Clear();
                        // Each data report holds up to 30 records of two bytes from offset 1, and
                        // pageCUR1 counts down by 30 per report. With 70 records the reports yield
                        // 30, 30 and then 10; with 60 the second report ends the page exactly at
                        // 0.
                        while (true)
                        {
                            inBuffer = RecieveBuffer.GetRange(0, 65).ToArray();
                            pageCUR1 -= 30;
                            // Last, partly filled report: the count is restored to what remains
                            // and only that many records are read. A page with 0 records also
                            // lands here, consumes one report and saves an empty file.
                            if (pageCUR1 < 0)
                            {
                                pageCUR1 += 30;
                                int bufferIN = 0;
                                for (int j = 0; j < pageCUR1; j++)
                                {
                                    member = new _Member();
                                    member.NO = Data_Device.Count + 1;
                                    member.Time = DateTime.Now;
                                    // Record layout: low byte first, then a byte whose low 7 bits
                                    // are the high part and whose top bit marks nFe. Example: 0x2C
                                    // then 0x81 give (1 × 256 + 44) / 10 = 30.0 μm on nFe.
                                    member.Value = ((inBuffer[bufferIN + 2] & 0x7f) * 256 + inBuffer[bufferIN + 1]) / 10f;
                                    if ((inBuffer[bufferIN + 2] >> 7) == 1)
                                        member.Basis = _Basis.nFe;
                                    else
                                        member.Basis = _Basis.Fe;
                                    // Downloaded values stay in μm here, so page files are written
                                    // in μm with that unit named on each record.
                                    member.Unit = _Unit.μm;
                                    bufferIN += 2;
                                    
                                    Data_Device.Add(member);
                                    dataPoint = new DataPoint();
                                    dataPoint2 = new DataPoint();
                                    dataPoint.XValue = (double)member.NO;
                                    dataPoint.YValue = (double)member.Value;
                                    dataPoint2.XValue = (double)member.NO;
                                    dataPoint2.YValue = (double)member.Value;
                                    dataSeries0.RenderAs = RenderAs.Column;
                                    dataSeries0.DataPoints.Add(dataPoint2);
                                    dataSeries1.RenderAs = RenderAs.Spline;
                                    dataSeries1.DataPoints.Add(dataPoint);
                                }
                                RecieveBuffer.RemoveRange(0, 65);
                                // SaveFile writes Data_Device, which at this point holds exactly
                                // this page.
                                SaveFile("G" + pageCUR.ToString(), "Thickness_gauge2110");
                                break;
                            }
                            else
                            {
                                int bufferIN = 0;
                                for (int j = 0; j < 30; j++)
                                {
                                    member = new _Member();
                                    member.NO = Data_Device.Count + 1;
                                    member.Time = DateTime.Now;
                                    member.Value = ((inBuffer[bufferIN + 2] & 0x7f) * 256 + inBuffer[bufferIN + 1]) / 10f;
                                    if ((inBuffer[bufferIN + 2] >> 7) == 1)
                                        member.Basis = _Basis.nFe;
                                    else
                                        member.Basis = _Basis.Fe;
                                    member.Unit = _Unit.μm;
                                    bufferIN += 2;
                                    Data_Device.Add(member);
                                    dataPoint = new DataPoint();
                                    dataPoint2 = new DataPoint();
                                    dataPoint.XValue = (double)member.NO;
                                    dataPoint.YValue = (double)member.Value;
                                    dataPoint2.XValue = (double)member.NO;
                                    dataPoint2.YValue = (double)member.Value;
                                    dataSeries0.RenderAs = RenderAs.Column;
                                    dataSeries0.DataPoints.Add(dataPoint2);
                                    dataSeries1.RenderAs = RenderAs.Spline;
                                    dataSeries1.DataPoints.Add(dataPoint);
                                }
                                RecieveBuffer.RemoveRange(0, 65);
                                if (pageCUR1 == 0)
                                {
                                    SaveFile("G" + pageCUR.ToString(), "Thickness_gauge2110");
                                    break;
                                }
                            }
                        }
                        pagesum1--;
                    }
                    Progress.Value = 0;
                    // The repaint shows the new folder expanded, since NewPath now names it.
                    PaintTreeView(Document, PathStorage, "Thickness_gauge2110");
                    // Only the last page is still in Data_Device; its μm values are converted to
                    // the saved display unit and both charts are redrawn from them.
                    if (Data_Device.Count >0)
                    {
                        dataSeries0.DataPoints.Clear();
                        dataSeries1.DataPoints.Clear();
                        double[] setArry = new double[3];
                        ReadHistory(setArry);
                        foreach (_Member thkM in Data_Device)
                        {
                            float val = thkM.Value;
                            thkM.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                            val = ThansformtoDestinyValue(thkM.Unit, val);
                            thkM.Value = val;
                            dataPoint = new DataPoint();
                            dataPoint2 = new DataPoint();
                            dataPoint.XValue = (double)thkM.NO;
                            dataPoint.YValue = (double)val;
                            dataPoint2.XValue = (double)thkM.NO;
                            dataPoint2.YValue = (double)val;
                            dataSeries0.RenderAs = RenderAs.Column;
                            dataSeries0.DataPoints.Add(dataPoint2);
                            dataSeries1.RenderAs = RenderAs.Spline;
                            dataSeries1.DataPoints.Add(dataPoint);
                        }
                    }
                    // Whatever is left in the buffer is dropped; the window and Download come
                    // back, and FilePath is cleared so that Save asks for a file name.
                    RecieveBuffer.Clear();
                    this.IsEnabled = true;
                    Download.IsEnabled = true;
                    Button_Download(Download.IsEnabled);                                  
                    FilePath = "";
                    // Result names the last saved page and no longer carries the unsaved-data
                    // text.
                    Result.Content = (FindResource("button4") as string) + " " + NewPath + "//" + "G" + (pageCUR).ToString() + ".ctg";
                    break;
                default:
                    break;
            }
        }		
		#endregion
		#region OpenFile SaveFile	
		/// <summary>
		/// Records which node was chosen: GetItem is the node's header, and GetParent the header of
		/// the TreeViewItem that contains it, or empty when the container is the TreeView itself,
		/// as for the root. File nodes are plain strings inside folder items, so the containers
		/// generated for them are what arrive here.
		/// </summary>
		private void Tvi_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvSelectItem = e.OriginalSource as TreeViewItem;
            GetItem = tvSelectItem.Header.ToString();
            if (tvSelectItem != null)
            {
                ItemsControl itctlParent = ItemsControl.ItemsControlFromItemContainer(tvSelectItem);// 获取选中节点的父节  
                if (itctlParent != null)
                {
                    TreeViewItem tviParent = itctlParent as TreeViewItem;
                    if (tviParent != null)
                        GetParent = tviParent.Header.ToString();
                    else
                        GetParent = "";
                }
            }
        }              
        /// <summary>
        /// Loads the file node selected in the tree, at
        /// PathStorage\directory\GetParent\&lt;selected item&gt;.ctg, into the grid and charts. It
        /// does nothing for the root (empty GetParent) or a folder node (GetParent equal to
        /// directory), and asks before replacing unsaved live data. FilePath is set to the built
        /// path, so a later Save_Click overwrites that file in place.
        /// </summary>
        public void OpenFile(string directory)
        {           
            try
            {
                //判断当前是否有数据未保存,确认是否保存
                if (Result.Content == null)
                    Result.Content = "";
                if (Result.Content.ToString().Contains(FindResource("tip1") as string))
                {
                    if (System.Windows.MessageBox.Show((FindResource("tip9") as string), "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        return;
                }
                string localDir = PathStorage + "\\" + directory;
                DirectoryInfo dirFile = new DirectoryInfo(localDir);
                DirectoryInfo[] dirInfo = dirFile.GetDirectories();
                if (GetParent == "" || GetParent == null)
                {
                    return;
                }
                else if (GetParent == directory)
                {
                    return;
                }
                else
                {
                    // For a file node Document.SelectedItem is the G<number> string itself, so the
                    // path ends in that name plus .ctg.
                    string c = localDir + "\\" + GetParent + "\\" + Document.SelectedItem.ToString() + ".ctg";
                    FilePath = c;
                    if (File.Exists(c))
                    {
                        // .ctg format: five lines per record, namely number, time, value, unit
                        // name and basis name, read here as gb2312 text. Each value goes from its
                        // own unit to μm and then to the saved display unit; a record of 0.254 mm
                        // shown in mil becomes 254 μm and then 10.000 mil. A basis line other than
                        // Fe reads as nFe, and a malformed line throws to the catch, which shows
                        // the message.
                        using (StreamReader sw = new StreamReader(c, System.Text.Encoding.GetEncoding("gb2312")))
                        {
                            Data_Device.Clear();
                            dataSeries0.DataPoints.Clear();
                            dataSeries1.DataPoints.Clear();
                            _Member member;
                            DataPoint dataPoint;
                            DataPoint dataPoint2;
                            double[] setArry = new double[3];
                            ReadHistory(setArry);                        
                            while (!sw.EndOfStream)
                            {
                                member = new _Member();
                                member.NO = int.Parse(sw.ReadLine());
                                member.Time = DateTime.Parse(sw.ReadLine());
                                member.Value = float.Parse(sw.ReadLine());
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), sw.ReadLine());
                                if (sw.ReadLine() == _Basis.Fe.ToString())
                                    member.Basis = _Basis.Fe;
                                else
                                    member.Basis = _Basis.nFe;
                                float val;
                                val = ThansformtoSourceValue(member.Unit, member.Value);//转换成μm,准备转换成目标单位
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                                val = ThansformtoDestinyValue((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2])), val);
                                member.Value = val;
                                Data_Device.Add(member);
                                dataPoint = new DataPoint();
                                dataPoint2 = new DataPoint();
                                dataPoint.XValue = (double)member.NO;
                                dataPoint.YValue = (double)val;
                                dataPoint2.XValue = (double)member.NO;
                                dataPoint2.YValue = (double)val;
                                dataSeries0.RenderAs = RenderAs.Column;
                                dataSeries0.DataPoints.Add(dataPoint2);
                                dataSeries1.RenderAs = RenderAs.Spline;
                                dataSeries1.DataPoints.Add(dataPoint);
                            }
                            sw.Close();
                        }
                        // The button4 text, unlike tip1, does not mark the data as unsaved.
                        Result.Content = (FindResource("button4") as string) + " " + GetParent + "//" + GetItem + ".ctg";
                    }                    
                }            
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Writes Data_Device as fileName.ctg in a folder under PathStorage\directory named for the
        /// current time as yyyyMMdd_HHmmss, and keeps that name in NewPath. Calls within the same
        /// second share one folder; later calls make a new one. Values are written as they stand,
        /// each followed by its own unit's name, which the loaders use to convert them.
        /// </summary>
        public void SaveFile(string fileName, string directory)
        {
            try
            {
                //创建存储路径
                string localDir = PathStorage + "\\" +  directory;
                if (!Directory.Exists(localDir))
                    Directory.CreateDirectory(localDir);
                //在存储路径下创建分时文件夹
                string path;
                path = ((DateTime.Now.Date.ToString("yyyyMMdd")) + "_" + (DateTime.Now.ToString("HHmmss")));
                NewPath = path;  
                if (Directory.Exists(localDir + "\\" + path))
                    Path.Combine(localDir + "\\" + path);
                else
                    Directory.CreateDirectory(localDir + "\\" + path);
                //创建文件
                fileName = fileName + ".ctg";
                string result = Path.Combine(localDir + "\\" + path, fileName);
                FileStream fs = new FileStream(result, FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                foreach (_Member member in Data_Device)
                {
                    sw.WriteLine(member.NO);
                    sw.WriteLine(member.Time);
                    sw.WriteLine(member.Value);
                    sw.WriteLine(member.Unit);
                    sw.WriteLine(member.Basis);                    
                }
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Deletes the node selected in the tree under PathStorage\directory. A folder node loses
        /// its files and then the folder itself; a file node loses its .ctg file, and if that file
        /// is the one opened from the tree, the grid and charts are cleared too. The root node only
        /// gets the warning1 message, and after a deletion the tree is repainted and Result names
        /// what was removed.
        /// </summary>
        public void DeleteFile(string directory)
        {
            try
            {
                //判断当前是哪个文件夹
                string localDir = PathStorage + "\\" + directory;
                if (GetParent == "")
                {
                    string titleW = FindResource("warning1") as string;
                    System.Windows.Forms.MessageBox.Show(titleW);
                    return;
                }
                else if (GetParent == directory)
                {
                    // Only the files directly inside the folder are deleted first, because
                    // Directory.Delete without the recursive flag needs an empty folder.
                    string dir = localDir + "\\" + GetItem;                  
                    if (Directory.Exists(dir))
                    {
                        //存储FIleInfo对象的数据
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);
                        FileInfo[] fileInfo = dirInfo.GetFiles("*.*");
                        foreach (FileInfo files in fileInfo)
                        {
                            string dirFiles = dir + "\\" + files.Name.ToString();
                            File.Delete(dirFiles);
                        }
                        Directory.Delete(dir);
                        PaintTreeView(Document, PathStorage, directory);
                        Result.Content = (FindResource("string18") as string) + " " + GetItem;
                        return;
                    }
                }
                //判断是删除文件还是文件夹
                string res = localDir + "\\" + GetParent + "\\" + Document.SelectedItem.ToString() + ".ctg";
                // Reached for file nodes, and for a folder node whose directory no longer exists,
                // in which case no such file is found and nothing happens.
                if (File.Exists(res))
                {

                    File.Delete(res);
                    // Compared with the exact path OpenFile built, so a file opened through a
                    // dialog, which leaves FilePath empty, never matches.
                    if (FilePath == res)
                    {
                        Data_Device.Clear();
                        dataSeries0.DataPoints.Clear();
                        dataSeries1.DataPoints.Clear();
                    }
                    PaintTreeView(Document, PathStorage, directory);
                    Result.Content = (FindResource("string18") as string) + " " +GetParent + "//" + GetItem + ".ctg";
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds the tree from disk. The named item Tvi, headed with the folder's name, gets one
        /// child per subfolder, and under each the .ctg files as G&lt;number&gt; strings sorted by
        /// number, so G10 follows G9. Folders matching GetParent or NewPath are expanded. A .ctg
        /// name that is not G plus an integer makes int.Parse throw; the catch then shows the
        /// message and the tree stays empty, because Tvi is added to it only at the end.
        /// </summary>
        private void PaintTreeView(System.Windows.Controls.TreeView treeView, string fullPath, string direct)
        {
            try
            {
                //获取文件夹路径
                string localDir = fullPath + "\\" + direct;
                //判断路径中文件夹是否目录创建
                if (!Directory.Exists(localDir))
                    Directory.CreateDirectory(localDir);
                List<int> Time = new List<int>();
                //清空TreeView下节点信息
                treeView.Items.Clear();
                Tvi.Items.Clear();

                DirectoryInfo Folder = new DirectoryInfo(localDir);
                Tvi.Header = Folder.Name;
                //获取文件夹下文件路径
                DirectoryInfo[] fileInfo = Folder.GetDirectories();
                //目录遍历
                foreach (DirectoryInfo files in fileInfo)
                {
                    //创建节点
                    TreeViewItem tvi = new TreeViewItem();
                    tvi.Items.Clear();
                    Time.Clear();
                    tvi.Header = files.Name;
                    //读取文件夹下所有的.ctg文件
                    FileInfo[] info = files.GetFiles("*.ctg");
                    foreach (FileInfo f in info)
                    {
                        //获取文件名称
                        string sn = f.Name.ToString();
                        //去除文件后缀得到真实名称
                        string s = sn.Substring(0, sn.LastIndexOf("."));
                        // Every G is removed, not only the prefix, before the rest is parsed as
                        // the sort key.
                        s = s.Replace("G", "");
                        Time.Add(int.Parse(s));                        
                    }
                    Time.Sort((x, y) => x.CompareTo(y));
                    for (int i = 0; i < Time.Count; i++)
                    {
                        tvi.Items.Add("G" + Time[i]);
                    }
                    //用于添加文件后能够实现"目录存在"，定位光标
                    if (tvi.Header.ToString() == GetParent && GetParent != null)
                        tvi.IsExpanded = true;
                    if (NewPath == tvi.Header.ToString())
                        tvi.IsExpanded = true;
                    Tvi.Items.Add(tvi);
                }
                Tvi.IsExpanded = true;                
                treeView.Items.Add(Tvi);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }             
        /// <summary>
        /// A double-click opens file nodes only: folder nodes, whose parent is the root, are
        /// skipped here, and OpenFile returns early for the root itself.
        /// </summary>
        private void Tvi_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (GetParent == "Thickness_gauge2110")
                return;
            OpenFile("Thickness_gauge2110");
        }
        /// <summary>
        /// Context-menu open; OpenFile applies the same node checks as the double-click.
        /// </summary>
        private void OpenTVI_Click(object sender, RoutedEventArgs e)
        {
            OpenFile("Thickness_gauge2110");
        }
        private void RenameTVI_Click(object sender, RoutedEventArgs e)
        {
            string Directory1 = "Thickness_gauge2110";
            string localDir = PathStorage + "\\" + Directory1;
            if (GetParent == "")
            {
                string titleW=FindResource("warning1") as string;
                System.Windows.Forms.MessageBox.Show(titleW);
                return;
            }
            else if (GetParent == Directory1)
            {
                string dir = localDir + "\\" + GetItem;
                if (Directory.Exists(dir))
                {
                    return;
                }
            }
            string res = localDir + "\\" + GetParent + "\\" + Document.SelectedItem.ToString() + ".ctg";
            if (File.Exists(res))
            {
            }
        }
        /// <summary>
        /// Context-menu delete for the node selected under the download store.
        /// </summary>
        private void DeleteTVI_Click(object sender, RoutedEventArgs e)
        {
            DeleteFile("Thickness_gauge2110");
        }
        /// <summary>
        /// Opens the store's root folder in the shell for a folder node, and the containing
        /// timestamp folder for a file node; the root node, with an empty GetParent, does nothing.
        /// </summary>
        private void OpenLocation_Click(object sender, RoutedEventArgs e)
        {
            string Directory1 = "Thickness_gauge2110";
            if (GetParent == "" || GetParent == null)
                return;
            else if (GetParent == Directory1)
                System.Diagnostics.Process.Start(PathStorage + "\\" + Directory1);
            else
                System.Diagnostics.Process.Start(PathStorage + "\\" + Directory1 + "\\" + GetParent);
            return;
        }
        #endregion
        #region  Language Style
        /// <summary>
        /// Loads the saved language name, falls back to zh-cn when it is missing, blank or cannot
        /// be read, and applies it. Used at start-up and again after a menu switch has saved a new
        /// name.
        /// </summary>
        private void GetLanguage()
        {
            try
            {
                Lang = ElmeNex.Properties.Settings.Default.Language.Trim();
               
            }
            catch (Exception)
            {
            }
            if (String.IsNullOrEmpty(Lang))
                Lang = "zh-cn";
            UpdateLanguage();
        }
        /// <summary>
        /// Stores Lang in the user settings; failures are ignored, and the choice then lasts only
        /// for this session.
        /// </summary>
        private void SaveLanguage()
        {
            try
            {
                ElmeNex.Properties.Settings.Default.Language = Lang;
                ElmeNex.Properties.Settings.Default.Save();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Moves the dictionary whose Source is exactly &lt;Lang&gt;.xaml, or else en-us.xaml, to
        /// the end of the application's merged dictionaries. Later merged dictionaries win resource
        /// lookups, so its keys take over from the other language. If neither dictionary is loaded,
        /// nothing changes.
        /// </summary>
        public static void UpdateLanguage()
        {
            var dictionaryList = new List<ResourceDictionary>();
            foreach (var dictionary in Application.Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            string requestedCulture = string.Format("{0}.xaml", Lang);
            var requestedLanguage = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (requestedLanguage == null)
            {
                requestedCulture = "en-us.xaml";
                requestedLanguage = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            }
            if (requestedLanguage != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(requestedLanguage);
                Application.Current.Resources.MergedDictionaries.Add(requestedLanguage);
            }
        }
        #endregion
        #region Button function
        /// <summary>
        /// Connected state: Start and Download enabled, Stop disabled. Each flag is set before its
        /// Button_ method redraws the button with the matching image.
        /// </summary>
        public void Button_Connect()
        {
            Start.IsEnabled = true;
            Button_Start(Start.IsEnabled);
            Stop.IsEnabled = false;           
            Button_Stop(Stop.IsEnabled);
            Download.IsEnabled = true;   
            Button_Download(Download.IsEnabled);
        }
        public void Button_Disconnect()
        {
            Start.IsEnabled = false;
            Button_Start(Start.IsEnabled);
            Stop.IsEnabled = false;
            Button_Stop(Stop.IsEnabled);
            Download.IsEnabled = false; 
            Button_Download(Download.IsEnabled);
        }
        //编辑方法
        public void Button_Start(bool en)
        {
            // A disabled button shows the image whose file name ends in an underscore.
            // siteoforigin URIs resolve against the application's site of origin, which for an
            // installed program is the folder of its executable, so the pic folder must sit there.
            string img;
            if (en == false)
                img = "pack://siteoforigin:,,,/pic/Start_.png";
            else
                img = "pack://siteoforigin:,,,/pic/Start.png";
            // The caption is looked up on every call, so calling this again after a language
            // switch relabels the button.
            string title = FindResource("button0") as string;
            Start.Content = ButtonStyle(img, title);
        }
        /// <summary>
        /// Same pattern as Button_Start, for the Stop button.
        /// </summary>
        public void Button_Stop(bool en)
        {
            string img;
            if (en == false)
                img = "pack://siteoforigin:,,,/pic/Stop_.png";
            else
                img = "pack://siteoforigin:,,,/pic/Stop.png";
            string title = FindResource("button1") as string;
            Stop.Content = ButtonStyle(img, title);
        }
        /// <summary>
        /// Same pattern as Button_Start, for the Download button.
        /// </summary>
        public void Button_Download(bool en)
        {
            string img;
            if (en == false)
                img = "pack://siteoforigin:,,,/pic/Download_.png";
            else
                img = "pack://siteoforigin:,,,/pic/Download.png";
            string title = FindResource("button2") as string;
            Download.Content = ButtonStyle(img, title);
        }
        /// <summary>
        /// Builds a button face: a 40 × 40 image above a centered caption, stacked vertically. The
        /// image path must be an absolute URI.
        /// </summary>
        public StackPanel ButtonStyle(string imagePath, string str)
        {
            Image Img = new Image();
            Img.Source = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
            Img.Height = 40;
            Img.Width = 40;
            Img.Visibility = Visibility.Visible;
            Img.Stretch=System.Windows.Media.Stretch.Uniform;
            TextBlock txt = new TextBlock();
            txt.Text = str;
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            sp.Children.Add(Img);
            sp.Children.Add(txt);
            return sp;
        }
        /// <summary>
        /// Sends the start command and switches to live measurement: Stop becomes available,
        /// buffered reports are dropped and the statistics reset. The command is a 65-byte report
        /// with bytes 1 to 3 set and byte 0 left at zero; it is sent only while the gauge is
        /// attached, but Mode changes either way.
        /// </summary>
        private void Start_Click(object sender, RoutedEventArgs e)
        {
            Start.IsEnabled = false;
            Button_Start(Start.IsEnabled);
            Stop.IsEnabled = true;
            Button_Stop(Stop.IsEnabled);            
            byte[] SEND = new byte[65];            
            SEND[1] = 0x57;
            SEND[2] = 0x48;
            SEND[3] = 0x22;
            if (usb.SpecifiedDevice != null)
                usb.SpecifiedDevice.SendData(SEND);
            // Clearing under the lock keeps the receive handler from appending while the list is
            // being emptied.
            Mode = _Mode.Start;
            lock (RecieveBuffer)
                RecieveBuffer.Clear();
            ClearValue();
            Percent.Content = "";
        }
        /// <summary>
        /// Sends the stop command, the same frame as Start with a different byte 3. Grid rows and
        /// statistics stay; the next Start resets the statistics but appends its rows after the
        /// existing ones.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            Start.IsEnabled = true;
            Button_Start(Start.IsEnabled);
            Stop.IsEnabled = false;            
            Button_Stop(Stop.IsEnabled);
            byte[] SEND = new byte[65];
            SEND[1] = 0x57;
            SEND[2] = 0x48;
            SEND[3] = 0x23;
            if (usb.SpecifiedDevice != null)
                usb.SpecifiedDevice.SendData(SEND);
            Mode = _Mode.Stop;
            lock (RecieveBuffer)
                RecieveBuffer.Clear();
        }
        /// <summary>
        /// Asks the gauge for its stored data. After the unsaved-data check it sends the download
        /// command, switches Mode, empties the buffer and disables the whole window until UpdateUI
        /// handles the closing report or the 12-second watchdog fires, whichever comes first.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            if (Result.Content == null)
                Result.Content = "";
            if (Result.Content.ToString().Contains(FindResource("tip1") as string))
            {
                if (System.Windows.MessageBox.Show((FindResource("tip11") as string), "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)//@"当前未保存数据，是否下载?"
                    return;
            }
            Start.IsEnabled = true;
            Button_Start(Start.IsEnabled);
            Stop.IsEnabled = false;            
            Button_Stop(Stop.IsEnabled);
            Download.IsEnabled = false;
            Button_Download(Download.IsEnabled);
            byte[] SEND = new byte[65];
            SEND[1] = 0x57;
            SEND[2] = 0x48;
            SEND[3] = 0x21;
            if (usb.SpecifiedDevice != null)
                usb.SpecifiedDevice.SendData(SEND);
            Mode = _Mode.Download;
            lock (RecieveBuffer)
                RecieveBuffer.Clear();
            Progress.Value = 0;
            // A new timer on each click; its interval spans the whole transfer, since nothing
            // restarts it per report.
            Timeout = new System.Windows.Threading.DispatcherTimer();
            Timeout.Interval = new TimeSpan(0, 0, 12);
            Timeout.Tick += new EventHandler(Timeout_Tick);
            Timeout.Start();
            this.IsEnabled = false;
        }
        /// <summary>
        /// Gives up on the download: re-enables the window and Download, resets the bar and shows
        /// tip8. Mode stays Download and the buffer is kept, so a late closing report is still
        /// parsed by UpdateUI.
        /// </summary>
        private void Timeout_Tick(object sender, EventArgs e)
        {
            this.IsEnabled = true;
            Timeout.Stop();
            Progress.Maximum = 100;
            Progress.Value = 0;
            Download.IsEnabled = true;      
            Button_Download(Download.IsEnabled);
            System.Windows.Forms.MessageBox.Show(FindResource("tip8") as string);
        }
        /// <summary>
        /// Saves Data_Device in .ctg format. With no file opened from the tree it asks for a path;
        /// otherwise it overwrites FilePath, and does nothing when that file no longer exists. Each
        /// file is opened three times: created if missing, truncated to empty, then opened for
        /// writing. Result then holds the tip2 text, which drops the unsaved-data mark.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string Directory1 = "Thickness_gauge2110";
                if (FilePath == "")
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.Filter = "Ctg(*.ctg)|*.ctg";
                    saveFileDialog.RestoreDirectory = true;
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        fs.Close();
                        fs = new FileStream(saveFileDialog.FileName, FileMode.Truncate, FileAccess.ReadWrite);
                        fs.Close();
                        fs = new FileStream(saveFileDialog.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        // Values are written in their current display unit, with the unit's name
                        // on the following line so loaders can convert them back.
                        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                        foreach (_Member member in Data_Device)
                        {
                            sw.WriteLine(member.NO);
                            sw.WriteLine(member.Time);
                            sw.WriteLine(member.Value);
                            sw.WriteLine(member.Unit);
                            sw.WriteLine(member.Basis);
                        }
                        sw.Flush();
                        sw.Close();
                        fs.Close();
                        Result.Content = (FindResource("tip2") as string) + " " + saveFileDialog.FileName;
                        saveFileDialog = null;
                        PaintTreeView(Document, PathStorage, Directory1);
                    }
                }
                else
                {
                    if (File.Exists(FilePath))
                    {
                        FileStream fs = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        fs.Close();
                        fs = new FileStream(FilePath, FileMode.Truncate, FileAccess.ReadWrite);
                        fs.Close();
                        fs = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                        foreach (_Member member in Data_Device)
                        {
                            sw.WriteLine(member.NO);
                            sw.WriteLine(member.Time);
                            sw.WriteLine(member.Value);
                            sw.WriteLine(member.Unit);
                            sw.WriteLine(member.Basis);
                        }
                        sw.Flush();
                        sw.Close();
                        fs.Close();
                        PaintTreeView(Document, PathStorage, Directory1);
                        Result.Content = (FindResource("tip2") as string) + " " + GetParent + "//" + GetItem + ".ctg";
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Loads a .ctg file chosen in a dialog the same way OpenFile loads a tree node, converting
        /// every value to the saved display unit. FilePath is cleared, so a later Save asks for a
        /// path instead of overwriting the opened file.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //判断当前是否有数据未保存,确认是否保存
                if (Result.Content == null)
                    Result.Content = "";
                if (Result.Content.ToString().Contains(FindResource("tip1") as string))
                {
                    if (System.Windows.MessageBox.Show((FindResource("tip9") as string), "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        return;
                }
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Ctg(*.ctg)|*.ctg";
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        using (StreamReader sw = new StreamReader(openFileDialog.FileName, System.Text.Encoding.GetEncoding("gb2312")))
                        {
                            Data_Device.Clear();
                            dataSeries0.DataPoints.Clear();
                            dataSeries1.DataPoints.Clear();
                            _Member member;
                            DataPoint dataPoint;
                            DataPoint dataPoint2;
                            double[] setArry = new double[3];
                            ReadHistory(setArry);
                            while (!sw.EndOfStream)
                            {
                                member = new _Member();
                                member.NO = int.Parse(sw.ReadLine());
                                member.Time = DateTime.Parse(sw.ReadLine());
                                member.Value = float.Parse(sw.ReadLine());
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), sw.ReadLine());
                                if (sw.ReadLine() == _Basis.Fe.ToString())
                                    member.Basis = _Basis.Fe;
                                else
                                    member.Basis = _Basis.nFe;
                                float val;
                                val = ThansformtoSourceValue(member.Unit, member.Value);//转换成μm,准备转换成目标单位
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                                val = ThansformtoDestinyValue((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2])), val);
                                member.Value = val;
                                Data_Device.Add(member);
                                dataPoint = new DataPoint();
                                dataPoint2 = new DataPoint();
                                dataPoint.XValue = (double)member.NO;
                                dataPoint.YValue = (double)val;
                                dataPoint2.XValue = (double)member.NO;
                                dataPoint2.YValue = (double)val;
                                dataSeries0.RenderAs = RenderAs.Column;
                                dataSeries0.DataPoints.Add(dataPoint2);
                                dataSeries1.RenderAs = RenderAs.Spline;
                                dataSeries1.DataPoints.Add(dataPoint);
                            }
                            sw.Close();
                        }
                    }
                    FilePath = "";
                    Result.Content = (FindResource("button4") as string) + " " + openFileDialog.FileName;
                    openFileDialog = null;
                }                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Clears grid and charts and drops the unsaved mark and the opened file; the statistics
        /// labels and Num_RealMeasure stay as they are.
        /// </summary>
        private void Close__Click(object sender, RoutedEventArgs e)
        {
            dataSeries0.DataPoints.Clear();
            dataSeries1.DataPoints.Clear();
            Data_Device.Clear();
            Result.Content = "";
            FilePath = "";
        }
        /// <summary>
        /// Loads rows from a .xls file through Excel.Import, reading the same column names Export
        /// writes. The first row of the returned table is removed before parsing. Each row is
        /// converted like a .ctg record, from its own unit to μm and then to the saved display
        /// unit.
        /// </summary>
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //判断当前是否有数据未保存,确认是否保存
                if (Result.Content == null)
                    Result.Content = "";
                if (Result.Content.ToString().Contains(FindResource("tip1") as string))
                {
                    if (System.Windows.MessageBox.Show((FindResource("tip9") as string), "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        return;
                }
                Excel excel = new Excel("", "");
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Excel(*.xls)|*.xls";
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DataTable inputs = excel.Import(openFileDialog.FileName);
                    inputs.Rows.RemoveAt(0);
                    Data_Device.Clear();
                    dataSeries0.DataPoints.Clear();
                    dataSeries1.DataPoints.Clear();
                    _Member member;
                    DataPoint dataPoint;
                    DataPoint dataPoint2;
                    double[] setArry = new double[3];
                    ReadHistory(setArry);
                    foreach (DataRow dr in inputs.Rows)
                    {
                        member = new _Member();
                        member.NO = int.Parse(dr["NO."].ToString());
                        member.Time = DateTime.Parse(dr["Time"].ToString());
                        member.Value = float.Parse(dr["Value"].ToString());
                        member.Unit = (_Unit)Enum.Parse(typeof(_Unit), dr["Unit"].ToString());
                        if (dr["Basis"].ToString() == _Basis.Fe.ToString())
                            member.Basis = _Basis.Fe;
                        else
                            member.Basis = _Basis.nFe;
                        float val;
                        val = ThansformtoSourceValue(member.Unit, member.Value);//转换成μm,准备转换成目标单位
                        member.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                        val = ThansformtoDestinyValue((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2])), val);
                        member.Value = val;
                        Data_Device.Add(member);
                        dataPoint = new DataPoint();
                        dataPoint2 = new DataPoint();
                        dataPoint.XValue = (double)member.NO;
                        dataPoint.YValue = (double)val;
                        dataPoint2.XValue = (double)member.NO;
                        dataPoint2.YValue = (double)val;
                        dataSeries0.RenderAs = RenderAs.Column;
                        dataSeries0.DataPoints.Add(dataPoint2);
                        dataSeries1.RenderAs = RenderAs.Spline;
                        dataSeries1.DataPoints.Add(dataPoint);
                    }
                    FilePath = "";
                    Result.Content = (FindResource("button6") as string) + " " + openFileDialog.FileName;
                    openFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Writes Data_Device to a .xls file with columns NO., Time, Value, Unit and Basis, the
        /// names Import reads back. Values go out in their current display unit with that unit
        /// named in each row.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Excel excel = new Excel("", "");
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Excel(*.xls)|*.xls";
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DataTable outputs = new DataTable();
                    outputs.Columns.Add("NO.");
                    outputs.Columns.Add("Time");
                    outputs.Columns.Add("Value");
                    outputs.Columns.Add("Unit");
                    outputs.Columns.Add("Basis");
                    object[] row = new object[5];
                    foreach (_Member members in Data_Device)
                    {
                        row[0] = members.NO;
                        row[1] = members.Time;
                        row[2] = members.Value;
                        row[3] = members.Unit;
                        row[4] = members.Basis;
                        // One object array serves every row; Rows.Add copies its values into a new
                        // row on each call.
                        outputs.Rows.Add(row);
                    }
                    excel.Export(outputs, "", saveFileDialog.FileName);
                    Result.Content = (FindResource("button7") as string) + " " + saveFileDialog.FileName;
                    saveFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Close goes through MainWindow_Closing, so unsaved live data still prompts.
        /// </summary>
        private void Quit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Menu counterpart of Open_Click, with the same unsaved check, loading and conversion.
        /// </summary>
        private void MenuOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Result.Content == null)
                    Result.Content = "";
                if (Result.Content.ToString().Contains(FindResource("tip1") as string))
                {
                    if (System.Windows.MessageBox.Show((FindResource("tip9") as string), "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        return;
                }
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Ctg(*.ctg)|*.ctg";
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        using (StreamReader sw = new StreamReader(openFileDialog.FileName, System.Text.Encoding.GetEncoding("gb2312")))
                        {
                            Data_Device.Clear();
                            dataSeries0.DataPoints.Clear();
                            dataSeries1.DataPoints.Clear();
                            _Member member;
                            DataPoint dataPoint;
                            DataPoint dataPoint2;
                            double[] setArry = new double[3];
                            ReadHistory(setArry);
                            while (!sw.EndOfStream)
                            {
                                member = new _Member();
                                member.NO = int.Parse(sw.ReadLine());
                                member.Time = DateTime.Parse(sw.ReadLine());
                                member.Value = float.Parse(sw.ReadLine());
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), sw.ReadLine());
                                if (sw.ReadLine() == _Basis.Fe.ToString())
                                    member.Basis = _Basis.Fe;
                                else
                                    member.Basis = _Basis.nFe;
                                float val;
                                val = ThansformtoSourceValue(member.Unit, member.Value);//转换成μm,准备转换成目标单位
                                member.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2]));
                                val = ThansformtoDestinyValue((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)setArry[2])), val);
                                member.Value = val;
                                Data_Device.Add(member);
                                dataPoint = new DataPoint();
                                dataPoint2 = new DataPoint();
                                dataPoint.XValue = (double)member.NO;
                                dataPoint.YValue = (double)val;
                                dataPoint2.XValue = (double)member.NO;
                                dataPoint2.YValue = (double)val;
                                dataSeries0.RenderAs = RenderAs.Column;
                                dataSeries0.DataPoints.Add(dataPoint2);
                                dataSeries1.RenderAs = RenderAs.Spline;
                                dataSeries1.DataPoints.Add(dataPoint);
                            }
                            sw.Close();
                        }
                    }                    
                    FilePath = "";
                    Result.Content = (FindResource("button4") as string) + " " + openFileDialog.FileName;
                    openFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Menu counterpart of Close__Click.
        /// </summary>
        private void MenuClose_Click(object sender, RoutedEventArgs e)
        {
            Data_Device.Clear();
            dataSeries0.DataPoints.Clear();
            dataSeries1.DataPoints.Clear();
            Result.Content = "";           
            FilePath = "";
        }
        /// <summary>
        /// Close runs MainWindow_Closing first; Environment.Exit then ends the process whatever
        /// that handler decided.
        /// </summary>
        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();            
            App.Current.Shutdown();
            System.Environment.Exit(0);
        }
        /// <summary>
        /// Shows the about texts from the active language dictionary.
        /// </summary>
        private void MenuAbout_Click(object sender, RoutedEventArgs e)
        {            
            MessageBox.Show((FindResource("string29") as string) + "\n" + FindResource("string30"), FindResource("string27") as string, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        /// <summary>
        /// After the user agrees, opens the English manual for en-us and the Chinese manual for any
        /// other language, both from the readme folder beside the program; tip7 reports a missing
        /// file.
        /// </summary>
        private void MenuHelp_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("QQ: 100000001 / 100000002\nPhone: 0000-00000000 / 00000000\n" + FindResource("tip6") as string, FindResource("string28") as string, MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.Yes)
            {              
                if (Lang == "en-us")
                {
                    if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory+"\\readme\\WT2110B Manual_En.mht"))
                        System.Diagnostics.Process.Start(System.AppDomain.CurrentDomain.BaseDirectory + "\\readme\\WT2110B Manual_En.mht");
                    else
                        System.Windows.Forms.MessageBox.Show(FindResource("tip7") as string);
                }
                else
                {
                    if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "\\readme\\WT2110B Manual_Ch.mht"))
                        System.Diagnostics.Process.Start(System.AppDomain.CurrentDomain.BaseDirectory + "\\readme\\WT2110B Manual_Ch.mht");
                    else
                        System.Windows.Forms.MessageBox.Show(FindResource("tip7") as string);
                }
            }              
        }        
        /// <summary>
        /// Switches the UI to zh-cn. Texts set from code do not follow a dictionary change, so the
        /// handler notes which connection text State shows, swaps the dictionary, then looks up the
        /// state text, button captions, chart titles and grid headers again. Result and Percent are
        /// emptied, which also drops the unsaved mark.
        /// </summary>
        private void MenuChinese_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int type = 0;
                // The state is matched in the old language, before Lang changes; anything other
                // than the string14 or string12 text counts as the string15 state.
                if (State.Content.ToString().Contains(FindResource("string14") as string))
                    type = 1;
                else
                {
                if(State.Content.ToString().Contains(FindResource("string12") as string))
                    type = 0;
                    else
                    type = 2;
                }
                Lang = "zh-cn";
                SaveLanguage();
                // GetLanguage reads back the value just saved and calls UpdateLanguage.
                GetLanguage();
                Button_Start(Start.IsEnabled);
                Button_Stop(Stop.IsEnabled);
                Button_Download(Download.IsEnabled);
                switch (type)
                {
                    case 0:
                        State.Content = (FindResource("string12") as string);
                        break;
                    case 1:
                        State.Content = (FindResource("string14") as string);
                        break;
                    case 2:
                        State.Content = (FindResource("string15") as string);
                        break;
                }            
                _Chart.Titles.Clear();
                _Column.Titles.Clear();
                Title _Title = new Title();
                _Title.Text = (FindResource("tip0") as string);
                _Title.FontSize = 8;
                _Title.TextAlignment = TextAlignment.Left;
                _Title.Padding = new Thickness(0, 0, 0, 0);
                _Chart.Titles.Add(_Title);
                _Column.Titles.Add(_Title);
                Tip.Content = "";
                // StaticResource values do not follow a later dictionary swap, so each grid header
                // is set again from the new dictionary.
                Dgv.Columns[0].Header = FindResource("datagrid0") as string;
                Dgv.Columns[1].Header = FindResource("datagrid1") as string;
                Dgv.Columns[2].Header = FindResource("datagrid2") as string;
                Dgv.Columns[3].Header = FindResource("datagrid3") as string;
                Dgv.Columns[4].Header = FindResource("datagrid4") as string;
                Result.Content = "";
                Percent.Content = "";
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Same as MenuChinese_Click, with en-us as the language.
        /// </summary>
        private void MenuEnglish_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int type = 0;
                if (State.Content.ToString().Contains(FindResource("string14") as string))
                    type = 1;
                else
                {
                    if (State.Content.ToString().Contains(FindResource("string12") as string))
                        type = 0;
                    else
                        type = 2;
                }
                Lang = "en-us";
                SaveLanguage();
                GetLanguage();
                Button_Start(Start.IsEnabled);
                Button_Stop(Stop.IsEnabled);
                Button_Download(Download.IsEnabled);
                switch (type)
                {
                    case 0:
                        State.Content = (FindResource("string12") as string);
                        break;
                    case 1:
                        State.Content = (FindResource("string14") as string);
                        break;
                    case 2:
                        State.Content = (FindResource("string15") as string);
                        break;
                }             
                _Chart.Titles.Clear();
                _Column.Titles.Clear();
                Title _Title = new Title();
                _Title.Text = (FindResource("tip0") as string);
                _Title.FontSize = 8;
                _Title.TextAlignment = TextAlignment.Left;
                _Title.Padding = new Thickness(0, 0, 0, 0);
                _Chart.Titles.Add(_Title);
                _Column.Titles.Add(_Title);
                Tip.Content = "";
                Dgv.Columns[0].Header = FindResource("datagrid0") as string;
                Dgv.Columns[1].Header = FindResource("datagrid1") as string;
                Dgv.Columns[2].Header = FindResource("datagrid2") as string;
                Dgv.Columns[3].Header = FindResource("datagrid3") as string;
                Dgv.Columns[4].Header = FindResource("datagrid4") as string;
                Result.Content = "";
                Percent.Content = "";
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the dialog for the alarm limits only: the unit box is disabled and both limit
        /// boxes show the saved limits rounded for the saved unit. The dialog is created and wired
        /// on first use; later calls reuse it and reset the same fields.
        /// </summary>
        private void MenuSetLine_Click(object sender, RoutedEventArgs e)
        {
            if (SPara == null)
            {
                SPara = new SetParameter();
                SPara.SPOK.Click += new RoutedEventHandler(SPOK_Click);
                SPara.SPCancel.Click += new RoutedEventHandler(SPCancel_Click);
                SPara.SPCombo.DropDownOpened += new EventHandler(SPCombo_DropDownOpened);
                SPara.SPHigh.PreviewTextInput += new TextCompositionEventHandler(SPHigh_PreviewTextInput);
                SPara.SPLow.PreviewTextInput += new TextCompositionEventHandler(SPLow_PreviewTextInput);
                SPara.SPCombo.IsEnabled = false;
                SPara.SPHigh.IsEnabled = true;
                SPara.SPLow.IsEnabled = true;
                double[] value = new double[3];
                ReadHistory(value);
                int round = 1;
                switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])))
                {
                    case _Unit.mm:
                        round = 4;
                        break;
                    case _Unit.μm:
                        round = 1;
                        break;
                    case _Unit.mil:
                        round = 3;
                        break;
                    default:
                        break;
                }
                SPara.SPHigh.Text = ((float)Math.Round(value[0], round)).ToString();
                SPara.SPLow.Text = ((float)Math.Round(value[1], round)).ToString();
                // The current unit name is added as a list item so the disabled box can show it;
                // SPCombo_DropDownOpened later replaces the list with all three units.
                SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), (int)value[2]));
                SPara.SPCombo.Text = Enum.GetName(typeof(_Unit), (int)value[2]);
                SPara.ShowDialog();
            }
            else
            {
                Thread.Sleep(50);
                SPara.SPCombo.IsEnabled = false;
                SPara.SPHigh.IsEnabled = true;
                SPara.SPLow.IsEnabled = true;
                double[] value = new double[3];
                ReadHistory(value);
                int round = 1;
                switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])))
                {
                    case _Unit.mm:
                        round = 4;
                        break;
                    case _Unit.μm:
                        round = 1;
                        break;
                    case _Unit.mil:
                        round = 3;
                        break;
                    default:
                        break;
                }
                SPara.SPHigh.Text = ((float)Math.Round(value[0], round)).ToString();
                SPara.SPLow.Text = ((float)Math.Round(value[1], round)).ToString();
                SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), (int)value[2]));
                SPara.SPCombo.Text= Enum.GetName(typeof(_Unit), (int)value[2]);
                SPara.Activate();
                SPara.ShowDialog();
            }
        }
        /// <summary>
        /// Filters keys typed into the low limit box. The first key after a reset empties the box,
        /// so typing replaces the shown limit. Keys other than digits, dot and minus are refused,
        /// as is any key once six non-dot characters are counted, each time with the tip10 warning
        /// and a counter reset. Example: typing 12.5 counts 125, three characters.
        /// </summary>
        private void SPLow_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (SPLText == "")
                SPara.SPLow.Text = "";
            Regex regex = new Regex("[^0-9.-]+");
            if (e.Text!=".")
                SPLText = SPLText + e.Text;
            if (regex.IsMatch(e.Text)||SPLText.Length>6)
            {
                e.Handled = true;
                System.Windows.MessageBox.Show(FindResource("tip10") as string, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                SPLText = "";
            }
        }
        /// <summary>
        /// Same filter for the high limit box, with its own counter.
        /// </summary>
        private void SPHigh_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (SPHText == "")
                SPara.SPHigh.Text = "";
            Regex regex = new Regex("[^0-9.-]+");
            if (e.Text != ".")
                SPHText = SPHText + e.Text;
            if (regex.IsMatch(e.Text) || SPHText.Length > 6)
            {
                e.Handled = true;
                System.Windows.MessageBox.Show(FindResource("tip10") as string, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                SPHText = "";
            }
        }
        /// <summary>
        /// Refills the list with the three unit names in enum order, so SelectedIndex equals the
        /// _Unit value stored in set.txt, and records that the list was opened.
        /// </summary>
        private void SPCombo_DropDownOpened(object sender, EventArgs e)
        {
            SPComboHappen = true;
            SPara.SPCombo.Items.Clear();
            SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), 0));
            SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), 1));
            SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), 2));            
        }
        /// <summary>
        /// Closes without saving; the fields are refilled from set.txt the next time the dialog
        /// opens.
        /// </summary>
        private void SPCancel_Click(object sender, RoutedEventArgs e)
        {
            SPara.Close();
        }
        /// <summary>
        /// Applies the dialog. Both limits, read in the currently shown unit, are converted to μm,
        /// rounded to whole μm and must lie from 0 to 1500, else the box is emptied after a
        /// warning. The new limits, and the unit when the box was enabled and opened, are written
        /// to set.txt. On a unit change the rows, charts, statistics, sample buffer and limits are
        /// converted to the new unit and saved again, and both charts then get new trend lines.
        /// </summary>
        private void SPOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int round = 1;
                if (SPara.SPLow.Text == "")
                    return;
                float SPLV;
                // Example: shown in mm, 1.6 becomes 1600 μm and is refused; shown in mil, 59
                // becomes 1498.6, rounds to 1499 and is accepted. An empty box returns without a
                // message.
                float SPLV_ = float.Parse( SPara.SPLow.Text);
                SPLV = ThansformtoSourceValue((_Unit)Enum.Parse(typeof(_Unit), Dat_Unit.Content.ToString()), SPLV_);
                SPLV = (float)Math.Round(SPLV, 0);
                if (SPLV< 0 || SPLV >1500)
                {
                    System.Windows.MessageBox.Show(FindResource("tip12") as string, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    SPara.SPLow.Text = "";
                    return;
                }
                if (SPara.SPHigh.Text == "")
                    return;
                float SPHV;
                float SPHV_ = float.Parse(SPara.SPHigh.Text);
                SPHV = ThansformtoSourceValue((_Unit)Enum.Parse(typeof(_Unit), Dat_Unit.Content.ToString()), SPHV_);
                SPHV = (float)Math.Round(SPHV, 0);
                if (SPHV > 1500 || SPHV < 0)
                {
                    System.Windows.MessageBox.Show(FindResource("tip12") as string, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    SPara.SPHigh.Text = "";
                    return;
                }
                double[] value = new double[3];
                ReadHistory(value);
                // Only the fields enabled in this dialog mode replace the saved values.
                if (SPara.SPHigh.IsEnabled)
                    value[0] = double.Parse(SPara.SPHigh.Text);
                if (SPara.SPLow.IsEnabled)
                    value[1] = double.Parse(SPara.SPLow.Text);
                if (SPara.SPCombo.IsEnabled && SPComboHappen)
                    value[2] = SPara.SPCombo.SelectedIndex;
                // No selection, index -1, falls back to μm, index 1.
                if ((int)value[2] == -1)
                {
                    value[2] = 1;
                    SPara.SPCombo.SelectedIndex = 1;
                }
                // The old unit must be taken now, before Dat_Unit is overwritten below, because
                // every later conversion starts from it.
                string destinyUnitStr = Dat_Unit.Content.ToString();
                switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])))
                {
                    case _Unit.mm:
                        round = 4;
                        break;
                    case _Unit.μm:
                        round = 1;
                        break;
                    case _Unit.mil:
                        round = 3;
                        break;
                    default:
                        break;
                }
                Dat_High.Content = (float)Math.Round(value[0], round);
                Dat_Low.Content = (float)Math.Round(value[1], round);
                // In limits-only mode the box text is the unchanged saved unit name, so the label
                // keeps its value.
                Dat_Unit.Content = SPara.SPCombo.Text;
                // Saved once here with the limits still in the old unit; on a unit change they are
                // converted and saved again below.
                WriteHistory(value);
                if (SPara.SPCombo.IsEnabled && SPComboHappen)
                {
                    // Each row converts from its own unit through μm to the new one. Rebinding
                    // ItemsSource makes the grid read the rows again, since _Member raises no
                    // change notifications.
                    if (Data_Device.Count > 0)
                    {
                        dataSeries0.DataPoints.Clear();
                        dataSeries1.DataPoints.Clear();
                        DataPoint dataPoint, dataPoint2;
                        foreach (_Member thkM in Data_Device)
                        {
                            float val = thkM.Value;
                            val = ThansformtoSourceValue(thkM.Unit, thkM.Value);
                            thkM.Unit = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2]));
                            val = ThansformtoDestinyValue((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])), val);
                            thkM.Value = val;
                            dataPoint = new DataPoint();
                            dataPoint2 = new DataPoint();
                            dataPoint.XValue = (double)thkM.NO;
                            dataPoint.YValue = (double)val;
                            dataPoint2.XValue = (double)thkM.NO;
                            dataPoint2.YValue = (double)val;
                            dataSeries0.RenderAs = RenderAs.Column;
                            dataSeries0.DataPoints.Add(dataPoint2);
                            dataSeries1.RenderAs = RenderAs.Spline;
                            dataSeries1.DataPoints.Add(dataPoint);
                        }
                        Dgv.ItemsSource = null;
                        Dgv.ItemsSource = Data_Device;
                    }
                    _Unit unit_Origin = (_Unit)Enum.Parse(typeof(_Unit), destinyUnitStr);
                    _Unit unit_Destiny = (_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2]));
                    switch (unit_Destiny)//将仪器与DataGrid文本框进行换算
                    {
                        case _Unit.mm:
                            round = 4;
                            break;
                        case _Unit.μm:
                            round = 1;
                            break;
                        case _Unit.mil:
                            round = 3;
                            break;
                        default:
                            break;
                    }
                    // The statistics labels and every stored sample are converted from the old
                    // unit to the new one; Sdev and CV are then recomputed from the converted
                    // samples and mean, as in SetValue.
                    if (Num_RealMeasure > 0)
                    {                        
                        float SNG = float.Parse(Dat_SNG.Content.ToString());
                        SNG = ThansformtoSourceValue(unit_Origin, SNG);
                        SNG = ThansformtoDestinyValue(unit_Destiny, SNG);
                        Dat_SNG.Content = (float)Math.Round(SNG, round);

                        float Dif = float.Parse(Dat_Dif.Content.ToString());
                        Dif = ThansformtoSourceValue(unit_Origin, Dif);
                        Dif = ThansformtoDestinyValue(unit_Destiny, Dif);
                        Dat_Dif.Content = (float)Math.Round(Dif, round);

                        float Avg = float.Parse(Dat_Avg.Content.ToString());
                        Avg = ThansformtoSourceValue(unit_Origin, Avg);
                        Avg = ThansformtoDestinyValue(unit_Destiny, Avg);
                        Dat_Avg.Content = (float)Math.Round(Avg, round);

                        float Max = float.Parse(Dat_Max.Content.ToString());
                        Max = ThansformtoSourceValue(unit_Origin, Max);
                        Max = ThansformtoDestinyValue(unit_Destiny, Max);
                        Dat_Max.Content = (float)Math.Round(Max, round);

                        float Min = float.Parse(Dat_Min.Content.ToString());
                        Min = ThansformtoSourceValue(unit_Origin, Min);
                        Min = ThansformtoDestinyValue(unit_Destiny, Min);
                        Dat_Min.Content = (float)Math.Round(Min, round);

                        float buf;
                        for (int i =0; i< Num_RealMeasure; i++)
                        {
                            buf = ValueBuffer[i];
                            buf = ThansformtoSourceValue(unit_Origin, buf);
                            buf = ThansformtoDestinyValue(unit_Destiny, buf);
                            ValueBuffer[i] = buf;
                        }
                        float sum = 0f;
                        for (int i = 0; i < Num_RealMeasure; i++)
                        {
                            buf = ValueBuffer[i] - float.Parse(Dat_Avg.Content.ToString());
                            sum = sum + buf * buf;
                        }
                        sum = sum / Num_RealMeasure;
                        Dat_Sdev.Content = (float)Math.Round(Math.Sqrt(sum), round);
                        Dat_CV.Content = (float)Math.Round(float.Parse(Dat_Sdev.Content.ToString()) / float.Parse(Dat_Avg.Content.ToString()) * 100, round);
                    }
                    // The limits were entered in the old unit, so they move to the new one too,
                    // kept to 5 decimal places in set.txt and shown with the unit's rounding.
                    // Example: limits 100 and 0 μm switched to mm become 0.1 and 0.
                    value[0] = ThansformtoSourceValue(unit_Origin, (float)value[0]);                    
                    value[0] = (float)Math.Round(ThansformtoDestinyValue(unit_Destiny,(float)value[0]), 5);
                    Dat_High.Content = (float)Math.Round(value[0], round);
                    value[1] = ThansformtoSourceValue(unit_Origin, (float)value[1]);
                    value[1] = (float)Math.Round(ThansformtoDestinyValue(unit_Destiny, (float)value[1]), 5);
                    Dat_Low.Content = (float)Math.Round(value[1], round);
                    WriteHistory(value);
                }
                // Old trend lines are removed first, so each chart ends with exactly one upper and
                // one lower line.
                TrendLine _Up = new TrendLine();
                _Up.Value = value[0];
                _Up.LineThickness = 1;
                TrendLine _Low = new TrendLine();
                _Low.Value = value[1];
                _Low.LineThickness = 1;
                _Low.LineColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));               
                _Chart.TrendLines.Clear();
                _Chart.TrendLines.Add(_Up);
                _Chart.TrendLines.Add(_Low);

                TrendLine _Up1 = new TrendLine();
                TrendLine _Low1 = new TrendLine();
                _Up1.Value = value[0];
                _Up1.LineThickness = 1;
                _Low1.Value = value[1];
                _Low1.LineThickness = 1;
                _Low1.LineColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                _Column.TrendLines.Clear();
                _Column.TrendLines.Add(_Up1);
                _Column.TrendLines.Add(_Low1);
                SPara.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the same dialog for the unit only: the box is enabled and the limit boxes
        /// disabled, though they still show the saved limits, which SPOK_Click validates and then
        /// converts into the new unit.
        /// </summary>
        private void MenuSetUnit_Click(object sender, RoutedEventArgs e)
        {
            if (SPara == null)
            {
                SPara = new SetParameter();
                SPara.SPOK.Click += new RoutedEventHandler(SPOK_Click);
                SPara.SPCancel.Click += new RoutedEventHandler(SPCancel_Click);
                SPara.SPCombo.DropDownOpened += new EventHandler(SPCombo_DropDownOpened);
                SPara.SPCombo.IsEnabled = true;
                SPara.SPHigh.IsEnabled = false;
                SPara.SPLow.IsEnabled = false;
                double[] value=new double[3];
                ReadHistory(value);
                int round = 1;
                switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])))
                {
                    case _Unit.mm:
                        round = 4;
                        break;
                    case _Unit.μm:
                        round = 1;
                        break;
                    case _Unit.mil:
                        round = 3;
                        break;
                    default:
                        break;
                }
                SPara.SPHigh.Text = ((float)Math.Round(value[0],round)).ToString();
                SPara.SPLow.Text = ((float)Math.Round(value[1], round)).ToString();
                SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), (int)value[2]));
                SPara.SPCombo.Text = Enum.GetName(typeof(_Unit), (int)value[2]);
                SPara.ShowDialog();
            }
            else
            {
                Thread.Sleep(50);
                SPara.SPCombo.IsEnabled = true;
                SPara.SPHigh.IsEnabled = false;
                SPara.SPLow.IsEnabled = false;
                double[] value = new double[3];
                ReadHistory(value);
                int round = 1;
                switch ((_Unit)Enum.Parse(typeof(_Unit), Enum.GetName(typeof(_Unit), (int)value[2])))
                {
                    case _Unit.mm:
                        round = 4;
                        break;
                    case _Unit.μm:
                        round = 1;
                        break;
                    case _Unit.mil:
                        round = 3;
                        break;
                    default:
                        break;
                }
                SPara.SPHigh.Text = ((float)Math.Round(value[0], round)).ToString();
                SPara.SPLow.Text = ((float)Math.Round(value[1], round)).ToString();
                SPara.SPCombo.Items.Add(Enum.GetName(typeof(_Unit), (int)value[2]));
                SPara.SPCombo.Text = Enum.GetName(typeof(_Unit), (int)value[2]);
                SPara.Activate();
                SPara.ShowDialog();
            }
        }
        /// <summary>
        /// Asks for a path on every call and writes Data_Device in .ctg format, after a truncating
        /// open empties any existing file. Unlike Save_Click it leaves FilePath and the tree
        /// untouched.
        /// </summary>
        private void MenuSaveCtg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Ctg(*.ctg)|*.ctg";
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    fs.Close();
                    fs = new FileStream(saveFileDialog.FileName, FileMode.Truncate, FileAccess.ReadWrite);
                    fs.Close();
                    fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                    foreach (_Member member in Data_Device)
                    {
                        sw.WriteLine(member.NO);
                        sw.WriteLine(member.Time);
                        sw.WriteLine(member.Value);
                        sw.WriteLine(member.Unit);
                        sw.WriteLine(member.Basis);
                    }
                    sw.Close();
                    fs.Close();
                    Result.Content = (FindResource("tip2") as string) + " " + saveFileDialog.FileName;
                    saveFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Same export as Export_Click, without changing Result.
        /// </summary>
        private void MenuSaveXls_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Excel excel = new Excel("", "");
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Excel(*.xls)|*.xls";
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DataTable outputs = new DataTable();
                    outputs.Columns.Add("NO.");
                    outputs.Columns.Add("Time");
                    outputs.Columns.Add("Value");
                    outputs.Columns.Add("Unit");
                    outputs.Columns.Add("Basis");
                    object[] row = new object[5];
                    foreach (_Member members in Data_Device)
                    {
                        row[0] = members.NO;
                        row[1] = members.Time;
                        row[2] = members.Value;
                        row[3] = members.Unit;
                        row[4] = members.Basis;
                        outputs.Rows.Add(row);
                    }
                    excel.Export(outputs, "", saveFileDialog.FileName);
                    saveFileDialog = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region Menber
        /// <summary>
        /// Init is the starting value, in which received reports are not stored.
        /// </summary>
        public enum _Mode
        {
            Init,
            Start,
            Stop,
            Download
        }
        /// <summary>
        /// Files store the member name, and device flags equal to 1 map to nFe.
        /// </summary>
        public enum _Basis
        {
            nFe,
            Fe
        }
        /// <summary>
        /// The order matters: the int in set.txt and the unit box's SelectedIndex are these values,
        /// mm 0, μm 1 and mil 2.
        /// </summary>
        public enum _Unit
        {
            mm,
            μm,
            mil
        }
        /// <summary>
        /// One reading: NO is its 1-based position when added, and Value is expressed in Unit.
        /// Plain auto-properties with no change notification, so the grid must be rebound to show
        /// edits.
        /// </summary>
        public class _Member
        {            
            public int NO { get; set; }
            public DateTime Time { get; set; }
            public float Value { get; set; }
            public _Unit Unit { get; set; }            
            public _Basis Basis { get; set; }
        }
        #endregion
    }
}
