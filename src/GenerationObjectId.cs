/// <summary>
/// Names of generation prefabs (GenerationObject.nameId); each value is the name itself.
/// </summary>
public static class GenerationObjectNameId
{
    public const string StartPlace = "StartPlace";
    public const string EndPlace = "EndPlace";
    public const string Floor0 = "Floor0";
    public const string Floor0S = "Floor0S";
    public const string Platform = "Platform";
    public const string RecordWithAvatar = "RecordWithAvatar";
    public const string SlideBridge = "SlideBridge";
    public const string StandDron = "StandDron";
}

/// <summary>
/// Groups of generation prefabs (GenerationObject.groupId).
/// </summary>
public static class GenerationObjectGroupId
{
    public const string Floor = "Floor";
    public const string Pit = "Pit";
    public const string SpecialAttack = "SpecialAttack";
    public const string SwitchFloor = "SwitchFloor";
}

/// <summary>
/// Alternative groups of generation prefabs (GenerationObject.altGroupId).
/// </summary>
public static class GenerationObjectAltGroupId
{
    public const string PlatformUp = "PlatformUp";
    public const string PlatformDown = "PlatformDown";
}
