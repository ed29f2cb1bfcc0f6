/*
 * Data carrier for one popup: the name of the popup object it targets, plus an optional header,
 * title and sprite, where null keeps the prefab's content.
 */
using UnityEngine;

public class PopupMessageData
{
    public string name;
    public string header;
    public string title;
    public Sprite sprite;

    public PopupMessageData(string name, string header = null, string title = null, Sprite sprite = null)
    {
        this.name = name;
        this.header = header;
        this.title = title;
        this.sprite = sprite;
    }
    
    public override string ToString()
    {
        // Logs only whether sprite is null, not the sprite itself.
        return string.Format("PopupMessageData object: [name={0}, header={1}, title={2}, sprite(is null?)={3}]", name, header, title, sprite == null);
    }
}
