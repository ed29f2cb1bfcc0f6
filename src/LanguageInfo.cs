/// <summary>
/// Language settings whose letter spacing values stay NaN unless an attribute sets them.
/// </summary>
public class LanguageInfo : Localization.BaseLanguageInfo {

    [Parse]
    public float letterSpacing = float.NaN;

    [Parse]
    public float letterSpacingHei = float.NaN;
}
