/*
 * Plays the prologue image animations on a timer and then fades to Menu_Title; if the tutorial is
 * already finished, Boot goes straight to the title.
 */
using UnityEngine;
using System;

public class Menu_PrologueImage : GARRILIX_Menu
{
	[Serializable]
	public class AnimationTiming
	{
		public Animation mAnimation;
		public float mSeconds;
	}

	public AnimationTiming[] Prologue;

	public float EndSeconds;
	public bool DebugAvoid;


	private float mCounter;

	public override void Boot( GameObject iResumeObject )
	{
		base.Boot( iResumeObject );

		if( SaveLoadManager.IsTutorialFinish == true )
		{
			GUIManager.BootMenu( gameObject, "Menu_Title" );
			Terminate();
			enabled = false;
		}
	}

	private void Update()
	{
		mCounter += Time.deltaTime;

		for( int i = 0; i < Prologue.Length; i++ )
		{
			// Each entry starts once mCounter reaches its mSeconds, and is started again on any
			// later frame where its animation is not playing; entries 0 to 11 get alpha 0 and the
			// rest alpha 1.
			if( Prologue[ i ].mSeconds <= mCounter && Prologue[ i ].mAnimation.isPlaying == false )
			{
				Prologue[ i ].mAnimation.gameObject.GetComponent<UIButton>().SetColor( new Color( 1.0f, 1.0f, 1.0f, 0 <= i && i <= 11 ? 0.0f : 1.0f ) );

				Prologue[ i ].mAnimation.gameObject.SetActiveRecursively( true );
				Prologue[ i ].mAnimation.Play();
				Prologue[ i ].mAnimation.gameObject.transform.localRotation = Quaternion.identity;
			}
		}

		if( EndSeconds <= mCounter )
		{
			EL_ScreenFade.SetColor( Color.black );
			EL_ScreenFade.SetSeconds( 1.0f );
			EL_ScreenFade.Fade( false, gameObject, "CallBackFadeOutFinish" );
			// Disabling stops Update so the fade is requested only once.
			enabled = false;
		}
	}

	private void CallBackFadeOutFinish()
	{
		GUIManager.BootMenu( gameObject, "Menu_Title" );
		Terminate();
		EL_ScreenFade.Fade( true );
	}
}
