using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays named clips from Resources, each on its own child object with an AudioSource; clips that
/// have finished are removed. Found by the object name "SoundManager", made when missing.
/// </summary>
public class SoundManager : MonoBehaviour
{
	List<AudioSource> m_sources = new List<AudioSource>();
	bool m_paused = false;

	private static SoundManager instance;
	public static SoundManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("SoundManager");
				if(obj)
					instance = obj.GetComponent<SoundManager>();
				if(instance == null)
					instance = new GameObject("SoundManager").AddComponent<SoundManager>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	public GameObject PlayClip(string clipName)
	{
		return PlayClip(clipName, false);
	}

	/// <summary>
	/// Returns the object playing the clip; pass it to StopClip to end a looping clip.
	/// </summary>
	public GameObject PlayClip(string clipName, bool loop)
	{
		GameObject obj = new GameObject(clipName);
		obj.transform.parent = transform;
		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = (AudioClip)Resources.Load(clipName, typeof(AudioClip));
		source.loop = loop;
		source.Play();
		m_sources.Add(source);
		return obj;
	}

	public void StopClip(GameObject clipObject)
	{
		if(clipObject)
			Destroy(clipObject);
	}

	public void PauseAllSounds()
	{
		m_paused = true;
		foreach(AudioSource source in m_sources)
			if(source)
				source.Pause();
	}

	public void UnpauseAllSounds()
	{
		m_paused = false;
		foreach(AudioSource source in m_sources)
			if(source)
				source.UnPause();
	}

	/// <summary>
	/// Raises the listener volume from silent to the player's volume setting over real seconds.
	/// </summary>
	public void FadeInSounds(float seconds)
	{
		StartCoroutine(FadeIn(seconds));
	}

	IEnumerator FadeIn(float seconds)
	{
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while(t < 1f)
		{
			t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / seconds);
			AudioListener.volume = t * GameSettings.Instance.m_volume;
			yield return null;
		}
	}

	void Update()
	{
		// Paused sources don't count as playing, so nothing is removed while paused.
		if(m_paused)
			return;
		for(int i = m_sources.Count - 1; i >= 0; i--)
		{
			if(m_sources[i] && m_sources[i].isPlaying)
				continue;
			if(m_sources[i])
				Destroy(m_sources[i].gameObject);
			m_sources.RemoveAt(i);
		}
	}
}
