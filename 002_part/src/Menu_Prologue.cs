/*
 * Plays the prologue as a sequence of localized texts, each swapped behind a fade of FadeOutPlane.
 * Start waits one second and starts the first fade, Update drives each fade, and once a fade ends
 * a touch release starts the next one. Skip, or running past the last text, boots Menu_Title and
 * closes this menu.
 */
using UnityEngine;
using System.Collections;

public class Menu_Prologue : GARRILIX_Menu
{
	private const int PrologueTextMax = 11;
	/// <summary>
	/// Keys are zero-padded to two digits, so count 3 reads PrologueText_03.
	/// </summary>
	private const string PROLOGUE_TEXT_FORMAT = "PrologueText_{0:00}";

	public float AutoFadeInSeconds;
	public float AutoFadeOutSeconds;

	public float FadeOutSeconds = 0.5f;
	
	public UIButton FadeOutPlane;
	public SpriteText PrologueText;

	private int mPrologueTextCount;

	private bool mIsFade;
	private bool mIsToFade;
	/// <summary>
	/// Starts as the default all-zero colour, so the plane fades between transparent and opaque
	/// black.
	/// </summary>
	private Color mColor;

	private void Update()
	{
		if( !IsBoot() )
		{
			return;
		}
		if( !IsEnable() )
		{
			return;
		}

		if( mIsFade )
		{
			// Alpha moves by deltaTime / FadeOutSeconds per frame, e.g. 0.1 s frames with 0.5 s
			// give 0.2 per frame, reaching full opacity in five frames; the clamp makes the exact
			// 1 and 0 checks below reachable.
			mColor.a = Mathf.Clamp( mColor.a + Time.deltaTime / FadeOutSeconds * ( mIsToFade ? 1.0f : -1.0f ), 0.0f, 1.0f );
			FadeOutPlane.SetColor( mColor );

			if( mColor.a == 1.0f )
			{
				mIsToFade = false;

				mPrologueTextCount++;
				// The text changes while the plane is opaque; after text 11 the count becomes 12
				// and the prologue exits.
				if( PrologueTextMax < mPrologueTextCount )
				{
					ExitPrologue();
					return;
				}
				else
				{
					string textKey = string.Format( PROLOGUE_TEXT_FORMAT, mPrologueTextCount );
					PrologueText.Text = GameStrings.GetString( textKey );
				}
			}

			if( mColor.a == 0.0f )
			{
				mIsFade = false;
			}
		}
		else
		{
			EL_InputManager.Touch touch = default( EL_InputManager.Touch );
			if( EL_InputManager.GetTouch( out touch ) )
			{
				if( touch.phase == TouchPhase.Ended )
				{
					StartFade();
				}
			}
		}
	}

	private void StartFade()
	{
		mIsFade = true;
		mIsToFade = true;
	}

	private void CallBackFadeInFinish()
	{
		mPrologueTextCount++;

		if( PrologueTextMax < mPrologueTextCount )
		{
			ExitPrologue();
			return;
		}

		string textKey = string.Format( PROLOGUE_TEXT_FORMAT, mPrologueTextCount );
		PrologueText.Text = GameStrings.GetString( textKey );

		EL_ScreenFade.SetColor( Color.black );
		EL_ScreenFade.SetSeconds( FadeOutSeconds );
		EL_ScreenFade.Fade( true, gameObject, "CallBackFadeOutFinish" );
	}

	private void CallBackFadeOutFinish()
	{
		enabled = true;
	}

	public override void OnButtonPressed( GARRILIX_ButtonAction iButton )
	{
		if( iButton.name == "Skip" )
		{
			ExitPrologue();
		}
		else
		{
			base.OnButtonPressed( iButton );
		}
	}

	private void ExitPrologue()
	{
		FadeOutPlane.SetColor( Color.clear );

		GUIManager.BootMenu( gameObject, "Menu_Title" );

		enabled = false;

		Terminate();
	}

	protected override void Awake ()
	{
		base.Awake ();

		mPrologueTextCount = 0;
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine( FirstFadeKikcer( 1.0f ) );
	}

	private IEnumerator FirstFadeKikcer( float iWait )
	{
		yield return new WaitForSeconds( iWait );

		StartFade();
	}
}
