/*
 * An entrance animation. Action slides the object by DivPostion over AnimationTime and fades the
 * UIButton's alpha from AlphaStart to AlphaEnd over AlphaTime through SetNewColor. After 0.4
 * seconds it also bounces the first child SpriteText to scale 1. It runs from Start when
 * EnableOnAwake is set.
 */
using UnityEngine;
/** ] */
public class iTweenFadeAndSlideIn : MonoBehaviour
{
	public bool EnableOnAwake;
	/** o܂ 뺽݂ε͍̂ˁI*/
	public float AnimationTime;
	public float AlphaTime;
	public float AlphaStart;
	public float AlphaEnd;
	public Vector3 DivPostion;
	private UIButton mButton;
    
    //--------------------------------------------------------------------------------
    /** Start */
	void Start ()
	{	
		if(EnableOnAwake)
		{
		    Action();
		}

	}

    //--------------------------------------------------------------------------------
    /** ] */
	public void Action ()
	{
		// Fetched before the fade starts calling SetNewColor, which needs it.
		this.mButton		=	this.GetComponent<UIButton>();
		
		// MoveAdd is relative, so each call moves the object a further DivPostion.
		iTween.MoveAdd (
						this.gameObject ,
						iTween.Hash
						(
							"x",DivPostion.x,
							"y",DivPostion.y,
							"z",DivPostion.z,
							"time",AnimationTime )
						);

		iTween.ValueTo(	
						this.gameObject,
						iTween.Hash
						(
							"from",AlphaStart,
							"to",AlphaEnd,
							"time",AlphaTime,
							"onupdate","SetNewColor")
						);
		SpriteText Text = this.GetComponentInChildren<SpriteText>();
		if(Text != null)
		{
		iTween.ScaleTo (
							Text.gameObject,
							iTween.Hash
							(
							"x",1f,
							"y",1f,
							"z",1f,
							"delay",0.4f,
							"easetype",iTween.EaseType.easeOutBounce
							) 
						);
		}
		

	}

    //--------------------------------------------------------------------------------
    /** F */
	private void SetNewColor(float UpdateValue)
	{		
		// The colour is reset to white with the tweened alpha.
		this.mButton.SetColor (new Color(1,1,1,UpdateValue));
	}
}
