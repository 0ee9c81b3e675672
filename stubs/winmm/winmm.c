/*
 * Stand-in for Windows' multimedia library winmm.dll, which Audio.cs calls through DllImport for its
 * sound effects (mciSendString and PlaySound). Sound output is a device: this plays nothing, it prints
 * each command or sound it is given. The build makes it with gcc as libwinmm.so beside the exe, where
 * Mono finds it for DllImport("winmm.dll").
 */
#include <stdio.h>
#include <string.h>

int mciSendString(const char *command, char *buffer, int bufferSize, void *hwndCallback)
{
    printf("winmm: mciSendString %s\n", command ? command : "");
    fflush(stdout);
    if (buffer != NULL && bufferSize > 0)
        buffer[0] = '\0';
    return 0;
}

int PlaySound(const unsigned char *sound, void *hmod, unsigned int flags)
{
    /* a RIFF wave in memory gives its length less 8 at bytes 4 to 7 */
    if (sound != NULL && memcmp(sound, "RIFF", 4) == 0)
        printf("winmm: PlaySound %u byte wave, flags 0x%x\n",
               (sound[4] | sound[5] << 8 | sound[6] << 16 | (unsigned int)sound[7] << 24) + 8, flags);
    else
        printf("winmm: PlaySound, flags 0x%x\n", flags);
    fflush(stdout);
    return sound != NULL;
}
