// Stand-in for the Unity engine (not the real thing): Animator, Animation and AnimationClip (stored state, no playback).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// Settable here so that the host can give clips their lengths (read-only in Unity).
		public float length { get; set; }
	}

	public struct AnimatorClipInfo
	{
		readonly AnimationClip m_Clip;
		internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }
		public AnimationClip clip { get { return m_Clip; } }
	}

	public class Animator : Behaviour
	{
		// Host side: the clips of the controller, as the scene gives them.
		public List<AnimationClip> clips = new List<AnimationClip>();

		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>(); // bools and triggers
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[System.NonSerialized] string m_State; // a copy starts in its default state

		public void SetTrigger(string name) { m_Bools[name] = true; }
		public void ResetTrigger(string name) { m_Bools[name] = false; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		// Also reads a trigger's flag, as Unity does.
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void Play(string stateName) { m_State = stateName; }

		// The clip of the current state: the clip named like the state played last, else the first clip.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (clips == null || clips.Count == 0) return new AnimatorClipInfo[0];
			AnimationClip clip = clips.Find(c => c != null && c.name == m_State) ?? clips[0];
			return new[] { new AnimatorClipInfo(clip) };
		}
	}

	public class Animation : Behaviour
	{
		[SerializeField] List<string> m_Names = new List<string>();
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();

		// Host side: adds a clip under a name.
		public void AddClip(AnimationClip clip, string newName)
		{
			m_Names.Add(newName);
			m_Clips.Add(clip);
		}

		public AnimationClip GetClip(string name)
		{
			int i = m_Names.IndexOf(name);
			return i >= 0 ? m_Clips[i] : null;
		}

		public bool Play(string animation)
		{
			return GetClip(animation) != null; // nothing is animated
		}
	}
}
