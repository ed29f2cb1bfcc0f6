/// <summary>
/// Phrase entry with optional font name, and letter spacing that stays NaN when unset.
/// </summary>
public class PhraseInfo : Localization.BasePhraseInfo {

    [Parse]
    public string font;

    [Parse]
    public float letterSpacing = float.NaN;
}
