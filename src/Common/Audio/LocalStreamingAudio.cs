using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Common.Audio
{
    /// <summary>
    /// Helper for loading & playing audio out of StreamingAssets via UnityWebRequestMultimedia.
    /// </summary>
    public static class LocalStreamingAudio
    {
        /// <summary>
        /// Play an already-loaded AudioClip.
        /// </summary>
        public static void PlayClip(
            this AudioSource source,
            AudioClip clip,
            bool loop = false,
            float volume = 1f)
        {
            source.clip   = clip;
            source.loop   = loop;
            source.volume = volume;
            source.Play();
        }

        /// <summary>
        /// Preload & play an audio file at <c>StreamingAssets/relativePath</c>.
        /// E.g. relativePath = "Audio/jump.wav" → StreamingAssets/Audio/jump.wav
        /// </summary>
        public static IEnumerator PlayFromStreamingAssets(
            this AudioSource source,
            string relativePath,
            AudioType audioType,
            bool loop = false,
            float volume = 1f)
        {
            string uri = BuildStreamingAssetsUri(relativePath, audioType);

            using (var uwr = UnityWebRequestMultimedia.GetAudioClip(uri, audioType))
            {
                // stream the clip for minimal buffering
                ((DownloadHandlerAudioClip)uwr.downloadHandler).streamAudio = true;

                // This is a coroutine; nothing loads unless it is run, e.g. with StartCoroutine.
                yield return uwr.SendWebRequest();

                // On failure only an error is logged and the source is left as it was.
                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"[{nameof(PlayFromStreamingAssets)}] Failed to load {uri}: {uwr.error}");
                    yield break;
                }

                AudioClip clip = DownloadHandlerAudioClip.GetContent(uwr);
        
                if (clip == null)
                {
                    Debug.LogError($"[{nameof(PlayFromStreamingAssets)}] Null clip from {uri}");
                    yield break;
                }

                source.clip   = clip;
                source.loop   = loop;
                source.volume = volume;
                source.Play();
            }
        }

        private static string BuildStreamingAssetsUri(string relativePath, AudioType type)
        {
            // Pick extension based on AudioType
            string ext = "";
            // Other audio types get no extension, so their relativePath must already include it.
            switch (type)
            {
                case AudioType.MPEG: ext = ".mp3";    break;
                case AudioType.WAV:  ext = ".wav";    break;
            }
            if (relativePath.EndsWith(ext, System.StringComparison.OrdinalIgnoreCase))
                ext = "";

            // Combine into a URI, adding file:// when the path has no scheme yet
            string path = Path.Combine(Application.streamingAssetsPath, relativePath + ext)
                .Replace("\\", "/");
            return path.Contains("://") ? path : "file://" + path;
        }
    }
}
