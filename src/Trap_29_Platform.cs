/// <summary>
/// A Trap that, after base spawn handling, sets _isCreateExplaPlace each spawn.
/// </summary>
public class Trap_29_Platform : Trap
{
	protected override void OnSpawn ()
	{
		base.OnSpawn ();
		_isCreateExplaPlace = true;
	}
}
