/*
 * Drives Program.audio, the one static Audio instance, through music and sound-effect calls,
 * checking isMusicPlaying and the private int field mediaVal read through Priv.Get. Because every
 * test shares that instance, each one sets the volume before relying on it.
 */
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// Job 17: music and sound effects through Audio, the program's one instance
    /// </summary>
    public class AudioTests : GameTest
    {
        static int EffectsPlayed()
        {
            // A change in mediaVal is taken as an effect having played; its actual value is never
            // asserted.
            return Priv.Get<int>(Program.audio, "mediaVal");
        }

        [Fact]
        public void MusicStartsPausesResumesFadesAndStops()
        {
            Program.audio.SetVolume(80);
            Program.audio.StartBackgroundMusic("level1.ogg");
            Assert.True(Program.audio.isMusicPlaying());

            Program.audio.PauseBackgroundMusic(true);
            Assert.False(Program.audio.isMusicPlaying());
            Program.audio.PauseBackgroundMusic(false);
            Assert.True(Program.audio.isMusicPlaying());

            Program.audio.FadeOutMusic();
            Program.audio.StopBackgroundMusic();
            Assert.False(Program.audio.isMusicPlaying());
            // nothing is open after a stop, so the restart timer has nothing to play
            Program.audio.RestartBackgroundMusic();
            Assert.False(Program.audio.isMusicPlaying());
        }

        [Fact]
        public void NothingPlaysAtVolumeZeroOrWithEffectsOffOrFromAMissingFile()
        {
            // the volume goes from 50 to 0
            Program.audio.SetVolume(50);
            Program.audio.SetVolume(0);
            // The snapshot is taken after the volume reaches 0, so each later Equal means the
            // calls in between left mediaVal untouched.
            int effects = EffectsPlayed();
            Program.audio.PlaySFX("hover.wav");
            Program.audio.StartBackgroundMusic("title.ogg");
            Assert.Equal(effects, EffectsPlayed());
            Assert.False(Program.audio.isMusicPlaying());

            Program.audio.SetVolume(50);
            Program.audio.SFXEnabled = false;
            Program.audio.PlaySFX("hover.wav");
            Assert.Equal(effects, EffectsPlayed());

            Program.audio.SFXEnabled = true;
            Program.audio.PlaySFX("hover.wav");
            // NotEqual rather than effects + 1, so any change of mediaVal passes.
            Assert.NotEqual(effects, EffectsPlayed());

            Program.audio.StartBackgroundMusic("missing.ogg");
            Assert.False(Program.audio.isMusicPlaying());
        }
    }
}
