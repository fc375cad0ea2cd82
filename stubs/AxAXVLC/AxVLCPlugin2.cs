// Stand-in for the VLC player control (AxAXVLC.AxVLCPlugin2), which can't be had here: it keeps
// the queued stream address and shows it with the playing state instead of the video.
using System.Collections.Generic;
using System.Windows.Forms;

namespace AxAXVLC
{
    public class AxVLCPlugin2 : Control
    {
        public AxVLCPlugin2()
        {
            playlist = new VlcPlaylist(this);
        }

        public VlcPlaylist playlist { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor);
        }
    }

    public class VlcPlaylist
    {
        private readonly AxVLCPlugin2 player;

        public VlcPlaylist(AxVLCPlugin2 player)
        {
            this.player = player;
        }

        public VlcPlaylistItems items { get; } = new VlcPlaylistItems();

        public bool isPlaying { get; private set; }

        public int add(string uri, object options)
        {
            items.Add(uri);
            return items.Count - 1;
        }

        public void play()
        {
            isPlaying = items.Count > 0;
            Show();
        }

        public void stop()
        {
            isPlaying = false;
            Show();
        }

        private void Show()
        {
            player.Text = (isPlaying ? "Playing " : "Stopped ") + string.Join(" ", items);
            player.Invalidate();
        }
    }

    public class VlcPlaylistItems : List<string>
    {
        public void clear()
        {
            Clear();
        }
    }
}
