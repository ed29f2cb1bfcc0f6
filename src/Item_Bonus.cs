/*
 * A floating pickup that offers one randomly chosen bonus. OnSpawn starts an endless bob and a
 * frame color cycle, hides the front highlight and picks the bonus from the child icons. Touch
 * start and finish pulse the icon and the highlight, and touch end spends the bonus and hides the
 * container. OnDespawn kills the looping tweens so they do not outlive the pooled instance.
 */
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public class Item_Bonus : Trap
{
    private string _bonusName;
    private Transform _container;
    private Transform _itemBonus;
    private tk2dBaseSprite _itemBonusFrameFront;
    private Sequence _sequenceFrame;

    protected override void Awake()
    {
        base.Awake();
        _container = transform.Find("Container");
        _itemBonus = transform.Find("Container/Bonus/Bonus");
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        _itemBonus.parent.localPosition = Vector3.zero;
        // Relative tween: the icon holder rises 100 units in one second and yoyos back without
        // end; the zero reset above keeps the bob from drifting across reuses.
        HOTween.To(_itemBonus.parent, 1, new TweenParms().Prop("localPosition", new Vector3(0, 100, 0), true).Loops(-1, LoopType.Yoyo).Ease(EaseType.EaseInOutSine));
        _itemBonusFrameFront = _container.Find("Bonus/FrameFront").GetComponent<tk2dBaseSprite>();
        var color = _itemBonusFrameFront.color;
        color.a = 0;
        _itemBonusFrameFront.color = color;
        
        var bonusFrame = _container.Find("Bonus/Frame").GetComponent<tk2dBaseSprite>();
        bonusFrame.color = new Color(0.53f, 0.57f, 0.6f);
        // Each loop lasts 0.45 seconds: to white, to light blue, then back to the grey set just
        // above, whose value is read when the third tween is built.
        _sequenceFrame = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
        _sequenceFrame.Append(HOTween.To(bonusFrame, 0.15f, new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseInOutSine)));
        _sequenceFrame.Append(HOTween.To(bonusFrame, 0.15f, new TweenParms().Prop("color", new Color(0.6f, 0.8f, 1f)).Ease(EaseType.EaseInOutSine)));
        _sequenceFrame.Append(HOTween.To(bonusFrame, 0.15f, new TweenParms().Prop("color", bonusFrame.color).Ease(EaseType.EaseInOutSine)));
        _sequenceFrame.Play();
        
        _container.gameObject.SetActive(true);
        _SelectBonus();
    }

    public override void OnTouchStart(Touch t)
    {
        _itemBonus.parent.localScale = Vector3.one;
        // Pulses the icon to 1.15 scale and fades the front frame in over 0.13 seconds;
        // OnTouchFinish runs the same tweens back.
        HOTween.To(_itemBonus.parent, 0.13f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1)).AutoKill(true));
        var color = _itemBonusFrameFront.color;
        color.a = 1;
        HOTween.To(_itemBonusFrameFront, 0.13f, new TweenParms().Prop("color", color).AutoKill(true));
        
    }

    public override void OnTouchFinish(Touch t)
    {
        HOTween.To(_itemBonus.parent, 0.13f, new TweenParms().Prop("localScale", Vector3.one).AutoKill(true));
        var color = _itemBonusFrameFront.color;
        color.a = 0;
        HOTween.To(_itemBonusFrameFront, 0.13f, new TweenParms().Prop("color", color).AutoKill(true));
    }

    public override void OnTouchEnd(Touch t)
    {
        // _bonusName is null when no bonus was available or after a use, so only the first touch
        // end of a spawn spends anything.
        if (_bonusName != null)
        {
            Reference.level.TryUseTimeItem(_bonusName);
            _SelectBonusHide();
            // Falls back to "HelperDefault" when the Sounds component has no clip named after the
            // bonus.
            sounds.Play(sounds.IsSound(_bonusName) ? _bonusName : "HelperDefault");
            _bonusName = null;
        }
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();
        _bonusName = null;
        if (_sequenceFrame != null)
        {
            _sequenceFrame.Kill();
        }
        if (_itemBonus != null)
        {
            HOTween.Kill(_itemBonus.parent);
            HOTween.Kill(_container.Find("Bonus/Frame").GetComponent<tk2dBaseSprite>());
        }
    }

    void _SelectBonusHide()
    {
        _container.gameObject.SetActive(false);
    }

    void _SelectBonus()
    {
        var level = Reference.storage.level;
        var activeBonus = Reference.storage.activeBonus;
        var gameItems = Reference.storage.gameItems;
        // Candidates are the names of icon children whose game item is active, excluding any
        // bought without a timer whose requireLevel the stored level meets. First throws if a
        // child name has no matching game item, so every icon must be listed in gameItems.
        var isNotUsedActiveBonus = _itemBonus.GetChilds().Select(p => p.name).Where(p => gameItems.First(n => n.name == p).isActive).Where(p => !activeBonus.Any(y => y.name == p && y.isBuyWithoutTimer
         && level >= y.requireLevel)).ToArray();

        if (isNotUsedActiveBonus.Length > 0)
        {
            // Random.Range with int bounds excludes the maximum, so three candidates give index 0,
            // 1 or 2.
            _bonusName = isNotUsedActiveBonus[Random.Range(0, isNotUsedActiveBonus.Length)];
            foreach (var c in _itemBonus.GetChilds())
            {
                c.gameObject.SetActive(_bonusName == c.name);
            }
        }
        else
        {
            // With no candidate every icon is hidden, and touches spend nothing.
            _bonusName = null;
            foreach (var c in _itemBonus.GetChilds())
            {
                c.gameObject.SetActive(false);
            }
        }
    }
}
