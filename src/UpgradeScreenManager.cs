/*
 * Holds inspector references for the upgrade screen. Its only behaviour turns on bubble particle
 * emission in OnIncubatorMoveInAnimFinished.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;


public class UpgradeScreenManager : MonoBehaviour
{
	public SkeletonAnimation personaAnimation;
	public ParticleSystem bubbleParticles;
	public Button backButton, doneButton;
	public Button upgradeButton, resetButton;
	public BeginScreenExpaIndicator expaIndicator;
	public Text upgradePointsCounter;
	public Text upgradeCost;
	public UpgradeScreenSkillIndicator healthBar;
	public UpgradeScreenSkillIndicator staminaBar;
	public UpgradeScreenSkillIndicator agilityBar;

	void OnIncubatorMoveInAnimFinished ()
	{
		bubbleParticles.enableEmission = true;
	}
}
