/*
 * Shows a combo count as a number that rises and fades above a target object. AppearAt builds the
 * number from pooled digit transforms, reparents the indicator under the target and starts an
 * iTween local move that calls UpdateComboAlpha on each update and DisAppear when finished.
 * DisAppear hides the digits, restores white colour and parks the indicator far along z. Awake
 * must run first, since it hides every pooled digit and computes the per-update fade step and
 * left-side offsets.
 */
using UnityEngine;
using System.Collections;


public class ComboIndicator : MonoBehaviour {

	private const string ITWEEN_INDICATOR_NAME	= "ComboIndicator";

	public Vector3 AppearPosition	= new Vector3( 0, 25, -5 );
	public Vector3 MoveVector		= new Vector3( 0, 25, 0); //指定位置からどう移動するか
	public float AppearTime			= 0.4f;

	public Transform[] TenCarryNumbers;
	public Transform[] OneCarryNumbers;

	public float LastAlpha;

	private Vector3 AppearPositionLeft;
	private float PaddingLeftSide = -60; //描画の都合上。左は変更する

	private Vector3 MoveVectorLeft;

	private float mImageAlpha;
	private float mAlphaSubPerFrame; //1フレームあたりのアルファ量

	private Transform mCurrentNumberTen;
	private Transform mCurrentNumberOne;

	private Hashtable mTable = new Hashtable();

	private Transform mTransform;
	private readonly Vector3 DISAPPEAR_POSITION = new Vector3(0, 0, 500);

	private void Awake()
	{
		mTransform = transform;

		// Assumes 30 updates per second over AppearTime; with LastAlpha 0.2 and AppearTime 0.4,
		// each step is 0.8 / 12 ≈ 0.067, so alpha falls from 1 to about 0.2.
		mAlphaSubPerFrame = ( 1.0f - LastAlpha ) / ( AppearTime * 30 );

		//まず消しておく
		foreach( Transform aTen in TenCarryNumbers)
		{
			aTen.localScale = Vector3.zero;
		}
		foreach( Transform aOne in OneCarryNumbers)
		{
			aOne.localScale = Vector3.zero;
		}

		AppearPositionLeft = AppearPosition;
		// Targets under "Line_07" use these shifted copies, moving both the start point and the
		// end point 60 units left.
		AppearPositionLeft.x += PaddingLeftSide;

		MoveVectorLeft = MoveVector;
		MoveVectorLeft.x += PaddingLeftSide;
	}

	public void AppearAt( Transform aTarget, int aDisplayNumber )
	{
		//数値に応じた数字のオブジェクトを出現させる
		SetupNumber( aDisplayNumber );

		bool aIsLeftSide = aTarget.parent.name == "Line_07";
		mImageAlpha = 1.0f;//コンボインジケータの不透明度
		// Parenting to the target makes the local position and iTween's local move follow the
		// target.
		mTransform.parent = aTarget;

		mTransform.localPosition = aIsLeftSide ? AppearPositionLeft : AppearPosition;
		mTransform.localRotation = Quaternion.identity;

		// The table is reused between calls, so it is cleared to avoid duplicate-key exceptions
		// from Hashtable.Add.
		mTable.Clear();

		mTable.Add( "x", aIsLeftSide ? MoveVectorLeft.x : MoveVector.x );
		mTable.Add( "y", MoveVector.y );
		mTable.Add( "z", MoveVector.z );
		mTable.Add( "time", AppearTime );
		mTable.Add( "islocal", true );
		mTable.Add( "onupdate", "UpdateComboAlpha" );
		// iTween invokes these by method name on this GameObject, so renaming either method
		// silently breaks the fade or the cleanup.
		mTable.Add( "oncomplete", "DisAppear" );


		iTween.MoveTo( gameObject, mTable );
	}

	private void UpdateComboAlpha()
	{
		mImageAlpha -= mAlphaSubPerFrame;
		GetComponent<UIButton>().SetColor( new Color(1,1,1,mImageAlpha) );

		if(mCurrentNumberOne != null)
		{
			mCurrentNumberOne.GetComponent<UIButton>().SetColor( new Color(1,1,1,mImageAlpha) );
		}
		if(mCurrentNumberTen != null)
		{
			mCurrentNumberTen.GetComponent<UIButton>().SetColor( new Color(1,1,1,mImageAlpha) );
		}
	}

	public void DisAppear()
	{
		//移動中止
		iTween.Stop( gameObject );

		// Moving to z 500 parks the indicator out of view instead of deactivating it, so it can be
		// reused.
		mTransform.localPosition = DISAPPEAR_POSITION;
		GetComponent<UIButton>().SetColor( Color.white );

		if( mCurrentNumberOne != null )
		{
			//消す
			mCurrentNumberOne.localScale = Vector3.zero;
			mCurrentNumberOne.GetComponent<UIButton>().SetColor( Color.white );
		}
		if( mCurrentNumberTen != null )
		{
			//消す
			mCurrentNumberTen.localScale = Vector3.zero;
			mCurrentNumberTen.GetComponent<UIButton>().SetColor( Color.white );
		}

		//参照キルする
		mCurrentNumberOne = null;
		mCurrentNumberTen = null;
	}

	private void SetupNumber( int aNumber )
	{
		if( 99 < aNumber )
		{
			Debug.LogError( "ComboIndicate Get over 100 number" );
			return;
		}

		int aPrepareOneIndex  = aNumber % 10;
		int aPrepareTenIndex = aNumber / 10;

		// A zero tens digit is left hidden, so 7 shows one digit while 17 shows two.
		if( aPrepareTenIndex != 0 )
		{
			//10の位を
			//プールから持ってきて
			//サイズを調整する
			mCurrentNumberTen = TenCarryNumbers[ aPrepareTenIndex ];
			// Scale is min(2, 1 + 0.3 × (n − 3)): 3 gives 1, 5 gives 1.6, and 7 or more is capped
			// at 2.
			mCurrentNumberTen.localScale = Mathf.Min( 2.0f, 1 + 0.3f * ( aNumber - 3 ) ) * Vector3.one;
		}
		mCurrentNumberOne = OneCarryNumbers[ aPrepareOneIndex ];
		mCurrentNumberOne.localScale = Mathf.Min( 2.0f, 1 + 0.3f * ( aNumber - 3 ) ) * Vector3.one;
	}
}
