// Stand-in for the Unity engine (not Unity itself): audio clips and the web request that reads a local file.
// It decodes no audio: a clip holds the bytes that were read.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { WAV, MPEG, OGGVORBIS }

    public class AudioClip : Object
    {
        public AudioClip(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        internal byte[] Data { get; private set; }

        /// <summary>
        /// Reads the file at the URL's local path at once, so the result is set before this
        /// returns; Unity sends the request and completes it over later frames.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                Data = File.ReadAllBytes(new Uri(url).LocalPath);
                result = Result.Success;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                result = Result.ConnectionError;
                error = exception.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri);
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) =>
            new AudioClip(www.Data) { name = Path.GetFileNameWithoutExtension(new Uri(www.url).LocalPath) };
    }
}
