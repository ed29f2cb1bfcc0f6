/*
 * Persists the public fields of a derived component by reflection, choosing the fields by
 * attribute. Fields marked Storage go to ObscuredPrefs as strings under the path plus the field
 * name, converted with each type's TypeConverter. When no key exists they fall back to the
 * attribute's default. Fields marked Shared live only in a static dictionary keyed by field, so
 * their values outlive one component but not the process. Load, which Awake runs, and Save each
 * call the cloud hook first, then the prefs pass, then the shared pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class Storage : MonoBehaviour
{
    private const char ARRAY_SEPARATE = ';';

    /// <summary>
    /// Key prefix for each stored field, e.g. "StorageProperty/level".
    /// </summary>
    private string PATH = "StorageProperty/";

    /// <summary>
    /// This dictionary is static, so all Storage instances share it. A Shared value saved by one
    /// component is what any later component gets when it loads.
    /// </summary>
    static Dictionary<FieldInfo, object> _shared = new Dictionary<FieldInfo, object>();

    /// <summary>
    /// The saved values are read when the component wakes, before the screens read them.
    /// </summary>
    void Awake()
    {
        Load();
    }

    protected abstract void SaveDataToCloud();
    protected abstract void LoadDataFromCloud();

    public FieldInfo[] GetField<T>() where T : Attribute
    {
        FieldInfo[] fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        // Public instance fields of the runtime type, which include the fields declared by the
        // derived class.
        return fields.Where(x => x.GetCustomAttributes(typeof(T), false).Length > 0).ToArray();
    }

    public T GetAttr<T>(FieldInfo field) where T : Attribute
    {
        // First throws when the attribute is absent, so pass only fields that GetField returned
        // for the same attribute.
        return field.GetCustomAttributes(typeof(T), false).First() as T;
    }

    public void SaveStorageData(string path)
    {
        foreach (var field in GetField<StorageAttribute>())
        {
            if (field.FieldType.IsArray)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(field.FieldType.GetElementType());
                if (converter == null)
                {
                    throw new InvalidOperationException("Can't convert to string value. Type: " + field.FieldType + " Name: " + field.Name);
                }

                var array = field.GetValue(this) as Array;
                var builder = new StringBuilder(string.Empty);
                if (array != null)
                {
                    foreach (var element in array)
                    {
                        // Each element is followed by the separator, e.g. {3, 5} is saved as
                        // "3;5;". A null array is saved as an empty string.
                        builder.Append(converter.ConvertToString(element));
                        builder.Append(ARRAY_SEPARATE);
                    }
                }
                ObscuredPrefs.SetString(path + field.Name, builder.ToString());
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(field.FieldType);
                if (converter == null)
                {
                    throw new InvalidOperationException("Can't convert to string value. Type: " + field.FieldType + " Name: " + field.Name);
                }

                ObscuredPrefs.SetString(path + field.Name, converter.ConvertToString(field.GetValue(this)));
            }
        }
    }

    public void LoadStorageData(string path)
    {
        foreach (var field in GetField<StorageAttribute>())
        {
            object defaultValue = GetAttr<StorageAttribute>(field).defaultValue;
            // The default must have the field's exact type, e.g. Storage(0) on a float field
            // throws here. A null default skips this check.
            if (defaultValue != null && field.FieldType != defaultValue.GetType())
            {
                throw new Exception("Can't load field in storage: " + field.Name + ". " + field.FieldType + " != " + defaultValue.GetType() + ". Type of field != type of default value. Maybe need change [Storage(value)]?");
            }

            string key = path + field.Name;

            if (field.FieldType.IsArray)
            {
                Type elementType = field.FieldType.GetElementType();
                TypeConverter converter = TypeDescriptor.GetConverter(elementType);
                if (converter != null && ObscuredPrefs.HasKey(key))
                {
                    // Dropping empty entries removes the trailing separator, so "3;5;" gives two
                    // elements. An empty string gives an empty array, not null.
                    string[] values = ObscuredPrefs.GetString(key).Split(new[] { ARRAY_SEPARATE }, StringSplitOptions.RemoveEmptyEntries);
                    Array array = Array.CreateInstance(elementType, values.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(converter.ConvertFrom(values[i]), i);
                    }
                    field.SetValue(this, array);
                }
                else
                {
                    // Without a saved key the field gets the attribute default, which is null for
                    // Storage(null) arrays.
                    field.SetValue(this, defaultValue);
                }
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(field.FieldType);
                if (converter != null && ObscuredPrefs.HasKey(key))
                {
                    field.SetValue(this, converter.ConvertFrom(ObscuredPrefs.GetString(key)));
                }
                else
                {
                    field.SetValue(this, defaultValue);
                }
            }
        }
    }

    public void DeleteStorageData(string path)
    {
        foreach (var field in GetField<StorageAttribute>())
        {
            ObscuredPrefs.DeleteKey(path + field.Name);
        }
    }

    public void LoadSharedData()
    {
        foreach (var field in GetField<SharedAttribute>())
        {
            object value;
            if (!_shared.TryGetValue(field, out value))
            {
                object defaultValue = GetAttr<SharedAttribute>(field).defaultValue;
                // A null default creates a new instance with the parameterless constructor, e.g.
                // an empty list.
                value = defaultValue == null ? Activator.CreateInstance(field.FieldType) : defaultValue;
            }
            field.SetValue(this, value);
        }
    }

    public void SaveSharedData()
    {
        foreach (var field in GetField<SharedAttribute>())
        {
            object value = field.GetValue(this);
            if (_shared.ContainsKey(field))
            {
                _shared[field] = value;
            }
            else
            {
                _shared.Add(field, value);
            }
        }
    }

    public void DeleteSharedData()
    {
        // Clearing first makes LoadSharedData fall back to the defaults for every Shared field.
        _shared.Clear();
        LoadSharedData();
    }

    public void Save()
    {
        SaveDataToCloud();
        Debug.Log("<color=yellow>SAVED SOMETHING NOW!!!</color>");
        SaveStorageData(PATH);
        SaveSharedData();
    }

    public void Load()
    {
        LoadDataFromCloud();
        Debug.Log("<color=yellow>LOADED SOMETHING NOW!!!</color>");
        LoadStorageData(PATH);
        LoadSharedData();
    }

    public void Delete()
    {
        // Only the saved keys are removed; Storage fields keep their current values until the next
        // Load.
        DeleteStorageData(PATH);
        DeleteSharedData();
    }
}
