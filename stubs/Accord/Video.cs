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

        public VideoCaptureDevice(string monikerString)
        {
        }

        public event EventHandler<NewFrameEventArgs> NewFrame;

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
    public enum VideoCodec
    {
        Default
    }

    /// <summary>
    /// Writes each frame, scaled to the opened size, as a JPEG after the one before: a motion-JPEG
    /// stream.
    /// </summary>
    public class VideoFileWriter : IDisposable
    {
        private readonly object sync = new object();
        private Stream stream;
        private Size size;

        public void Open(string fileName, int width, int height, int frameRate, VideoCodec codec, int bitRate)
        {
            lock (sync)
            {
                stream = File.Create(fileName);
                size = new Size(width, height);
            }
        }

        public void WriteVideoFrame(Bitmap frame)
        {
            lock (sync)
            {
                using (Bitmap scaled = new Bitmap(frame, size))
                {
                    scaled.Save(stream, ImageFormat.Jpeg);
                }
            }
        }

        public void Close()
        {
            lock (sync)
            {
                stream?.Dispose();
                stream = null;
            }
        }

        public void Dispose()
        {
            Close();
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
