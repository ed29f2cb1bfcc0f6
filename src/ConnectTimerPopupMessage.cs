using UnityEngine;
using UnityEngine.UI;

public class ConnectTimerPopupMessage : MonoBehaviour
{
    public float startTime;

    Text _label;
    string _initText;
    float _time;

    void OnEnable()
    {
        if (_label == null)
        {
            // The label is looked up on first enable only; its first text is kept as the format
            // template with a {0} slot for the seconds left.
            _label = this.GetComponentInChildren<Text>(); //к сожалению на старте еще не подгружены локализованные данные, поэтом код здесь, а не в старте
            _initText = _label.text;
        }

        _time = startTime;
        _label.text = string.Format(_initText, _time);
    }

    void Update()
    {
        if (_time > 0)
        {
            // Unscaled time keeps the countdown running while the game is paused; at 2.3 seconds
            // left the label shows 3.
            _time -= Time.unscaledDeltaTime;
            _label.text = string.Format(_initText, Mathf.CeilToInt(_time));
        }
    }
}
