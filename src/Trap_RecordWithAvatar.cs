/*
 * A trap that marks the nearest leaderboard rival's record. It shows that rival's name and avatar,
 * or a localized today's-highscore label when the entry belongs to the local user. The avatar
 * starts as a default sprite and is polled once a second until the entry's image has loaded. The
 * first Persona to touch the trap plays the tap animation and collects the attached biomass. When
 * the record is the local user's own, it also sends DISTANCE_RECORD_CHECKPOINT_PASSED.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class Trap_RecordWithAvatar : Trap 
{
	private Biomass _biomass;
	private bool _collect;
	private SocialStorage.CachedLeaderboardEntry _leaderbordEntry;

	public Sprite defaultAvatarSprite;
	public Image avatar;
	public Text nickname;

	protected override void Awake ()
	{
		base.Awake ();
		_biomass = transform.Find ("Biomass3").GetComponent<Biomass> ();
		
		SpriteSelect (transform.Find ("Clone").GetComponent<Spine.Unity.SkeletonAnimation> ());
	}

	protected override void OnSpawn ()
	{
		SpritePlay ("main", true);
		// Reset on every spawn so the trap can be collected again after reuse.
		_collect = false;
	}

	protected override void OnPostSpawn ()
	{
		base.OnPostSpawn ();		
		_leaderbordEntry = SocialStorage.Instance.GetNearestRaceChaser ();
		if (_leaderbordEntry != null)
		{
			avatar.sprite = defaultAvatarSprite;
			nickname.text = Social.localUser.id == _leaderbordEntry.user.id ? Localization.Get ("todaysHighscore") : _leaderbordEntry.user.userName;
			InvokeRepeating ("UpdateUserImage", 0, 1);
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		if (!_collect)
		{
			Persona p = col.GetComponent<Persona> ();
			if (p != null)
            {
                SpritePlay("after_tap", false);
                _biomass.CollectThis();
                _collect = true;
                if (_leaderbordEntry != null && Social.localUser.id == _leaderbordEntry.user.id)
                    Reference.mess.Send(GameEvent.DISTANCE_RECORD_CHECKPOINT_PASSED);
            }
		}
	}

	void UpdateUserImage ()
	{
		Texture2D image = _leaderbordEntry.user.image;
		if (image != null)
		{
			avatar.sprite = Sprite.Create (image, new Rect (0, 0, image.width, image.height), new Vector2 (0.5f, 0.5f));
			CancelInvoke ("UpdateUserImage");
		}
	}
}
