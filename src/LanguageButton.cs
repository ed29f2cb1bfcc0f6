/*
 * A toggle for one language. Awake reads its icon and native name from storage and switches it on
 * if it is the active language. A pointer click switches it on and asks GUIManager to change the
 * language.
 */
using ZenmeNix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour, IPointerClickHandler
{
    public string languageID;
    public Image ico;
    public Text label;
    private Toggle _toggle;
    private StorageProperty.LanguageDetail _detail;

    private void Setup()
    {
        _toggle = GetComponent<Toggle>();

        // The detail is used without a null check, so languageID must name a language that storage
        // knows.
        _detail = Reference.storage.GetLanguageDetail(languageID);
        ico.sprite = _detail.icoSprite;
        label.text = _detail.localName;
        _toggle.isOn = languageID == Reference.storage.activeLanguage;
    }

    void Awake()
    {
        Setup();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _toggle.isOn = true;
        GUIManager.ChangeLanguage(languageID);
    }
}
