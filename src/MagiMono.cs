/*
 * Base class that keeps every instance in a static registry, so the level can be paused or reset
 * as a whole. Awake registers the instance, runs Init then Setup, and only afterwards records the
 * position and scale that Reset restores. Start runs Link.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagiMono : MonoBehaviour 
{
	private static List<MagiMono> _registers = new List<MagiMono>();

	private Vector3 initialPosition;
	private Vector3 initialScale;

	void Awake()
	{
		_registers.Add(this);
		Init();
		Setup();
		initialScale = transform.localScale;
		initialPosition = transform.position;
	}

	void Start()
	{
		Link();
	}

	virtual protected void Init() {}
	virtual protected void Link() {}
	virtual protected void Setup() {}
	/// <summary>
	/// Subclasses must override Pause and UnPause, or the level pause loop logs an error.
	/// </summary>
	virtual protected void  Pause() { Debug.LogError("NotOverriden for pause " + GetType()); }
	virtual protected void  UnPause() { Debug.LogError("NotOverriden for unpause " + GetType()); }
	virtual protected void Reset()
	{
		transform.position = initialPosition;
		transform.localScale = initialScale;
		Setup();
	}
	virtual protected void OnDestroy()
	{
		_registers.Remove(this);
	}

	public static void LevelPause(bool pause) 
	{
		Debug.Log("Pause Level");
		for (int i = 0; i < _registers.Count; ++i)
		{
			if (_registers[i] != null)
			{
				if (pause)
					_registers[i].Pause();
				else
					_registers[i].UnPause();
			}
			else
			{
				// Destroyed entries compare equal to null; they are removed, and i steps back so
				// the next entry is not skipped.
				_registers.RemoveAt(i);
				--i;
			}
		}
	}

	public static void LevelReset()
	{
		Debug.Log("Reset Level");
		for (int i = 0; i < _registers.Count; ++i)
		{
			if (_registers[i] != null)
				_registers[i].Reset();
			else
			{
				_registers.RemoveAt(i);
				--i;
			}
		}
	}
}
