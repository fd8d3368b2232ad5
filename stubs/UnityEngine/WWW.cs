// Stand-in for Unity's engine (UnityEngine.WWW): a real HTTP GET through .NET's HttpClient (which honours http_proxy), yieldable in a coroutine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool done;
        private byte[] data = new byte[0];
        private Texture2D image;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await client.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode) data = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception)
                {
                    // A failed request leaves bytes empty.
                }
                done = true;
            });
        }

        public override bool keepWaiting { get { return !done; } }

        // Empty until done, and on failure.
        public byte[] bytes { get { return done ? data : new byte[0]; } }

        // Sized from the PNG header (width at bytes 16..19, height at 20..23, big-endian); null when not a PNG.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                if (image == null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    image = new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
                return image;
            }
        }
    }
}
