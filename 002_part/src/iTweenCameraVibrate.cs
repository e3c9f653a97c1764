/*
 * Shakes the object about its starting position. RootAction loads a counter. Action and
 * ReverseAction then call each other through iTween's oncomplete, moving to a random point Px away
 * and then to its mirror point. When the counter runs out, the position is restored.
 */
using UnityEngine;

/** nh̐h */
public class iTweenCameraVibrate : MonoBehaviour
{
	public int VibrateCount;
	public float VibrateTime;
	public float Px;
	public bool EnableOnStart;
	private Vector3 mDefaultPosition;
	
	/* _t[ʒu */
	private int mLastAction;
	private Vector2 mMoveVector;
	
	//--------------------------------------------------------------------------------

	void Start ()
	{
		// Captured once, so every shake returns to where the object was at Start.
		this.mDefaultPosition = transform.position;
		
		if(EnableOnStart)
		{
			RootAction();
		}
	}

	//--------------------------------------------------------------------------------
    /** A[V[Ve */
	public void RootAction()
	{
		mLastAction	=	VibrateCount;
		this.Action();
	}
	
	//--------------------------------------------------------------------------------
    /** noe */
	private void Action()
	{
		// Example: VibrateCount 4 gives three shakes. With VibrateTime 1, each leg takes 1 / 2 / 4
		// = 0.125 seconds, so the shaking lasts 0.75 seconds.
		this.mLastAction--;
		if(this.mLastAction <= 0)
		{
			//ʒuǂɖ߂
			transform.position = this.mDefaultPosition;
			return;
		}
		
		this.mMoveVector	=	new Vector2( Random.Range(-1.0f,1.0f),Random.Range(-1.0f,1.0f) );
		this.mMoveVector.Normalize();
		// Each shake moves Px units from the resting position in a random direction and then to the
		// opposite point, and the position is restored at the end.
		this.mMoveVector	=	this.mMoveVector * Px;

		// Only x and y move; z keeps its value.
		iTween.MoveTo	(
							gameObject,
							iTween.Hash
							(
								"x"	     , this.mDefaultPosition.x + this.mMoveVector.x,
								"y"		 , this.mDefaultPosition.y + this.mMoveVector.y,
								"time"	 , VibrateTime /2/VibrateCount,
								"oncomplete"	, "ReverseAction"
							)
						);		
	}
	//--------------------------------------------------------------------------------
	/** tH[}hɓ */
	private void ReverseAction()
	{	
		iTween.MoveTo	(
							gameObject,
							iTween.Hash
							(
								"x"	     , this.mDefaultPosition.x - this.mMoveVector.x,
								"y"		 , this.mDefaultPosition.y - this.mMoveVector.y,
								"time"	 , VibrateTime /2/VibrateCount,
								"oncomplete"	, "Action"
							)
						);
	}
}
