// Stand-in for the USB HID library and the coating thickness gauge behind it. No USB device is
// opened: a text file of reports, named by the GAUGE_REPORTS environment variable, plays the gauge.
// The gauge counts as connected while that file exists. Each line of the file is one report: the
// command it answers (byte 3 of what the program sends: 21 download, 22 start, 23 stop), then the
// report's bytes from byte 1 on, all in hex; bytes not given are 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace UsbLibrary
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class DataRecievedEventArgs : EventArgs
    {
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public class SpecifiedDevice
    {
        private readonly UsbHidPort port;

        internal SpecifiedDevice(UsbHidPort port)
        {
            this.port = port;
        }

        public void SendData(byte[] data)
        {
            port.Answer(data);
        }
    }

    public class UsbHidPort : IDisposable
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int ReportLength = 65;
        private const int PauseMilliseconds = 100;
        private bool disposed;

        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        public event DataRecievedEventHandler OnDataRecieved;
        public event EventHandler OnDataSend;
        public event EventHandler OnDeviceArrived;
        public event EventHandler OnDeviceRemoved;
        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;

        private static string ReportFile
        {
            get { return Environment.GetEnvironmentVariable("GAUGE_REPORTS"); }
        }

        public void CheckDevicePresent()
        {
            bool present = !String.IsNullOrEmpty(ReportFile) && File.Exists(ReportFile);
            if (present && SpecifiedDevice == null)
            {
                SpecifiedDevice = new SpecifiedDevice(this);
                OnDeviceArrived?.Invoke(this, EventArgs.Empty);
                OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
            }
            else if (!present && SpecifiedDevice != null)
            {
                SpecifiedDevice = null;
                OnDeviceRemoved?.Invoke(this, EventArgs.Empty);
                OnSpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empty in this stub, so nothing is registered; the library registers the window handle
        /// for device-change notices, which ParseMessages then handles.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
        }

        public void ParseMessages(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
                CheckDevicePresent();
        }

        internal void Answer(byte[] command)
        {
            OnDataSend?.Invoke(this, EventArgs.Empty);
            List<byte[]> reports = ReadReports(ReportFile, command[3]);
            Thread thread = new Thread(() =>
            {
                foreach (byte[] report in reports)
                {
                    Thread.Sleep(PauseMilliseconds);
                    if (disposed)
                        return;
                    OnDataRecieved?.Invoke(this, new DataRecievedEventArgs(report));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static List<byte[]> ReadReports(string path, byte command)
        {
            List<byte[]> reports = new List<byte[]>();
            if (!File.Exists(path))
                return reports;
            foreach (string line in File.ReadAllLines(path))
            {
                byte[] bytes = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(token => Convert.ToByte(token, 16)).ToArray();
                if (bytes.Length == 0 || bytes[0] != command)
                    continue;
                byte[] report = new byte[ReportLength];
                Array.Copy(bytes, 1, report, 1, Math.Min(bytes.Length - 1, ReportLength - 1));
                reports.Add(report);
            }
            return reports;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
