/*
 * Keeps player settings and last selections in PlayerPrefs, with one key per property, so each
 * read and write goes to stored preferences rather than to fields. Boolean settings are stored as
 * 1 or 0 and read as true when no key has been saved; selection indices default to 0. Awake keeps
 * the first instance alive across scene loads and destroys later copies.
 */
using System;
using UnityEngine;

public class GameConfig : MonoBehaviour
{
	public bool Slow
	{
		get
		{
			// Any stored value other than 1 reads as false.
			return PlayerPrefs.GetInt("Slow", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Slow", value ? 1 : 0);
		}
	}

	public bool Vibrate
	{
		get
		{
			return PlayerPrefs.GetInt("Vibrate", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Vibrate", value ? 1 : 0);
		}
	}

	public int LastSelectCharacter
	{
		get
		{
			return PlayerPrefs.GetInt("LastSelectCharacter", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastSelectCharacter", value);
		}
	}

	public int LastSelectSteer
	{
		get
		{
			return PlayerPrefs.GetInt("LastSelectSteer", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastSelectSteer", value);
		}
	}

	public int SelectedMap
	{
		get
		{
			return PlayerPrefs.GetInt("SelectedMap", 0);
		}
		set
		{
			PlayerPrefs.SetInt("SelectedMap", value);
		}
	}

	public int LastSelectVehicle
	{
		get
		{
			return PlayerPrefs.GetInt("LastSelectVehicle", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastSelectVehicle", value);
		}
	}

	public int LastSelectPose
	{
		get
		{
			return PlayerPrefs.GetInt("LastSelectPose", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastSelectPose", value);
		}
	}

	public bool Sound
	{
		get
		{
			return PlayerPrefs.GetInt("Sound", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Sound", value ? 1 : 0);
			// Turning sound on plays the music only while GameplayController reports OnLevelMenu;
			// turning it off stops the music on any screen.
			if (value)
			{
				if (GameplayController.Instance.OnLevelMenu)
				{
					GameplayController.Instance.bgMusic.Play();
					return;
				}
			}
			else
			{
				GameplayController.Instance.bgMusic.Stop();
			}
		}
	}

	public bool ParticleEffect
	{
		get
		{
			return PlayerPrefs.GetInt("ParticleEffect", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("ParticleEffect", value ? 1 : 0);
		}
	}

	private void Awake()
	{
		if (GameConfig.Instance == null)
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			GameConfig.Instance = this;
			return;
		}
		if (GameConfig.Instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public static GameConfig Instance;
}
