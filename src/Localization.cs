/*
 * Loads phrase tables for several languages from XML text assets and looks up phrases by id. Each
 * child of an XML root is one language, merged into a LanguageInfo found by name or alias. Its
 * [Parse]-marked public fields are filled by reflection from same-named attributes, and its key
 * elements, nested at any depth, go into its phrases table. A missing id falls back through the
 * alt language and then the basic one. SetActiveLanguage must run after loading, because the
 * overloads without a language read the active one and fail when it is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using UnityEngine;

/// <summary>
/// Локализация
/// </summary>
public static class Localization {

    private static LanguageInfo _activeLocalization;
    /// <summary>
    /// Локализация по-умолчанию
    /// </summary>
    private static LanguageInfo _basicLocalization;

    /// <summary>
    /// Each child element name is lowercased before comparison, so a value with capitals never
    /// matches; with the default, &lt;Key&gt; and &lt;KEY&gt; both count as phrases.
    /// </summary>
    private static string TAG_KEY_NAME = "key";
    /// <summary>
    /// Массив, который разделяет элементы в строке
    /// </summary>
    private static char[] ARRAY_SEPARATE = new char[] { ',' };
    /// <summary>
    /// Lookups take the first language in this list that matches by name or alias.
    /// </summary>
    private static List<LanguageInfo> _loc = new List<LanguageInfo>();

    public static void LoadAll(string path) {
        _Load(path, true);
    }

    public static void LoadSingle(string path) {
        _Load(path, false);
    }

	/// <summary>
	/// The arguments become { string.Empty }, so {0} in the phrase formats as empty text, and an
	/// unknown id gives string.Empty.
	/// </summary>
	public static string Get(string id) {
		return _Get(_activeLocalization, id);
	}

    /// <summary>
    /// With two string arguments the compiler prefers Get(language, id) over this params form, so
    /// Get("title", "x") looks up id "x" in language "title"; pass an object[] to format a single
    /// string.
    /// </summary>
    public static string Get(string id, params object[] args) {
        return _Get(_activeLocalization, id, args);
    }

	public static string Get(string language, string id) {
		return _Get(_GetLanguageInfo(language), id);
	}

    /// <summary>
    /// Returns null when neither the active language nor its fallbacks hold the id.
    /// </summary>
    public static PhraseInfo GetInfo(string id) {
        return _GetPhraseInfo(_activeLocalization, id);
    }

    public static PhraseInfo GetInfo(string language, string id) {
        return _GetPhraseInfo(_GetLanguageInfo(language), id);
    }

    public static LanguageInfo GetLanguageInfo() {
        return _activeLocalization;
    }

    public static LanguageInfo GetLanguageInfo(string languageName) {
        LanguageInfo li;
        _TryGetLanguageInfo(languageName, out li);
        return li;
    }

    public static bool ContainsLanguage(string name) {
        LanguageInfo li;
        return _TryGetLanguageInfo(name, out li);
    }

    public static bool IsActiveLanguage(string name) {
        if(_activeLocalization != null) {
            return _CheckLanguageInfo(name, _activeLocalization);
        }
        return false;
    }

	/// <summary>
	/// An unknown name keeps the previous language, or falls back to the basic one when none is
	/// active.
	/// </summary>
	public static void SetActiveLanguage(string name) {
        if (string.IsNullOrEmpty(name)) {
            throw new ArgumentException("Localization.SetActiveLanguage : name is null or empty");
        }

        LanguageInfo li;
        // Aliases match as well as names; activeLanguageName then reports the language's own name.
        if (_TryGetLanguageInfo(name, out li)) {
            _activeLocalization = li;
        } else {
            if (_activeLocalization == null) {
                _activeLocalization = _basicLocalization;
            }
		}
	}

    /// <summary>
    /// Only removes the entry from _loc. If it is the active or basic language those references
    /// remain and keep answering lookups, but alt lookups no longer find it.
    /// </summary>
    public static void Unload(string languageName) {
        LanguageInfo li;
        if(_TryGetLanguageInfo(languageName, out li)) {
            _loc.Remove(li);
        }
    }

    public static void UnloadAll() {
        _loc.Clear();
    }

    public static string basicLanguageName { get { return _basicLocalization != null ? _basicLocalization.name : null; } }

    public static string activeLanguageName {
        get {
            return _activeLocalization != null ? _activeLocalization.name : null;
        }
        set {
            SetActiveLanguage(value);
        }
    }

    /// <summary>
    /// Affects only loads made after the call.
    /// </summary>
    public static void SetConfigure(string tagKeyName, char[] arraySeparate) {
        TAG_KEY_NAME = tagKeyName;
        ARRAY_SEPARATE = arraySeparate;
    }

    private static void _Load(string path, bool includeAll) {
        // If Resources.Load returns null, the array holds a single null, which the TextAsset check
        // skips.
        UnityEngine.Object[] lang = includeAll ? Resources.LoadAll(path) : new UnityEngine.Object[] { Resources.Load(path) };

        for(int i = 0; i < lang.Length; i++) {
            if(lang[i] is TextAsset) {
                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched during parsing.
                document.XmlResolver = null;
                try {
                    document.LoadXml(((lang[i] as TextAsset)).text);
                } catch(Exception) {
                    Debug.LogError(string.Format("Ups. Parsing xml localization file fails. Language: {0}", (lang[i] as TextAsset).name));
                    throw;
                }

                XmlNodeList nodes = document.DocumentElement.ChildNodes;
                for(int j = 0; j < nodes.Count; j++) {
                    _ConfigureLanguage(nodes[j]);
                }
            }
        }

        Resources.UnloadUnusedAssets();
    }

    private static void _ConfigureLanguage(XmlNode node) {
        if(node == null || node is XmlComment) {
            return;
        }

        LanguageInfo li;
        // A language that appears again, in another element or file, reuses its LanguageInfo, so
        // its keys merge into one phrases table.
        if(!_TryGetLanguageInfo(node.Name, out li)) {
            li = new LanguageInfo();
            _loc.Add(li);
        }

        try {
            bool inited = false;
            if(string.IsNullOrEmpty(li.name)) {
                li.name = node.Name;
            }
            System.Reflection.FieldInfo[] fil = _GetXMLProperty(li);
            for(int i = 0; i < fil.Length; i++) {
                XmlAttribute xmlAttribute = node.Attributes[fil[i].Name];
                if(xmlAttribute != null) {
                    // Attributes may be given only once per language. A later element carrying any
                    // [Parse] attribute throws, while an element with keys only is accepted.
                    // Several attributes in one element are fine, because ItInit runs only after
                    // the loop.
                    if (li.IsInit()) {
                        throw new Exception("Probably you are trying to set the attributes for one localization in different files. Language: " + node.Name);
                    }
                    inited = true;
                    // The value is split on ARRAY_SEPARATE and trimmed first; for example
                    // alias="en, eng" becomes { "en", "eng" }.
                    _SetValueField(li, fil[i], _GetPrepareString(xmlAttribute.Value));
                }
            }

            _ConfigureKeys(node, li);

            // If several languages set basic="true", the one configured last becomes the basic
            // language.
            if(li.basic) {
                _basicLocalization = li;
            }

            if(inited) {
                li.ItInit();
            }
        } catch(Exception) {
            // Conversion errors and duplicate ids from _ConfigureKeys also land here, so the
            // language name is logged before the exception is rethrown.
            Debug.LogError(string.Format("Ups. Parsing xml localization fails. Language: {0}", node.Name));
            throw;
        }
    }

    private static string[] _GetPrepareString(string str) {
        // A non-array field keeps only the first piece, so an attribute phrase="a, b" stores just
        // "a"; inner text is not split.
        string[] split = str.Split(ARRAY_SEPARATE);
        for(int i = 0; i < split.Length; i++) {
            split[i] = split[i].Trim();
        }
        return split;
    }

    private static System.Reflection.FieldInfo[] _GetXMLProperty(object obj) {
        List<System.Reflection.FieldInfo> result = new List<System.Reflection.FieldInfo>();
        System.Reflection.FieldInfo[] fil = obj.GetType().GetFields();
        for(int i = 0; i < fil.Length; i++) {
            object[] objs = fil[i].GetCustomAttributes(typeof(ParseAttribute), false);
            for(int j = 0; j < objs.Length; j++) {
                if(objs[j] is ParseAttribute) {
                    result.Add(fil[i]);
                    break;
                }
            }
        }
        return result.ToArray();
    }

    private static void _SetValueField(object obj, System.Reflection.FieldInfo field, string[] strToFill) {
        // Arrays get one converted element per piece. A piece the converter cannot parse, such as
        // "yes" for a bool, throws.
        if(field.FieldType.IsArray) {
            Type fieldType = field.FieldType.GetElementType();
            TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(fieldType);
            if(converter != null) {
                System.Collections.IList list = Array.CreateInstance(fieldType, strToFill.Length);
                for(int i = 0; i < strToFill.Length; i++) {
                    list[i] = converter.ConvertFromString(strToFill[i]);
                }
                field.SetValue(obj, list);
            }
        } else {
            TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(field.FieldType);
            if(converter != null) {
                field.SetValue(obj, converter.ConvertFromString(strToFill[0]));
            }
        }
    }

    private static void _ConfigureKeys(XmlNode node, LanguageInfo li) {
        // Non-key elements are searched recursively, so keys can sit inside grouping elements at
        // any depth; children of a key element are never searched for more keys.
        foreach(XmlNode childNode in node.ChildNodes) {
            if(childNode.Name.ToLower() == TAG_KEY_NAME) {
                PhraseInfo phrase = new PhraseInfo();
                System.Reflection.FieldInfo[] fil = _GetXMLProperty(phrase);
                for(int i = 0; i < fil.Length; i++) {
                    XmlAttribute xmlAttribute = childNode.Attributes[fil[i].Name];
                    if(xmlAttribute != null) {
                        _SetValueField(phrase, fil[i], _GetPrepareString(xmlAttribute.Value));
                    }
                }

                if (string.IsNullOrEmpty(phrase.phrase)) {
                    // InnerText joins the text of all descendants and is used only when no phrase
                    // attribute was given.
                    phrase.phrase = childNode.InnerText;
                }

                try {
                    // Keys without an id are dropped. A repeated id in the same language, even one
                    // from another file, makes Dictionary.Add throw.
                    if (!string.IsNullOrEmpty(phrase.id)) {
                        li.phrases.Add(phrase.id, phrase);
                    }
                } catch (Exception) {
                    Debug.LogError(string.Format(
                        "Some problem with add ID. Possibly you dublicate ID in language pack, ID = '{0}'",
                        phrase != null ? phrase.id : "NULL"));
                    throw;
                }
            } else {
                _ConfigureKeys(childNode, li);
            }
        }
    }

    private static bool _TryGetLanguageInfo(string name, out LanguageInfo li) {
        for(int i = 0; i < _loc.Count; i++) {
            if(_CheckLanguageInfo(name, _loc[i])) {
                li = _loc[i];
                return true;
            }
        }

        li = null;
        return false;
    }

    private static LanguageInfo _GetLanguageInfo(string name) {
        LanguageInfo li;
        _TryGetLanguageInfo(name, out li);
        return li;
    }

    private static bool _CheckLanguageInfo(string name, LanguageInfo li) {
        if(li.name == name) {
            return true;
        }

        if(li.alias != null) {
            for(int i = 0; i < li.alias.Length; i++) {
                if(li.alias[i] == name) {
                    return true;
                }
            }
        }
        return false;
    }

    private static bool _TryGetOnlyNameLanguageInfo(string name, out LanguageInfo li) {
        for(int i = 0; i < _loc.Count; i++) {
            if(_loc[i].name == name) {
                li = _loc[i];
                return true;
            }
        }

        li = null;
        return false;
    }

    private static string _Get(LanguageInfo loc, string id, object[] args) {
        PhraseInfo pi =_GetPhraseInfo(loc, id);
        if(pi != null) {
            // The phrase is a composite format string: literal braces must be doubled, and an item
            // index beyond args throws FormatException.
            return string.Format(pi.phrase, args);
        }
        return string.Empty;
    }

    private static string _Get(LanguageInfo loc, string id) {
        return _Get(loc, id, new object[] { string.Empty });
    }

    /// <summary>
    /// Looks first in the language's own phrases, then in its alt language, then in the basic
    /// language unless this one is strict or basic. Once an alt language is found, its own flags
    /// decide any further fallback. For example, fr with alt="de" and en basic sends a missing id
    /// to de, and from de to en unless de is strict. Alt links must not form a loop, since each hop
    /// recurses.
    /// </summary>
    private static PhraseInfo _GetPhraseInfo(LanguageInfo loc, string id) {
        PhraseInfo pi;
        bool contains = loc.phrases.TryGetValue(id, out pi);

        if(contains) {
            return pi;
        }

        LanguageInfo newLoc;
        if(!string.IsNullOrEmpty(loc.alt) && _TryGetLanguageInfo(loc.alt, out newLoc)) {
            return _GetPhraseInfo(newLoc, id);
        }

        if(!loc.strict && _basicLocalization != null && !loc.basic) {
            return _GetPhraseInfo(_basicLocalization, id);
        }

        return null;
    }

    public class BaseLanguageInfo {
        [Parse]
        public string[] alias;      // могут быть альтернативные имена у данной локализаций
        [Parse]
        public string alt;          // альтернативная локализация. В случае отсутствия ключа
        [Parse]
        public bool basic;          // базовый язык. Если дать базовый язык, то штука будет работать лучше
        [Parse]
        public bool strict;         // не идет проверка из других локализаций
        /// <summary>
        /// This field is not parsed: it is taken from the element tag the first time the language
        /// is configured.
        /// </summary>
        public string name;

        /// <summary>
        /// This flag is set once an element has supplied attributes for the language and blocks any
        /// later element from setting them again.
        /// </summary>
        private bool _init = false;
        private Dictionary<string, PhraseInfo> _pairKeyPhrase = new Dictionary<string, PhraseInfo>();

        public void ItInit() {
            _init = true;
        }

        public bool IsInit() {
            return _init;
        }

        public Dictionary<string, PhraseInfo> phrases { get { return _pairKeyPhrase; } }
    }

    public class BasePhraseInfo {
        [Parse]
        public string id;
        [Parse]
        public string phrase;
    }
}
