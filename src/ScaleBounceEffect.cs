using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[RequireComponent(typeof(Animator))]
public class ScaleBounceEffect : MonoBehaviour {

	[SerializeField]
	[Tooltip("Ссылка на контроллер, который управляет визуальным эффектом")]
	private RuntimeAnimatorController animatorController;

	private Animator animatorComponent;
	private Text textComponent;

	private string tmpTextValue;
	private int bounceHash;
	
	void Awake () 
	{
		// Подгружаем компоненты для удобного доступа к ним
		animatorComponent = GetComponent<Animator>();
		textComponent = GetComponent<Text>();
	}

	void Start () 
	{
		// Назначаем нужный визуальному эффекту аниматор
		animatorComponent.runtimeAnimatorController = animatorController;

		// Captures the starting text so the first frame does not bounce.
		tmpTextValue = textComponent.text;

		bounceHash = Animator.StringToHash ("bounce");
	}

	/// <summary>
	/// LateUpdate sees text changed by other scripts' Update in the same frame. Several changes
	/// within one frame give one trigger.
	/// </summary>
	void LateUpdate () 
	{
		// При каждом апдейте компонента проверяем, было изменено его значение или множество раз
		if (tmpTextValue != textComponent.text)
		{
			tmpTextValue = textComponent.text;

			// В случае, если текст по каким-то причинам был изменен, то запускаем перезапус анимации
			animatorComponent.SetTrigger (bounceHash);
		}
	}
}
