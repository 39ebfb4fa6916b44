/*
 * Observer registry that calls OnUpdate(this, arg) on each registered observer in registration
 * order.
 */
using System;
using System.Collections.Generic;

public class Observable
{

	private List<Observer> observers;

	public Observable()
	{
		observers = new List<Observer>();
	}

	public void AddObserver(Observer o)
	{
		// Null is rejected and repeats are ignored, so each observer gets one call per
		// notification.
		if (o == null)
		{
			throw new NullReferenceException(); 
		}

		if (!observers.Contains(o))
		{
			observers.Add(o);
		}
	}

	public void DeleteObserver(Observer o)
	{
		observers.Remove(o);
	}

	public void NotifyObservers(object arg)
	{
		// 遍历数组
		foreach (var item in observers)
		{
			// 调用所有观察者对象的update方法
			item.OnUpdate(this, arg);
		}
	}

	public void NotifyObservers()
	{
		NotifyObservers(null);
	}

	public int GetObserversCount()
	{
		return observers.Count;
	}

}
