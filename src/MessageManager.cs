using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

//Менеджер обрабатывает события между различными объектами между собой и между контроллерами
public class MessageManager : MonoBehaviour
{
	protected Dictionary<int, Action<MessageEvent>> _dictMess = new Dictionary<int, Action<MessageEvent>>();
	
	//Добавление обработчика сообщения
	public void Listen(int id, Action<MessageEvent> messHandler)
	{
		if(_dictMess.ContainsKey(id))
		{
			// Handlers are chained, so the same handler added twice runs twice; IsListen lets
			// callers check before adding.
			_dictMess[id] += messHandler;
		}
		else
		{
			_dictMess.Add(id, messHandler);
		}
	}
	
	//Проверяет, есть ли уже обработчик на такое сообщение (избежание редиректа)
	public bool IsListen(int id, Action<MessageEvent> messHandler)
	{
		Action<MessageEvent> action;
		if(_dictMess.TryGetValue(id, out action))
		{
			return action.GetInvocationList().Any(x => x == messHandler);
		}
		return false;		
	}
	
	///<summary>
	///Удаление обработчика сообщения из очереди считанных сообщений
	///</summary>
	public void Remove(int id, Action<MessageEvent> messHandler)
	{
		Action<MessageEvent> action;
		if(_dictMess.TryGetValue(id, out action))
		{
			action -= messHandler;
			// The empty entry is removed once its last handler goes, so Send finds nothing to
			// call.
			if(action == null)
			{
				_dictMess.Remove(id);
			}
			else
			{
				_dictMess[id] = action;
			}
		}
		else
		{
			// Removing from an id that never had a handler throws, while removing an absent
			// handler from a known id does not.
			throw new System.Exception("Not have this id in messanger: " + id);
		}
	}
	
	///<summary>
	///Removes the handler if the id has one; unlike Remove, an unknown id is not an error.
	///</summary>
	public bool TryRemove(int id, Action<MessageEvent> messHandler)
	{
		if(!IsListen(id, messHandler)) return false;
		Remove(id, messHandler);
		return true;
	}
	
	///<summary>
	///Отправить сообщение без параметров
	///</summary>
	public void Send(int id) 
	{
		Send(id, null);
	}
	
	///<summary>
	///Отправить сообщение с параметрами [MessageEvent]
	///</summary>
	public void Send(int id, MessageEvent e) 
	{
		Action<MessageEvent> action;
		if(_dictMess.TryGetValue(id, out action))
		{
			// Sending with no listeners does nothing; with Send(id) the handlers get a null event.
			action(e);
		}
	}
}
