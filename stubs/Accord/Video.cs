// Stand-in for Accord.Video, Accord.Video.DirectShow, Accord.Video.FFMPEG and Accord.Controls, which
// can't be had here: only the members the program calls. The capture device is a device: this one
// is listed as "AV TO USB2.0" and generates its frames.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Accord.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// Valid only while the event runs: copy it to keep it.
        /// </summary>
        public Bitmap Frame { get; }
    }

    public interface IVideoSource
    {
        event EventHandler<NewFrameEventArgs> NewFrame;
        bool IsRunning { get; }
        void Start();
        void SignalToStop();
        void Stop();
    }
}

namespace Accord.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; }
        public string MonikerString { get; }
    }

    /// <summary>
    /// Only the video input category gives an entry, always the same one, and any other category
    /// gives an empty list, whereas Accord lists the devices the system has in that category.
    /// </summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                Add(new FilterInfo("AV TO USB2.0", "usb#capture#0"));
            }
        }
    }

    public class VideoCapabilities
    {
        public VideoCapabilities(int width, int height, int averageFrameRate)
        {
            FrameSize = new Size(width, height);
            AverageFrameRate = averageFrameRate;
        }

        public Size FrameSize { get; }
        public int AverageFrameRate { get; }
    }

    public class VideoCaptureDevice : IVideoSource
    {
        private Thread thread;
        private volatile bool stopping;

        /// <summary>
        /// The moniker string is ignored, whereas Accord opens the device it names.
        /// </summary>
        public VideoCaptureDevice(string monikerString)
        {
        }

        public event EventHandler<NewFrameEventArgs> NewFrame;

        /// <summary>
        /// A fixed list of three modes, whereas Accord reports the modes the device offers.
        /// </summary>
        public VideoCapabilities[] VideoCapabilities { get; } =
        {
            new VideoCapabilities(320, 240, 30),
            new VideoCapabilities(640, 480, 25),
            new VideoCapabilities(720, 576, 25)
        };

        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning => thread != null && thread.IsAlive;

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            stopping = false;
            thread = new Thread(Capture) { IsBackground = true };
            thread.Start();
        }

        public void SignalToStop()
        {
            stopping = true;
        }

        public void Stop()
        {
            SignalToStop();
            thread?.Join();
        }

        private void Capture()
        {
            VideoCapabilities mode = VideoResolution ?? VideoCapabilities[0];
            for (int count = 0; !stopping; count++)
            {
                using (Bitmap frame = new Bitmap(mode.FrameSize.Width, mode.FrameSize.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(frame))
                    {
                        int level = count % 256;
                        graphics.Clear(Color.FromArgb(level, level, level));
                        graphics.DrawString(DateTime.Now.ToString("HH:mm:ss.fff"), SystemFonts.DefaultFont, Brushes.Red, 10, 10);
                    }
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                }
                Thread.Sleep(1000 / mode.AverageFrameRate);
            }
        }
    }
}

namespace Accord.Video.FFMPEG
{
    /// <summary>
    /// Only Default here; Accord's VideoCodec also names codecs such as MPEG4 and H264.
    /// </summary>
    public enum VideoCodec
    {
        Default
    }

    /// <summary>
    /// Writes each frame, scaled to the opened size, as a JPEG chunk of an AVI file with one
    /// motion-JPEG video stream; the index and the frame counts in the headers are written at Close.
    /// </summary>
    public class VideoFileWriter : IDisposable
    {
        private readonly object sync = new object();
        private readonly List<int> frameLengths = new List<int>();
        private BinaryWriter writer;
        private Size size;
        private int frameRate;

        /// <summary>
        /// codec and bitRate are ignored and the output is always motion-JPEG AVI, whereas Accord
        /// hands both to FFmpeg.
        /// </summary>
        public void Open(string fileName, int width, int height, int frameRate, VideoCodec codec, int bitRate)
        {
            lock (sync)
            {
                writer = new BinaryWriter(File.Create(fileName));
                size = new Size(width, height);
                this.frameRate = frameRate;
                frameLengths.Clear();
                WriteHeaders(0, 0);
            }
        }

