/*
 * Plays background music through a single libZPlay player and short sound effects through winmm,
 * with the master volume gating both. A music file whose extension is .ogg opens straight from
 * disk. Any other extension is decrypted into memory by FileOperations and streamed as OGG. Both
 * music paths fade from 0 up to the current master volume over the first second. Effects go either
 * through MCI, rotating six aliases X1 to X6, or through PlaySound from a byte buffer that
 * BufferSound fills and PlaySFX2 keeps pinned.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace WelnoRix
{
    class Audio
    {
        /// <summary>
        /// The first get loads the setting from FileOp.SFX, and any positive value counts as on.
        /// The setter writes only 1 or 0 to the field, so later gets skip FileOp and keep the value
        /// set here.
        /// </summary>
        public bool SFXEnabled
        {
            get
            {
                if (sfx == -1)
                    sfx = FileOp.SFX;

                if (Debug.Enabled)
                    Debug.Update("Audio", "SFXEnabled_get", sfx.ToString(), true);

                return sfx > 0;
            }
            set
            {
                if (value == true)
                    sfx = 1;
                else
                    sfx = 0;
            }
        }
        General general = new General();
        libZPlay.ZPlay player = new libZPlay.ZPlay();
        FileOperations FileOp = new FileOperations();
        /// <summary>
        /// -1 means not yet read, 0 means off and 1 means on.
        /// </summary>
        int sfx = -1;
        /// <summary>
        /// Holds the position captured by SavePosition.
        /// </summary>
        libZPlay.TStreamTime MusicPos = new libZPlay.TStreamTime();
        DateTime lastTimeVolChanged = DateTime.Now;
        int lastVolume = -1;

        #region "Set Volume / Volume / Pos"
        public void SetVolume(int value)
        {
            // Repeated calls with the same value are ignored. lastVolume starts at -1, so a first
            // call with 0 still mutes.
            if (lastVolume == value)
                return;

            if (Debug.Enabled)
                Debug.Update("Audio", "SetVolume", value.ToString());

            lastVolume = value;
            // lastVolume is updated before this call, so if it fails, a repeat call with the same
            // value returns early and does not try again. The error is logged even when Debug is
            // off.
            if (!player.SetMasterVolume(value, value))
                Debug.Update("Audio", "SetVolume", "Error:" + player.GetError(), true);
            if (Debug.Enabled)
                Debug.Update("Audio", "SetVolume", value.ToString());
        }

        public int GetVolume()
        {
            int volume = 0;
            // One variable receives both channels, so a single number comes back and the method
            // treats left and right as the same level.
            player.GetMasterVolume(ref volume, ref volume);

            if (Debug.Enabled)
                Debug.Update("Audio", "GetVolume", volume.ToString(), true);

            return volume;
        }

        public bool isMusicPlaying()
        {
            libZPlay.TStreamStatus status = new libZPlay.TStreamStatus() { };
            player.GetStatus(ref status);
            // Returns the player's play flag as reported by GetStatus.
            if (status.fPlay)
                return true;
            return false;
        }

        public void RestartBackgroundMusic()
        {
            // The guard means StartPlayback is only called when the stream is not already playing.
            if (isMusicPlaying() == false)
            {
                if (Debug.Enabled)
                    Debug.Update("Audio", "RestartBackgroundMusic", true);

                player.StartPlayback();
            }
        }

        public void SavePosition()
        {
            libZPlay.TStreamTime Pos = new libZPlay.TStreamTime() { };
            // Copies the current stream position into MusicPos.
            player.GetPosition(ref Pos);
            MusicPos = Pos;
        }
        #endregion

        #region "OGG Play"
        void PlayEncryptedOGG(string Filename)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "PlayEncryptedOGG", Filename);

            try
            {
                byte[] dataBuffer = null;
                // Fills dataBuffer with the decrypted bytes and returns how many of them
                // OpenStream should read.
                uint DataLen = FileOp.DecryptFileToByteArray(Filename, ref dataBuffer);

                #region "Decrypt File into mem"
                int volume = 0;
                #endregion

                #region "Audio Handling"
                player.OpenStream(false, false, ref dataBuffer, DataLen, libZPlay.TStreamFormat.sfOgg);

                // The current master volume becomes the target level of the fade-in below.
                player.GetMasterVolume(ref volume, ref volume);

                libZPlay.TStreamTime NowTime = new libZPlay.TStreamTime() { };
                libZPlay.TStreamTime FutureTime = new libZPlay.TStreamTime() { };

                NowTime.sec = 0;
                FutureTime.sec = 1;
                // Ramps from silence at second 0 to the master volume at second 1. For example,
                // with a master volume of 80, the level climbs from 0 to 80 during the first
                // second.
                player.SlideVolume(libZPlay.TTimeFormat.tfSecond, ref NowTime, 0, 0, libZPlay.TTimeFormat.tfSecond, ref FutureTime, volume, volume);

                player.StartPlayback();
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure in decrypting or opening is logged with its full details, whatever
                // the Debug setting, and playback is not started.
                string ErrMsg = ex.TargetSite + " - " + ex.Message + " (" + ex.Source + ") [" + ex.StackTrace + "]";
                Debug.Update("Audio", "PlayEncryptedOGG", ErrMsg);
            }

            if (Debug.Enabled)
                Debug.Update("Audio", "PlayEncryptedOGG", Filename);
        }

        public void FadeOutMusic()
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "FadeOutMusic");

            int leftVolume = 0;
            int rightVolume = 0;
            // The fade starts from the player's own volume, not the master volume.
            player.GetPlayerVolume(ref leftVolume, ref rightVolume);

            libZPlay.TStreamTime Now = new libZPlay.TStreamTime() { };
            libZPlay.TStreamTime Future = new libZPlay.TStreamTime() { };
            
            player.GetPosition(ref Now);
            // The slide ends one second after the current position. For example, at 42 s it fades
            // from the current level to 0 by 43 s. Playback itself keeps running at zero volume,
            // with no stop here.
            Future.sec = Now.sec+1;
            player.SlideVolume(libZPlay.TTimeFormat.tfSecond, ref Now, leftVolume, rightVolume, libZPlay.TTimeFormat.tfSecond, ref Future, 0, 0);


            if (Debug.Enabled)
                Debug.Update("Audio", "FadeOutMusic", Now.sec.ToString() + "," + Future.sec.ToString());
        }

        void PlayOGG(string Filename)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "PlayOGG", Filename);

            // With the master volume at 0, no file is opened at all, neither plain nor encrypted.
            if (GetVolume() > 0)
            {
                // ToUpper makes the test case-insensitive, so "x.Ogg" opens directly, while
                // "x.dat" or a name with no extension takes the decrypting path.
                if (Path.GetExtension(Filename).ToUpper() == ".OGG")
                {
                    #region "Create Player"
                    int volume = 0;
                    #endregion

                    #region "Audio Handling"
                    player.OpenFile(Filename, libZPlay.TStreamFormat.sfAutodetect);

                    player.GetMasterVolume(ref volume, ref volume);

                    libZPlay.TStreamTime NowTime = new libZPlay.TStreamTime() { };
                    libZPlay.TStreamTime FutureTime = new libZPlay.TStreamTime() { };

                    NowTime.sec = 0;
                    FutureTime.sec = 1;
                    player.SlideVolume(libZPlay.TTimeFormat.tfSecond, ref NowTime, 0, 0, libZPlay.TTimeFormat.tfSecond, ref FutureTime, volume, volume);
                    
                    player.StartPlayback();

                    #endregion
                }
                else
                    PlayEncryptedOGG(Filename);


                if (Debug.Enabled)
                    Debug.Update("Audio", "PlayOGG", Filename);
            }
        }

        public void StartBackgroundMusic(string FileName)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "StartBackgroundMusic", FileName);

            // Builds ResourcePath\music\FileName.
            string musicPath = Path.Combine(Path.Combine(general.ResourcePath, "music"), FileName);

            PlayOGG(musicPath);

            if (Debug.Enabled)
                Debug.Update("Audio", "StartBackgroundMusic", FileName);
        }

        public void PauseBackgroundMusic(bool pause)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "PauseBackgroundMusic", pause.ToString());

            if (pause)
                player.PausePlayback();
            else
                player.ResumePlayback();

            if (Debug.Enabled)
                Debug.Update("Audio", "PauseBackgroundMusic", pause.ToString());
        }

        public void StopBackgroundMusic()
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "StopBackgroundMusic");

            // Stopping and closing releases the stream, so the next StartBackgroundMusic opens the
            // file afresh.
            player.StopPlayback();
            player.Close();

            if (Debug.Enabled)
                Debug.Update("Audio", "StopBackgroundMusic");
        }
        #endregion

        #region "SFX"
        /// <summary>
        /// Values match the winmm PlaySound flags and can be combined with OR.
        /// </summary>
        [Flags]
        public enum SoundFlags
        {
            SND_SYNC = 0,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_MEMORY = 0x0004,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004,
            SND_PURGE = 0x0040
        }

        //mciSendString Win aPI
        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

        [DllImport("winmm.dll", EntryPoint = "PlaySound")]
        static extern bool PlaySound(Byte[] pszSound, IntPtr hmod, SoundFlags fdwSound);

        /// <summary>
        /// The number of the last MCI alias used. It is 0 before the first effect and then cycles
        /// from 1 to 6.
        /// </summary>
        int mediaVal;
        /// <summary>
        /// Once set, this flag never goes back to false, so from then on every alias is closed
        /// before it is reused.
        /// </summary>
        bool AllStreamsUsed;
        // The buffer PlaySFX2 hands to the player, pinned while the player reads it
        GCHandle playingBuffer;

        public void PlaySFX(string FileName)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "PlaySFX", FileName);

            if (GetVolume() > 0)
                if (SFXEnabled == true)
                {
                    // Calls one to six use X1 to X6. The seventh call wraps the counter to 1 and
                    // sets the flag, so it closes X1 and reopens it.
                    mediaVal++;
                    if (mediaVal == 7)
                    {
                        //Stop Last One and Set X to 1
                        AllStreamsUsed = true;
                        mediaVal = 1;
                    }
                    string myMediaVal = "X" + mediaVal.ToString();

                    if (AllStreamsUsed)
                    {
                        // Closing frees the alias so that the open below can reuse the name. Any
                        // effect still playing on it is cut off.
                        mciSendString("Close " + myMediaVal, null, 0, IntPtr.Zero);
                    }

                    // The path is quoted so that spaces survive MCI parsing. The file comes from
                    // ResourcePath\SFX.
                    mciSendString("open \"" + Path.Combine(Path.Combine(general.ResourcePath, "SFX"), FileName) + "\" alias " + myMediaVal, null, 0, IntPtr.Zero);
                    mciSendString("play " + myMediaVal, null, 0, IntPtr.Zero);
                }

            if (Debug.Enabled)
                Debug.Update("Audio", "PlaySFX", FileName);
        }

        public void BufferSound(string filename, ref byte[] SoundBuffer)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "BufferSound", filename);

            using (FileStream ostrm = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // Replaces the caller's array with one sized to the whole file, read in a single
                // Read call with the length cast to int.
                SoundBuffer = new byte[ostrm.Length];
                ostrm.Read(SoundBuffer, 0, (int)ostrm.Length);
            }

            if (Debug.Enabled)
                Debug.Update("Audio", "BufferSound", filename);
        }

        public void PlaySFX2(byte[] SoundBuffer)
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "PlaySFX2");

            // Effects play only when the master volume is above 0 and effects are switched on;
            // otherwise the call does nothing.
            // With SND_ASYNC the player goes on reading the buffer after the call returns, so it
            // stays pinned until the next effect replaces it.
            if (GetVolume() > 0)
                if (SFXEnabled == true)
                {
                    // The new buffer is pinned before PlaySound starts, and the previous handle is
                    // freed only after the new sound has been handed over.
                    GCHandle pinned = GCHandle.Alloc(SoundBuffer, GCHandleType.Pinned);
                    PlaySound(SoundBuffer, IntPtr.Zero, Audio.SoundFlags.SND_ASYNC | Audio.SoundFlags.SND_MEMORY);
                    if (playingBuffer.IsAllocated)
                        playingBuffer.Free();
                    playingBuffer = pinned;
                }

            if (Debug.Enabled)
                Debug.Update("Audio", "PlaySFX2");
        }
        #endregion

        #region "Stop All"
        public void StopAllSound()
        {
            if (Debug.Enabled)
                Debug.Update("Audio", "StopAllSound");

            // Closes all six effect aliases whether or not they were opened, but leaves mediaVal
            // and AllStreamsUsed unchanged.
            for (int i = 1; i < 7; i += 1)
            {
                string myMediaVal = "X" + i.ToString();
                mciSendString("Close " + myMediaVal, null, 0, IntPtr.Zero);
            }

            // Also closes the Buffer and BGMusic aliases. The libZPlay player and PlaySound are
            // not affected.
            mciSendString("Close Buffer", null, 0, IntPtr.Zero);
            mciSendString("Close BGMusic", null, 0, IntPtr.Zero);

            if (Debug.Enabled)
                Debug.Update("Audio", "StopAllSound");
        }
        #endregion
    }
}
