/*
 * Keeps one SWF of font samples loaded and copies their text formats onto text fields. LoadFile
 * swaps the loaded SWF only when the path changes, then indexes every named TextField child of its
 * Font symbol by child name. Set gives a field a copy of the named format, keeps the field's own
 * alignment and colour, and can fill its text from Localization. LoadFile must run first, since
 * Set does nothing before it.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using pumpkin.swf;
using pumpkin.text;

public static class FontManager {

    private static Dictionary<string, FontInfo> _fontsByName;
    private static string _path;

    public static void LoadFile(string path, string family) {
        // The file name is appended with no separator, so path must end with one; for example
        // "Fonts/" and "Main" give "Fonts/Shared_Font_Main.swf".
        LoadFile(path + string.Format("Shared_Font_{0}.swf", family));
    }

    public static void LoadFile(string path) {
        // With the same path the existing table is kept and nothing reloads. A duplicate child
        // name makes Dictionary.Add throw before _path is updated.
        if(_path != path) {
            _fontsByName = new Dictionary<string, FontInfo>();

            if(!string.IsNullOrEmpty(_path)) {
                MovieClipPlayer.unloadSwf(_path);
            }

            MovieClipPlayer.preloadSWF(path);

            pumpkin.display.MovieClip main = new pumpkin.display.MovieClip(path, "Font");

            for(int i = 0; i < main.numChildren; i++) {
                string name = main.getChildAt(i).name;
                if(!string.IsNullOrEmpty(name)) {
                    TextField textField = main.getChildAt(i) as TextField;
                    if(textField != null) {
                        _AddFont(new FontInfo(name, textField.textFormat));
                    }
                }
            }
            _path = path;
        }
    }

    public static void Set(TextField text, string font) {
        Set(text, null, font);
    }

    public static void Set(TextField text, string key, string font) {
        Set(text, key: key, args: null, font: font);
    }

    /// <summary>
    /// A single null arg still becomes a one-element array, so the formatting Localization.Get
    /// overload is used.
    /// </summary>
    public static void Set(TextField text, string key, object arg, string font) {
        Set(text, key, new object[] { arg }, font);
    }

    public static void Set(TextField text, string key, object[] args, string font) {
        // Before any LoadFile, neither the field's format nor its text changes.
        if(_fontsByName == null) {
            return;
        }

        // A copy is made so changing align and color does not change the shared format kept in the
        // table.
        // A font missing from the font file keeps the field's own format.
        TextFormat textFormat = _Clone(_fontsByName.ContainsKey(font) ? _fontsByName[font].textFormat : text.textFormat);

        textFormat.align = text.textFormat.align;
        textFormat.color = text.textFormat.color;

        text.textFormat = textFormat;
        if(key != null) {
            text.text = args == null ? Localization.Get(key) : Localization.Get(key, args);
        }
    }

    /// <summary>
    /// Makes a shallow copy of public fields only: properties and private fields are not copied,
    /// and reference-type fields stay shared with the source.
    /// </summary>
    private static T _Clone<T>(T obj) where T : new() {
        T result = new T();
        FieldInfo[] fi = obj.GetType().GetFields();
        for(var i = 0; i < fi.Length; i++) {
            fi[i].SetValue(result, fi[i].GetValue(obj));
        }
        return result;
    }

    private static void _AddFont(FontInfo fi) {
        _fontsByName.Add(fi.name, fi);
    }

    public class FontInfo {

        public string name;
        public TextFormat textFormat;

        public FontInfo(string name, TextFormat textFormat) {
            this.name = name;
            this.textFormat = textFormat;
        }
    }

}