        public void WriteVideoFrame(Bitmap frame)
        {
            lock (sync)
            {
                using (Bitmap scaled = new Bitmap(frame, size))
                using (MemoryStream jpeg = new MemoryStream())
                {
                    scaled.Save(jpeg, ImageFormat.Jpeg);
                    WriteFourCC("00dc");
                    writer.Write((int)jpeg.Length);
                    writer.Write(jpeg.ToArray());
                    if (jpeg.Length % 2 == 1)
                    {
                        writer.Write((byte)0);
                    }
                    frameLengths.Add((int)jpeg.Length);
                }
            }
        }

        public void Close()
        {
            lock (sync)
            {
                if (writer == null)
                {
                    return;
                }
                int moviSize = (int)writer.BaseStream.Position - 220;
                WriteFourCC("idx1");
                writer.Write(frameLengths.Count * 16);
                int offset = 4;
                foreach (int length in frameLengths)
                {
                    WriteFourCC("00dc");
                    writer.Write(0x10);
                    writer.Write(offset);
                    writer.Write(length);
                    offset += 8 + length + length % 2;
                }
                WriteHeaders((int)writer.BaseStream.Length - 8, moviSize);
                writer.Dispose();
                writer = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// RIFF 'AVI ', its header list with the main header and one MJPG stream, and the head of
        /// the 'movi' list, 224 bytes from the start of the file.
        /// </summary>
        private void WriteHeaders(int riffSize, int moviSize)
        {
            writer.Seek(0, SeekOrigin.Begin);
            WriteFourCC("RIFF");
            writer.Write(riffSize);
            WriteFourCC("AVI ");
            WriteFourCC("LIST");
            writer.Write(192);
            WriteFourCC("hdrl");
            WriteFourCC("avih");
            writer.Write(56);
            foreach (int value in new[] { 1000000 / frameRate, 0, 0, 0x10, frameLengths.Count, 0, 1, 0, size.Width, size.Height, 0, 0, 0, 0 })
            {
                writer.Write(value);
            }
            WriteFourCC("LIST");
            writer.Write(116);
            WriteFourCC("strl");
            WriteFourCC("strh");
            writer.Write(56);
            WriteFourCC("vids");
            WriteFourCC("MJPG");
            foreach (int value in new[] { 0, 0, 0, 1, frameRate, 0, frameLengths.Count, 0, -1, 0 })
            {
                writer.Write(value);
            }
            foreach (short value in new short[] { 0, 0, (short)size.Width, (short)size.Height })
            {
                writer.Write(value);
            }
            WriteFourCC("strf");
            writer.Write(40);
            writer.Write(40);
            writer.Write(size.Width);
            writer.Write(size.Height);
            writer.Write((short)1);
            writer.Write((short)24);
            WriteFourCC("MJPG");
            foreach (int value in new[] { size.Width * size.Height * 3, 0, 0, 0, 0 })
            {
                writer.Write(value);
            }
            WriteFourCC("LIST");
            writer.Write(moviSize);
            WriteFourCC("movi");
        }

        private void WriteFourCC(string code)
        {
            writer.Write(System.Text.Encoding.ASCII.GetBytes(code));
        }
    }
}

namespace Accord.Controls
{
    /// <summary>
    /// Shows the last frame of its source and hands out copies of it.
    /// </summary>
    public class VideoSourcePlayer : Control
    {
        private readonly object sync = new object();
        private Video.IVideoSource videoSource;
        private Bitmap currentFrame;

        public Video.IVideoSource VideoSource
        {
            get => videoSource;
            set
            {
                if (videoSource != null)
                {
                    videoSource.NewFrame -= OnNewFrame;
                }
                videoSource = value;
                if (videoSource != null)
                {
                    videoSource.NewFrame += OnNewFrame;
                }
            }
        }

        public bool IsRunning => videoSource != null && videoSource.IsRunning;

        public void Start()
        {
            videoSource?.Start();
        }

        public void SignalToStop()
        {
            videoSource?.SignalToStop();
        }

        public void Stop()
        {
            videoSource?.Stop();
        }

        public Bitmap GetCurrentVideoFrame()
        {
            lock (sync)
            {
                return currentFrame == null ? null : new Bitmap(currentFrame);
            }
        }

        private void OnNewFrame(object sender, Video.NewFrameEventArgs eventArgs)
        {
            lock (sync)
            {
                currentFrame?.Dispose();
                currentFrame = new Bitmap(eventArgs.Frame);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (sync)
            {
                if (currentFrame != null)
                {
                    e.Graphics.DrawImage(currentFrame, ClientRectangle);
                }
            }
        }
    }
}
