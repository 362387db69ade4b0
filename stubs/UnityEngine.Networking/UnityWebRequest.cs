// Stand-in for the Unity engine's UnityEngine.Networking part as the scripts use it: loading an audio
// file through UnityWebRequestMultimedia. Local (file://) addresses are read from disk and the clip's
// format, channels and length are read from the file's header (WAV, MP3, Ogg Vorbis); there is no
// network, so any other address fails with a connection error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        readonly string m_Url;
        internal UnityWebRequest(string url, DownloadHandler downloadHandler) { m_Url = url; this.downloadHandler = downloadHandler; }

        public DownloadHandler downloadHandler { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        /// <summary>Reads the file at once; the returned operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            string path = LocalPath(m_Url);
            if (path == null || !File.Exists(path)) { result = Result.ConnectionError; error = "Cannot connect to destination host"; }
            else if (!downloadHandler.Receive(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path))) { result = Result.DataProcessingError; error = "Failed to decode the downloaded data"; }
            else result = Result.Success;
            op.Complete();
            return op;
        }

        static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            return url.Contains("://") ? null : url;
        }

        /// <summary>
        /// Releases nothing here, unlike the engine's Dispose, which frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public abstract class DownloadHandler
    {
        internal abstract bool Receive(byte[] data, string name);
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType m_Type;
        AudioClip m_Clip;
        internal DownloadHandlerAudioClip(AudioType type) { m_Type = type; }

        /// <summary>
        /// Stored but never read, so the clip is made the same way whether or not streaming is
        /// asked for; in the engine this setting makes the clip stream its audio instead of loading
        /// it whole.
        /// </summary>
        public bool streamAudio { get; set; }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.m_Clip;

        /// <summary>
        /// Only header fields and a length are read, and no samples are decoded into the clip,
        /// unlike the engine, which decodes the downloaded audio data.
        /// </summary>
        internal override bool Receive(byte[] data, string name)
        {
            int channels = 0, frequency = 0;
            double seconds = 0;
            bool ok = m_Type switch
            {
                AudioType.WAV => ReadWav(data, ref channels, ref frequency, ref seconds),
                AudioType.MPEG => ReadMp3(data, ref channels, ref frequency, ref seconds),
                AudioType.OGGVORBIS => ReadOgg(data, ref channels, ref frequency, ref seconds),
                _ => ReadWav(data, ref channels, ref frequency, ref seconds) || ReadOgg(data, ref channels, ref frequency, ref seconds) || ReadMp3(data, ref channels, ref frequency, ref seconds),
            };
            if (!ok) return false;
            m_Clip = new AudioClip { name = name, channels = channels, frequency = frequency, length = (float)seconds };
            return true;
        }

        static bool Tag(byte[] d, int at, string tag) => at + tag.Length <= d.Length && Encoding.ASCII.GetString(d, at, tag.Length) == tag;

        static bool ReadWav(byte[] d, ref int channels, ref int frequency, ref double seconds)
        {
            if (!Tag(d, 0, "RIFF") || !Tag(d, 8, "WAVE")) return false;
            int byteRate = 0;
            for (long at = 12; at + 8 <= d.Length;)
            {
                int i = (int)at, size = BitConverter.ToInt32(d, i + 4);
                if (Tag(d, i, "fmt ") && i + 20 <= d.Length)
                {
                    channels = BitConverter.ToInt16(d, i + 10);
                    frequency = BitConverter.ToInt32(d, i + 12);
                    byteRate = BitConverter.ToInt32(d, i + 16);
                }
                else if (Tag(d, i, "data") && byteRate > 0)
                {
                    seconds = (double)Math.Min((uint)size, (uint)(d.Length - i - 8)) / byteRate;
                    return true;
                }
                if (size < 0) break;
                at += 8L + size + (size & 1);
            }
            return false;
        }

        static readonly int[] s_Mp3Rates1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] s_Mp3Rates2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] s_Mp3Frequencies = { 44100, 48000, 32000 };

        /// <summary>Layer III: format from the first frame header; length from the size at that bit rate.</summary>
        static bool ReadMp3(byte[] d, ref int channels, ref int frequency, ref double seconds)
        {
            int at = Tag(d, 0, "ID3") && d.Length >= 10 ? 10 + (d[6] << 21 | d[7] << 14 | d[8] << 7 | d[9]) : 0;
            for (; at + 4 <= d.Length; at++)
            {
                if (d[at] != 0xFF || (d[at + 1] & 0xE0) != 0xE0) continue;
                int version = (d[at + 1] >> 3) & 3, layer = (d[at + 1] >> 1) & 3;
                int rateIndex = d[at + 2] >> 4, freqIndex = (d[at + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || rateIndex == 0 || rateIndex == 15 || freqIndex == 3) continue;
                int kbps = (version == 3 ? s_Mp3Rates1 : s_Mp3Rates2)[rateIndex];
                frequency = s_Mp3Frequencies[freqIndex] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
                channels = (d[at + 3] >> 6) == 3 ? 1 : 2;
                seconds = (d.Length - at) * 8.0 / (kbps * 1000.0);
                return true;
            }
            return false;
        }

        /// <summary>Format from the Vorbis identification header; length from the last page's sample position.</summary>
        static bool ReadOgg(byte[] d, ref int channels, ref int frequency, ref double seconds)
        {
            if (!Tag(d, 0, "OggS") || d.Length < 28) return false;
            int packet = 27 + d[26];
            if (packet + 16 > d.Length || d[packet] != 1 || !Tag(d, packet + 1, "vorbis")) return false;
            channels = d[packet + 11];
            frequency = BitConverter.ToInt32(d, packet + 12);
            for (int at = d.Length - 14; at >= 0; at--)
                if (Tag(d, at, "OggS")) { seconds = frequency > 0 ? (double)BitConverter.ToInt64(d, at + 6) / frequency : 0; break; }
            return frequency > 0;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip(audioType));
    }
}
