/*
 * Generic base that keeps one persistent instance per subclass. The first instance to wake runs
 * Initialize, survives scene loads and is returned by GetInstance; any later copy destroys its own
 * GameObject.
 */
using UnityEngine;

public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	private static T sInstance;
	
	
	/// <summary>
	/// Returns null until the first instance's Awake has run.
	/// </summary>
	public static T GetInstance()
	{
		return sInstance;
	}
	
	
	private void Awake()
	{
		if ((sInstance != null) && (sInstance != this)) {
			Destroy (gameObject);
			return;
		}
		
		Initialize ();
		DontDestroyOnLoad (gameObject);
		
		sInstance = (T)this;
	}
	
	protected abstract void Initialize();
}
