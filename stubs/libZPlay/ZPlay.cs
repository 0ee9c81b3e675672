// Stand-in for the third-party ZPlay music library (namespace libZPlay) that Audio.cs plays its music
// through; no package registry serves it. Sound output is a device, so this plays nothing: it keeps the
// state Audio reads back (master and player volume, the open file or stream, playing or paused, the
// position in seconds), prints what it is asked to play and fails to open a file that is not there. Only
// the members Audio calls are here.
using System;
using System.Diagnostics;
using System.IO;

namespace libZPlay
{
    public enum TStreamFormat
    {
        sfAutodetect,
        sfOgg
    }

    public enum TTimeFormat
    {
        tfSecond
    }

    public struct TStreamTime
    {
        /// <summary>
        /// libZPlay's TStreamTime also carries milliseconds, samples and an hours-minutes-seconds
        /// field; this stub holds whole seconds only.
        /// </summary>
        public uint sec;
    }

    public struct TStreamStatus
    {
        public bool fPlay;
    }

    public class ZPlay
    {
        private int masterLeft = 100;
        private int masterRight = 100;
        private string error = "";
        private bool open;
        private bool playing;
        private bool paused;
        private readonly Stopwatch clock = new Stopwatch();

        // the last volume slide: from (startLeft, startRight) at startSec to (endLeft, endRight) at endSec
        private uint slideStart, slideEnd;
        private int startLeft = 100, startRight = 100, endLeft = 100, endRight = 100;

        public string GetError()
        {
            return error;
        }

        public bool SetMasterVolume(int LeftVolume, int RightVolume)
        {
            if (LeftVolume < 0 || LeftVolume > 100 || RightVolume < 0 || RightVolume > 100)
            {
                error = "Volume must be from 0 to 100.";
                return false;
            }
            masterLeft = LeftVolume;
            masterRight = RightVolume;
            return true;
        }

        public void GetMasterVolume(ref int LeftVolume, ref int RightVolume)
        {
            LeftVolume = masterLeft;
            RightVolume = masterRight;
        }

        public void GetPlayerVolume(ref int LeftVolume, ref int RightVolume)
        {
            uint now = Seconds;
            LeftVolume = Slide(now, startLeft, endLeft);
            RightVolume = Slide(now, startRight, endRight);
        }

        private int Slide(uint now, int from, int to)
        {
            if (now <= slideStart)
                return from;
            if (now >= slideEnd)
                return to;
            return from + (int)((to - from) * (long)(now - slideStart) / (slideEnd - slideStart));
        }

        public bool SlideVolume(TTimeFormat fFormatStart, ref TStreamTime TimeStart, int StartVolumeLeft, int StartVolumeRight,
            TTimeFormat fFormatEnd, ref TStreamTime TimeEnd, int EndVolumeLeft, int EndVolumeRight)
        {
            if (!open)
            {
                error = "No stream is open.";
                return false;
            }
            slideStart = TimeStart.sec;
            slideEnd = TimeEnd.sec;
            startLeft = StartVolumeLeft;
            startRight = StartVolumeRight;
            endLeft = EndVolumeLeft;
            endRight = EndVolumeRight;
            return true;
        }

        public bool OpenFile(string FileName, TStreamFormat nFormat)
        {
            Close();
            // Any existing file opens here, whatever its content or nFormat; libZPlay fails to
            // open a file it cannot decode.
            if (!File.Exists(FileName))
            {
                error = "File not found: " + FileName;
                return false;
            }
            open = true;
            Report("open " + FileName);
            return true;
        }

        public bool OpenStream(bool Buffered, bool Dynamic, ref byte[] MemStream, uint StreamSize, TStreamFormat nFormat)
        {
            Close();
            // Any non-empty byte array is accepted without being decoded, unlike libZPlay, which
            // fails on data it cannot decode.
            if (MemStream == null || StreamSize == 0 || StreamSize > MemStream.Length)
            {
                error = "The stream is empty.";
                return false;
            }
            open = true;
            Report("open a " + StreamSize + " byte stream");
            return true;
        }

        public bool StartPlayback()
        {
            if (!open)
            {
                error = "No stream is open.";
                return false;
            }
            if (!playing)
            {
                clock.Reset();
                Report("play");
            }
            playing = true;
            paused = false;
            clock.Start();
            return true;
        }

        public bool PausePlayback()
        {
            if (!playing)
                return false;
            paused = true;
            clock.Stop();
            Report("pause");
            return true;
        }

        public bool ResumePlayback()
        {
            if (!playing)
                return false;
            paused = false;
            clock.Start();
            Report("resume");
            return true;
        }

        public bool StopPlayback()
        {
            if (playing)
                Report("stop");
            playing = false;
            paused = false;
            clock.Reset();
            return true;
        }

        public bool Close()
        {
            StopPlayback();
            open = false;
            return true;
        }

        public void GetStatus(ref TStreamStatus status)
        {
            status.fPlay = playing && !paused;
        }

        public void GetPosition(ref TStreamTime pTime)
        {
            pTime.sec = Seconds;
        }

        private static void Report(string what)
        {
            Console.WriteLine("libZPlay: " + what);
        }

        private uint Seconds
        {
            get { return (uint)clock.Elapsed.TotalSeconds; }
        }
    }
}
