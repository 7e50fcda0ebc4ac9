using System;
using UnityEngine;

/// <summary>
/// Reads and writes a value held elsewhere through a getter and a setter.
/// </summary>
public class Ref<T>
{
	private Func<T> getter;
	private Action<T> setter;

	public Ref(Func<T> getter, Action<T> setter)
	{
		this.getter = getter;
		this.setter = setter;
	}

	public T Value
	{
		get { return getter(); }
		set { setter(value); }
	}
}
