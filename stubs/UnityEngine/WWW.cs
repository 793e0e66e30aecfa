// Stand-in for the Unity engine: a web request. It reads file:// addresses, a relative path from the
// game's folder; any other address fails at once, since there is no network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private readonly byte[] m_bytes = new byte[0];

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            const string scheme = "file://";
            if (!url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                error = "no network";
                return;
            }
            try
            {
                m_bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(url.Substring(scheme.Length))));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e.Message;
            }
        }

        // Null when the request succeeded.
        public string error { get; private set; }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); }
        }

        // The request is answered (or failed) as it is made.
        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        // A new blank texture the size of the image on each read; null when the request failed.
        public Texture2D texture
        {
            get
            {
                if (error != null)
                {
                    return null;
                }
                var texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                LoadImageIntoTexture(texture);
                return texture;
            }
        }

        // Resizes the texture to the image: the size a PNG header gives, else Unity's 8x8
        // placeholder for data it cannot read.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (error != null)
            {
                return;
            }
            bool png = m_bytes.Length >= 24 && m_bytes[1] == 'P' && m_bytes[2] == 'N' && m_bytes[3] == 'G';
            tex.width = png ? ReadBigEndian(16) : 8;
            tex.height = png ? ReadBigEndian(20) : 8;
        }

        public void Dispose()
        {
        }

        private int ReadBigEndian(int offset)
        {
            return m_bytes[offset] << 24 | m_bytes[offset + 1] << 16 | m_bytes[offset + 2] << 8 | m_bytes[offset + 3];
        }
    }
}
