using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Семейство классов для хранения параметров сообщения, вызванного как событие.
/// Создатель параметра задает через конструктор, своему усмотрению имена параметров. Вызывающий
/// получает сообщение и само сообщение из него вытаскивает парметры и достает через индексатор
/// определенного типа (object будет преобразован к определенному типу, если разница всех приведений
/// пройдет, иначе что кастовости и вызывающему думать о совместимости).
/// </summary>
public class MessageEvent
{
	protected Dictionary<string, object> _args = new Dictionary<string, object>();
	
	public MessageEvent() { }
	
	/// <summary>
	/// data -- Ключ, по умолчанию, если пришел один параметр
	/// </summary>
	/// <param name="data"></param>
	public MessageEvent(object data) 
	{
		_args.Add("data", data);
	}
	
	public MessageEvent(string key, object val) 
	{
		_args.Add(key, val);
	}
	
	public MessageEvent(string key1, object val1, string key2, object val2) 
	{
		_args.Add(key1, val1);
		_args.Add(key2, val2);
	}
	
	public MessageEvent(string key1, object val1, string key2, object val2, string key3, object val3) 
	{
		_args.Add(key1, val1);
		_args.Add(key2, val2);
		_args.Add(key3, val3);
	}
	
	public MessageEvent(string key1, object val1, string key2, object val2, string key3, object val3, string key4, object val4) 
	{
		_args.Add(key1, val1);
		_args.Add(key2, val2);
		_args.Add(key3, val3);
		_args.Add(key4, val4);
	}
	
	public MessageEvent(Dictionary<string, object> args) 
	{
		// The caller's dictionary is used directly, not copied, so later changes to it show up in
		// the event.
		_args = args;
	}
	
	public MessageEvent(object[] args) 
	{
		for (int i = 0; i < args.Length; i++) {
			// Keys come from the runtime type name; repeats get a number added, e.g. two strings
			// become "String" and "String1". Null entries throw here.
			string key = args[i].GetType().Name;
			object val = args[i];
			if(!_args.ContainsKey(key))
			{
				_args.Add(key, val);
			}
			else
			{
				int number = 1;
				while(true) //Добавление уникального ключа - цикл на втором и доп ключах
				{
					if(!_args.ContainsKey(key + number))
					{
						_args.Add(key + number, val);
						break;
					}
					number++;
				}
			}
		}
	}
	
	protected void _Add(string key, object val) {
		_args.Add(key, val);
	}

	//Если только один параметр поможет достать его через Data
	public T GetData<T>()
	{
		return (T)this["data"];
	}
	
	public object this[string ind] 
	{
		get 
		{
			object result;
			if(_args.TryGetValue(ind, out result))
			{
				return result;
			}
			else
			{
				// Reading a missing key throws instead of returning null; constructors with
				// duplicate keys also throw through Dictionary.Add.
				throw new ArgumentException("In MessageEvent not contain property: " + ind);
			}
		}
	}
}
