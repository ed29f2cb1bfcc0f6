/// <summary>
/// How a sound plays. One group flag (SFX, MUSIC, GUI; SFX when none) picks the volume and on/off
/// switch of AudioManager; LOOP repeats it; ONLY_ONE plays it on the owner's single channel, where
/// a new sound replaces the old one and the same sound keeps playing unless OVERRIDE restarts it;
/// FOLLOW keeps it at the given transform and FOLLOW_STOP stops it when that transform is gone or
/// inactive; PLAY_3D marks it as positioned in the world.
/// </summary>
[System.Flags]
public enum AudioOption
{
    NONE = 0,
    SFX = 1,
    MUSIC = 2,
    GUI = 4,
    LOOP = 8,
    ONLY_ONE = 16,
    OVERRIDE = 32,
    FOLLOW = 64,
    FOLLOW_STOP = 128,
    PLAY_3D = 256,
}
