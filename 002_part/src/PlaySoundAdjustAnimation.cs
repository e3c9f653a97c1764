/*
 * Plays the named sounds one at a time, in array order, on each call to Play.
 */
using UnityEngine ;

public class PlaySoundAdjustAnimation : MonoBehaviour
{
  public string[] Sounds;
  
  private int mSoundCount;
  
  
  void Awake()
  {
  	mSoundCount = 0;
  }
  private void Play()
  {
  	// The counter is reset only in Awake, so once every sound has played, further calls do
  	// nothing.
  	if( Sounds.Length <= mSoundCount )
  	{
  		return;
  	}
  	SoundPool.Play( Sounds[ mSoundCount ] );
  	mSoundCount++;
  }
  
  
  
}
