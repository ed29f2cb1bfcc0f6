/// <summary>
/// A sound group of AudioManager (SFX, MUSIC or GUI): its on/off switch, which AudioManager.Save
/// keeps, and its volume.
/// </summary>
public class AudioGroupDetail
{
    public AudioOption group;
    public bool active = true;
    public float volume = 1f;

    public AudioGroupDetail(AudioOption group)
    {
        this.group = group;
    }
}
