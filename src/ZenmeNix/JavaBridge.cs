/*
 * Resolves dotted console expressions against named root objects through reflection. Objects are
 * registered with AddInnerPoint. Invoke splits an expression such as "player.Stats.Level = 3" on
 * dots and looks the first segment up in that registry. It then passes each later segment, with
 * the previous result, to _InvokeFromString, which reads a public property, sets one or calls a
 * public method. Errors raised inside Invoke are logged to DebugConsole and become a default
 * result.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace ZenmeNix
{
	/// <summary>
	/// Позволяет обращаться к классам и его членам из консоли
	/// </summary>
	public class JavaBridge
	{
		/// <summary>
		/// Registry of root objects, addressed by an expression's first segment.
		/// </summary>
		Dictionary<String, System.Object> _innerPoint;

		public JavaBridge()
		{
			_innerPoint = new Dictionary<string, System.Object>();
		}

		public System.Object GetInnerPoint(String name)
		{
			System.Object outObj;
			if (_innerPoint.TryGetValue(name, out outObj))
			{
				return outObj;
			}

			return null;
		}
		
		/// <summary>
		/// The first registration wins: a name already present is ignored, not replaced.
		/// </summary>
		public void AddInnerPoint(String name, System.Object obj)
		{
			if (!_innerPoint.ContainsKey(name))
			{
				_innerPoint.Add(name, obj);
			}
		}

		public T GetValueProperty<T>(System.Object unknowClass, String memberName)
		{
			return (T)GetValueProperty(unknowClass, memberName);
		}

		/// <summary>
		/// Finds only public properties. An unknown name yields null, and so does a getter that
		/// throws, after the error is logged.
		/// </summary>
		public System.Object GetValueProperty(System.Object unknowClass, String memberName)
		{
			Type classInfo = unknowClass.GetType();
			if (classInfo != null)
			{
				PropertyInfo pinfo = classInfo.GetProperty(memberName);
				if (pinfo != null)
				{
					try
					{
						return pinfo.GetValue(unknowClass, null);
					}
					catch(Exception e)
					{
						DebugConsole.LogConsole(e);
					}
				}	
			}

			return null;
		}

		public void SetValueProperty(System.Object unknowClass, String memberName, System.Object val)
		{
			SetValueProperty<System.Object>(unknowClass, memberName, val);
		}

		/// <summary>
		/// A failed cast to T or a type mismatch in SetValue is caught and logged, and the property
		/// keeps its value.
		/// </summary>
		public void SetValueProperty<T>(System.Object unknowClass, String memberName, System.Object val)
		{
			Type classInfo = unknowClass.GetType();
			if (classInfo != null)
			{
				PropertyInfo pinfo = classInfo.GetProperty(memberName);
				if (pinfo != null)
				{
					try
					{
						pinfo.SetValue(unknowClass, (T)val, null);
					}
					catch(Exception e)
					{
						DebugConsole.LogConsole(e);
					}
				}				
			}
		}

		public System.Object InvokeMethod(System.Object unknowClass, String memberName)
		{
			return InvokeMethod(unknowClass, memberName, null);
		}

		public System.Object InvokeMethod(System.Object unknowClass, String memberName, object[] param)
		{
			Type classInfo = unknowClass.GetType();
			if (classInfo != null)
			{
				// Looking up a method by name alone throws AmbiguousMatchException for overloaded
				// names, outside the try; through Invoke, the outer catch logs it.
				MethodInfo minfo = classInfo.GetMethod(memberName);
				if (minfo != null)
				{
					try
					{
						// null param means no arguments. A wrong count or type, or an exception
						// inside the method, is logged and null is returned.
						return minfo.Invoke(unknowClass, param);
					}
					catch(Exception e)
					{
						DebugConsole.LogConsole(e);
					}
				}
			}
			
			return null;
		}
		
		public void Invoke(String name)
		{
			Invoke<System.Object>(name);
		}
		
		public T Invoke<T>(String name)
		{	
			try
			{
				char[] delimiterChars = { '.' };
				
				// Splitting happens on every dot first, so no segment may contain a dot, not even
				// a method argument such as 1.5.
				String[] args = name.Split(delimiterChars);
				
				for (int i = 0; i < args.Length; i++)
				{
					args[i] = args[i].Trim();
				}
				
				if (args.Length > 0)
				{
					// An unknown root name skips evaluation and returns default(T).
					System.Object outObj = GetInnerPoint(args[0]);
					if (outObj != null)
					{
						for (int j = 1; j < args.Length; j++)
						{
							if (outObj != null)
							{
								// A null result, such as the one returned after an assignment,
								// leaves later segments unevaluated.
								outObj = _InvokeFromString<T>(outObj, args[j]);
							}
						}	

						// A result that cannot be cast to T throws InvalidCastException, which is
						// logged below, and default(T) is returned.
						return (T)outObj;						
					}

				}
			}
			catch(Exception e)
			{
				DebugConsole.LogConsole(e);
				return default(T);
			}	

			return default(T);
		}
		
		private System.Object _InvokeFromString<T>(System.Object class_, String str)
		{
			if (str.IndexOf('(') == -1)
			{
				if (str.IndexOf('=') == -1)
				{
					return GetValueProperty(class_, str);
				}
				else
				{
					String[] args = str.Split(new char[] {'='});
					for (int i = 0; i < args.Length; i++)
						args[i] = args[i].Trim();
					
					if (args.Length > 1)
					{
						// T picks the parser for the right-hand side. With T = int, "Level = 3"
						// parses 3 and sets it; text that fails to parse leaves the property
						// untouched.
						Type objType = typeof(T);
						if (objType == typeof(uint))
						{
							uint val;
							if (uint.TryParse(args[1], out val))
							{
								SetValueProperty<uint>(class_, args[0], val);
							}
						}
						else
						if (objType == typeof(int))
						{
							int val;
							if (int.TryParse(args[1], out val))
							{
								SetValueProperty<T>(class_, args[0], val);
							}
						}
						else
						if (objType == typeof(float))
						{
							float val;
							if (float.TryParse(args[1], out val))
							{
								SetValueProperty<T>(class_, args[0], val);
							}
						}
						else
						{
							// Any other T passes the raw string on; with T = object, a numeric
							// property rejects it and the error is logged.
							SetValueProperty<T>(class_, args[0], args[1]);
						}

						// Returning null makes Invoke stop after an assignment.
						return null;
					}
					else
					{
						return GetValueProperty(class_, args[0]);
					}	
				}
			}
			else
			{
				// "Add(3, abc)" splits into Add, 3 and abc once empty pieces are dropped; 3
				// becomes a boxed int and abc stays a string.
				char[] delimiterChars = { '(', ')', ',' };
				String[] args = str.Split(delimiterChars);
				List<String> argsList = new List<String>();
				for (int i = 0; i < args.Length; i++)
				{
					args[i] = args[i].Trim();
					if (!String.IsNullOrEmpty(args[i]))
					{
						argsList.Add(args[i]);
					}
				}
				args = argsList.ToArray();
				
				if (args.Length > 1)
				{
					int parse;
					object[] objs = new object[args.Length - 1];
					for (int i = 1; i < args.Length; i++)
					{
						if (int.TryParse(args[i], out parse))
						{
							objs[i - 1] = parse;
						}
						else
						{
							objs[i - 1] = args[i];
						}
					}
					return InvokeMethod(class_, args[0], objs);
				}
				else
				{
					// A bare "Reset()" leaves only the name, so the method is called with no
					// arguments.
					return InvokeMethod(class_, args[0]);
				}	
			}
		}
	}
}
