// Stand-in for the RenderHeads AVPro Video plug-in: MediaPlayer is a playback clock over the MP4's duration; no video is decoded or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None,
        LoadFailed
    }

    public class MediaPlayerEvent
    {
        public enum EventType
        {
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Error
        }

        private readonly List<Action<MediaPlayer, EventType, ErrorCode>> listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> listener)
        {
            listeners.Add(listener);
        }

        internal void Invoke(MediaPlayer mp, EventType et, ErrorCode code)
        {
            foreach (var listener in listeners.ToArray())
            {
                try
                {
                    listener(mp, et, code);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public interface IMediaControl
    {
        void Play();
        void Pause();
        void Stop();
        void Rewind();
        void Seek(float timeMs);
        void SeekFast(float timeMs);
        bool IsPlaying();
        bool IsMuted();
        void MuteAudio(bool mute);
        void SetVolume(float volume);
        float GetVolume();
        void SetPlaybackRate(float rate);
        float GetCurrentTimeMs();
        void CloseVideo();
        /// <summary>LoadFailed once the media could not be opened, until the next open or close.</summary>
        ErrorCode GetLastError();
    }

    public interface IMediaInfo
    {
        /// <summary>0 until the media is ready.</summary>
        float GetDurationMs();
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToStreamingAssetsFolder
        }

        public string m_VideoPath;
        private readonly MediaPlayerEvent events = new MediaPlayerEvent();
        private static readonly HttpClient http = new HttpClient();

        [NonSerialized]
        private Task<double> loading;          // the duration being read, ms
        [NonSerialized]
        private CancellationTokenSource cancel;
        private bool ready, playing, playWhenReady, startRaised;
        private double timeMs, durationMs;
        private float rate = 1f, volume = 1f;
        private bool muted;
        private ErrorCode lastError;
        private readonly List<MediaPlayerEvent.EventType> pending = new List<MediaPlayerEvent.EventType>();

        public IMediaControl Control { get { return this; } }
        public IMediaInfo Info { get { return this; } }
        public MediaPlayerEvent Events { get { return events; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            m_VideoPath = path;
            playWhenReady = autoPlay;
            cancel = new CancellationTokenSource();
            Uri uri;
            if (location == FileLocation.AbsolutePathOrURL && Uri.TryCreate(path, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                CancellationToken token = cancel.Token;
                loading = Task.Run(() => ReadUrl(uri, token));
            }
            else
            {
                try
                {
                    string file = location == FileLocation.RelativeToStreamingAssetsFolder
                        ? Path.Combine(Application.streamingAssetsPath ?? "", path) : path;
                    if (file.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(file, UriKind.Absolute, out uri))
                        file = uri.LocalPath;
                    using (FileStream s = File.OpenRead(file))
                        loading = Task.FromResult(ReadDurationMs(s));
                }
                catch (Exception e)
                {
                    loading = Task.FromException<double>(e);
                }
            }
            return true;
        }

        public void Stop()
        {
            playing = false;
            playWhenReady = false;
        }

        public void CloseVideo()
        {
            if (cancel != null)
                cancel.Cancel();
            cancel = null;
            loading = null;
            ready = playing = playWhenReady = startRaised = false;
            timeMs = durationMs = 0;
            lastError = ErrorCode.None;
            pending.Clear();
        }

        void OnDestroy()
        {
            CloseVideo();
        }

        void Update()
        {
            if (loading != null && loading.IsCompleted)
            {
                Task<double> done = loading;
                loading = null;
                if (done.Status == TaskStatus.RanToCompletion)
                {
                    durationMs = done.Result;
                    ready = true;
                    pending.Add(MediaPlayerEvent.EventType.ReadyToPlay);
                    if (playWhenReady)
                        StartPlaying();
                    pending.Add(MediaPlayerEvent.EventType.FirstFrameReady);
                }
                else
                {
                    Exception e = done.Exception != null ? done.Exception.GetBaseException() : null;
                    Debug.Log("[AVProVideo] cannot open " + m_VideoPath + ": " + (e != null ? e.Message : "cancelled"));
                    playWhenReady = false;
                    lastError = ErrorCode.LoadFailed;
                    pending.Add(MediaPlayerEvent.EventType.Error);
                }
            }
            bool finished = false;
            if (playing)
            {
                timeMs = Math.Max(0, timeMs + Time.deltaTime * rate * 1000.0);
                if (timeMs >= durationMs)
                {
                    timeMs = durationMs;
                    playing = false;
                    finished = true;
                }
            }
            var raise = pending.ToArray();
            pending.Clear();
            foreach (var et in raise)
                events.Invoke(this, et, et == MediaPlayerEvent.EventType.Error ? ErrorCode.LoadFailed : ErrorCode.None);
            if (finished)
                events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }

        private void StartPlaying()
        {
            // At the end this finishes again on the next frame.
            playWhenReady = false;
            playing = true;
            if (!startRaised)
            {
                startRaised = true;
                pending.Add(MediaPlayerEvent.EventType.Started);
            }
        }

        void IMediaControl.Play()
        {
            if (ready)
                StartPlaying();
            else if (loading != null)
                playWhenReady = true;
        }

        void IMediaControl.Pause()
        {
            Stop();
        }

        void IMediaControl.Stop()
        {
            Stop();
        }

        void IMediaControl.Rewind()
        {
            timeMs = 0;
        }

        void IMediaControl.Seek(float ms)
        {
            timeMs = Math.Min(Math.Max(ms, 0), durationMs);
        }

        void IMediaControl.SeekFast(float ms)
        {
            timeMs = Math.Min(Math.Max(ms, 0), durationMs);
        }

        bool IMediaControl.IsPlaying()
        {
            return playing;
        }

        bool IMediaControl.IsMuted()
        {
            return muted;
        }

        /// <summary>
        /// Volume and mute are only stored and read back here, and no sound plays, unlike the
        /// plug-in, which applies them to its audio output.
        /// </summary>
        void IMediaControl.MuteAudio(bool mute)
        {
            muted = mute;
        }

        void IMediaControl.SetVolume(float v)
        {
            volume = v;
        }

        float IMediaControl.GetVolume()
        {
            return volume;
        }

        void IMediaControl.SetPlaybackRate(float r)
        {
            rate = r;
        }

        float IMediaControl.GetCurrentTimeMs()
        {
            return (float)timeMs;
        }

        void IMediaControl.CloseVideo()
        {
            CloseVideo();
        }

        ErrorCode IMediaControl.GetLastError()
        {
            return lastError;
        }

        float IMediaInfo.GetDurationMs()
        {
            return (float)durationMs;
        }

        private static double ReadUrl(Uri uri, CancellationToken token)
        {
            using (HttpResponseMessage response = http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token).GetAwaiter().GetResult())
            {
                if ((int)response.StatusCode >= 400)
                    throw new IOException("HTTP " + (int)response.StatusCode);
                using (Stream s = response.Content.ReadAsStream(token))
                    return ReadDurationMs(s);
            }
        }

        /// <summary>Duration in ms from the movie header: the mvhd box inside the top-level moov box.</summary>
        private static double ReadDurationMs(Stream s)
        {
            byte[] b = new byte[65536];
            long left = long.MaxValue;          // bytes left in the file, then in moov
            bool inMoov = false;
            while (left >= 8 && Read(s, b, 8, false))
            {
                long size = Be(b, 0, 4), header = 8;
                string type = System.Text.Encoding.ASCII.GetString(b, 4, 4);
                if (size == 1)
                {
                    Read(s, b, 8, true);
                    size = Be(b, 0, 8);
                    header = 16;
                }
                else if (size == 0)
                    size = left;
                if (size < header || size > left)
                    break;
                if (type == "moov" && !inMoov)
                {
                    inMoov = true;
                    left = size == long.MaxValue ? size : size - header;
                    continue;
                }
                if (type == "mvhd" && inMoov)
                {
                    Read(s, b, 4, true);
                    bool v1 = b[0] == 1;
                    Read(s, b, v1 ? 28 : 16, true);
                    long scale = Be(b, v1 ? 16 : 8, 4), duration = Be(b, v1 ? 20 : 12, v1 ? 8 : 4);
                    if (scale == 0)
                        break;
                    return duration * 1000.0 / scale;
                }
                for (long n = size - header; n > 0; n -= b.Length)
                {
                    if (s.CanSeek)
                    {
                        s.Seek(n, SeekOrigin.Current);
                        break;
                    }
                    Read(s, b, (int)Math.Min(n, b.Length), true);
                }
                if (left != long.MaxValue)
                    left -= size;
            }
            throw new InvalidDataException("no movie header (moov/mvhd)");
        }

        private static long Be(byte[] b, int at, int n)
        {
            long v = 0;
            for (int i = 0; i < n; i++)
                v = (v << 8) | b[at + i];
            return v;
        }

        /// <summary>Reads n bytes; false at a clean end of stream unless they are required.</summary>
        private static bool Read(Stream s, byte[] b, int n, bool required)
        {
            int got = 0, r;
            while (got < n && (r = s.Read(b, got, n - got)) > 0)
                got += r;
            if (got == n)
                return true;
            if (got > 0 || required)
                throw new EndOfStreamException();
            return false;
        }
    }
}
