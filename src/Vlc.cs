using System.ComponentModel;
using System.Drawing;
using Accord.Video.FFMPEG;
using Renci.SshNet;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using Accord.Controls;
using AxAXVLC;
using BidentifieR100.Protocols;
using NativeMethods = System.Windows.Forms.NativeWindow;
using VideoCodec = Accord.Video.FFMPEG.VideoCodec;


namespace BidentifieR100
{
    /// <summary>
    /// Empty WinForms user control whose only setup is the designer-generated size and scaling.
    /// </summary>
    public class Vlc : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Vlc()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose; base cleanup always
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Vlc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Vlc";
            this.Size = new System.Drawing.Size(163, 167);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
