/*
 * Drives a dialog through closed, opening, open and closing states, using clips on its Animation
 * component that it finds by name suffix. Open and Close start the matching clip and send OnOpen
 * or OnClose to the listener object. Update waits for the clip to stop, then plays the idle or
 * none clip, sends OnOpened or OnClosed and calls the FinishOpen or FinishClose hook. Passing
 * false for the animation flag jumps the clip to its end and runs Update straight away.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class EL_Window : MonoBehaviour
{
  public const string	ANIMATION_SUFFIX_NONE	= "None";
  public const string	ANIMATION_SUFFIX_OPEN	= "Open";
  public const string	ANIMATION_SUFFIX_IDLE	= "Idle";
  public const string	ANIMATION_SUFFIX_CLOSE	= "Close";
  
  private const string	MESSAGE_ON_OPEN			= "OnOpen";
  private const string	MESSAGE_ON_OPEN_FINISH	= "OnOpened";
  private const string	MESSAGE_ON_CLOSE		= "OnClose";
  private const string	MESSAGE_ON_CLOSE_FINISH	= "OnClosed";
  
  private	Animation	mAnimation;
  private	string		mAnimationName_None;
  private	string		mAnimationName_Open;
  private	string		mAnimationName_Idle;
  private	string		mAnimationName_Close;
  private	GameObject	mResumeObject;
  private	bool		mIsOpen;
  private	bool		mIsOpening;
  private	bool		mIsClosing;

  public void SetAnimation_None( string iName){ mAnimationName_None = iName;}
  public void SetAnimation_Open( string iName){ mAnimationName_Open = iName;}
  public void SetAnimation_Idle( string iName){ mAnimationName_Idle = iName;}
  public void SetAnimation_Close( string iName){ mAnimationName_Close = iName;}

  public bool IsOpen(){ return mIsOpen;}
  public bool IsOpening(){ return mIsOpening;}
  public bool IsClosing(){ return mIsClosing;}

  public virtual void Open( GameObject iResumeObject, bool iIsAnimation )
  {
    // Open calls made while the window is already open are ignored, and the first listener is
    // kept.
    if( mIsOpen == true)
    {
      return;
    }
    
    mResumeObject = iResumeObject;
    mIsOpen = true;
    mIsOpening = true;
    PlayAnimation( mAnimationName_Open );
    if( iIsAnimation == false)
    {
      foreach( AnimationState state in mAnimation)
      {
        if( state.name == mAnimationName_Open)
        {
          state.time = state.length;
        }
      }
    }
    
    CallbackMessage( MESSAGE_ON_OPEN);
    
    if( iIsAnimation == false)
    {
      Update();
    }
  }
  
  public void Close( GameObject iResumeObject, bool iIsAnimation)
  {
    if( IsControl() == false)
    {
      return;
    }
    
    mResumeObject = iResumeObject;
    Close( iIsAnimation);
  }

  public virtual void Close( bool iIsAnimation )
  {
    // Only a fully open window accepts Close. During its opening or closing animation the call
    // does nothing.
    if( IsControl() == false)
    {
      return;
    }
    
    mIsClosing = true;
    PlayAnimation( mAnimationName_Close );
    if( iIsAnimation == false)
    {
      foreach( AnimationState state in mAnimation)
      {
        if( state.name == mAnimationName_Close)
        {
          state.time = state.length;
        }
      }
    }
    CallbackMessage( MESSAGE_ON_CLOSE);
    
    if( iIsAnimation == false)
    {
      Update();
    }
  }

  public virtual bool IsControl()
  {
    return( mIsOpen == true && mIsOpening == false && mIsClosing == false);
  }

  protected virtual void FinishOpen(){}
  protected virtual void FinishClose(){}
	
	protected virtual
	void
	Awake()
	{
		mAnimation = GetComponent<Animation>();
		mAnimationName_None = null;
		mAnimationName_Open = null;
		mAnimationName_Idle = null;
		mAnimationName_Close = null;
		mResumeObject = null;
		mIsOpen = false;
		mIsOpening = false;
		mIsClosing = false;
		// Each clip whose name ends with a suffix fills that slot, and if several match, the last
		// one enumerated wins. A slot with no match stays null, so PlayAnimation skips it.
		foreach( AnimationState state in mAnimation)
		{
			CheckAnimationName( ref mAnimationName_None, state, ANIMATION_SUFFIX_NONE);
			CheckAnimationName( ref mAnimationName_Open, state, ANIMATION_SUFFIX_OPEN);
			CheckAnimationName( ref mAnimationName_Idle, state, ANIMATION_SUFFIX_IDLE);
			CheckAnimationName( ref mAnimationName_Close, state, ANIMATION_SUFFIX_CLOSE);
		}
	}
	
	protected virtual
	void
	Start()
	{
		if( mIsOpen == false)
		{
			PlayAnimation( mAnimationName_None);
		}
	}
	
	protected virtual
	void
	Update()
	{
		if( mIsOpen == false)
		{
			return;
		}
		
		if( mIsOpening == true && mAnimation.IsPlaying( mAnimationName_Open) == false)
		{
			mIsOpening = false;
			PlayAnimation( mAnimationName_Idle);
			CallbackMessage( MESSAGE_ON_OPEN_FINISH);
			FinishOpen();
		}
		// Closing clears mIsOpen and the listener, which ends the cycle so that Open can run
		// again.
		if( mIsClosing == true && mAnimation.IsPlaying( mAnimationName_Close) == false)
		{
			mIsClosing = false;
			mIsOpen = false;
			PlayAnimation( mAnimationName_None);
			CallbackMessage( MESSAGE_ON_CLOSE_FINISH);
			FinishClose();
			mResumeObject = null;
		}
	}
	
	protected void CallbackMessage( string iFunction ){ CallbackMessage( iFunction, this);}
	/// <summary>
	/// With no listener nothing is sent. DontRequireReceiver means a listener without the method
	/// does not cause an error. The one-argument form passes the window itself as the parameter.
	/// </summary>
	protected void CallbackMessage( string iFunction, object iParameter)
	{
		if( mResumeObject == null)
		{
			return;
		}
		
		mResumeObject.SendMessage( iFunction, iParameter, SendMessageOptions.DontRequireReceiver);
	}
	
	private
	void
	PlayAnimation( string iName)
	{
		if( iName == null)
		{
			return;
		}
		
		mAnimation.Play( iName);
	}
	
	private
	void
	CheckAnimationName( ref string oName, AnimationState iTarget, string iSuffix)
	{
		string	stateName;
		stateName = iTarget.name;
		// Names shorter than the suffix are skipped so that Substring never gets a negative start.
		// For example, "DialogOpen" matches "Open".
		if( stateName.Length < iSuffix.Length)
		{
			return;
		}
		if( stateName.Substring( stateName.Length - iSuffix.Length) != iSuffix)
		{
			return;
		}
		oName = iTarget.name;
	}
}
