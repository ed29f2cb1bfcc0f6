/*
 * Fills a liquid slider in equal steps. Each DoFill tweens the slider to maxValue * passesCount /
 * passes, and OnFillCompleted then stops the particle flow and advances the pass counter. With
 * passes 3 and maxValue 1 the targets are about 0.33, 0.67 and 1; after that, further calls only
 * log. A fill in progress blocks new calls, and every tween runs on unscaled time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FinishIncubator : MonoBehaviour {

	public Slider liquidSlider;
	public GameObject liquidWave;
	public int passes = 3;
	public float fillTime = 2f;
	public ParticleSystem biomassFlow;
	
	private ParticleSystem eyeParticles;
	private Transform liquidWaveTransform;
	private int passesCount;
	private bool isFilling;

	void Start ()
	{
		liquidSlider.value = 0;
		passesCount = 1;

		// Requires a child named Eyes under biomassFlow; ClearFlow uses it without a null check.
		eyeParticles = biomassFlow.transform.FindChild("Eyes").GetComponent<ParticleSystem>();

		liquidWaveTransform = liquidWave.transform;

		ClearFlow ();
		EnableFlow (false);
	}

	public void ButtonFillClick ()
	{
		DoFill (fillTime);
	}
	
	public void ButtonResetClick ()
	{
		// Resetting reuses Start to zero the slider, return to the first pass and clear the
		// particles.
		Start();
	}
	
	public void DoFill (float fillTime = 2f, float fillDelay = 1)
	{
		// Any shorter delay, including a negative one, becomes 0.8 seconds.
		if (fillDelay < 0.8f)
		{
			fillDelay = 0.8f;
		}
		
		if (isFilling)
		{
			Debug.Log("[FinishIncubator] DoFill command skipped, cause incubator is filling now");
			
			return;
		}

		if (passesCount <= passes)
		{
			EnableFlow (true);
			isFilling = true;
			
			DOTween.To (
				() => { return liquidSlider.value; }, 
				x => { liquidSlider.value = x; }, 
				liquidSlider.maxValue * passesCount / passes, 
				fillTime)
					.SetDelay (fillDelay)
						.OnComplete (OnFillCompleted)
							.SetUpdate (true);
		}
		else
		{
			Debug.Log ("[FinishIncubator] Incubator Full");
		}
	}
	
	void OnFillCompleted ()
	{
		isFilling = false;
		EnableFlow (false);
		passesCount++;
	}
	
	void EnableFlow (bool isEnable)
	{
		if (biomassFlow != null)
		{
			biomassFlow.enableEmission = isEnable;
		}

		if (eyeParticles != null)
		{
			eyeParticles.enableEmission = isEnable;
		}
		
		if (isEnable) 
		{
			// The wave grows to full height after half a second and shrinks back over one second
			// when the flow stops.
			liquidWaveTransform.DOScaleY(1f, 0.5f).SetDelay(0.5f).SetUpdate(true);
		} 
		else
		{
			liquidWaveTransform.DOScaleY(0f, 1f).SetUpdate(true);
		}
	}
	
	void ClearFlow ()
	{
		biomassFlow.Clear();
		eyeParticles.Clear();
	}
}
