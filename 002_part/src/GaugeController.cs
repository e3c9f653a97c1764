/*
 * Builds a horizontal gauge in Awake from two button templates: a background clone scaled to
 * GaugeBGWidthPx, and a bar whose content sits under an empty pivot object, so scaling the pivot's
 * x stretches the bar from one fixed edge. SetMaxValue must be called before ChangeToValue or
 * ChangeToValueImmediate; both map a value to a pivot x scale, the first through an iTween
 * animation and the second at once.
 */
using UnityEngine;

public class GaugeController : MonoBehaviour {
	public GaugeDirection Direction;
	public GaugeDefault DefaultValue;
	public int GaugeBarWidthPx;
	public int GaugeBGWidthPx;
	public UIButton GaugeBar;
	public UIButton GaugeBG;

	private const float GAUGE_SCALE_SPEED = 10.0f;
	
	private Transform mGaugeBar;
	private Transform mTransform;
	private int mMaxValue;
	private float mCurrentPercentage;
	System.Collections.Hashtable mTable;
	
	void Awake() {
		mTransform = transform;
		GaugeBar.width = 1.0f;
		GaugeBG.width = 1.0f;
		Transform lGaugeBG = (Transform)Instantiate(GaugeBG.transform);
		lGaugeBG.name = "GaugeBG";
		lGaugeBG.parent = mTransform;
		lGaugeBG.localPosition = new Vector3(0, 0, 2);
		lGaugeBG.localScale = new Vector3(GaugeBGWidthPx, 1, 1);
		
		mGaugeBar = new GameObject("GaugeBar").transform;
		Transform lGaugeContent = (Transform) Instantiate(GaugeBar.transform);
		lGaugeContent.name = "GaugeContent";
		lGaugeContent.parent = mGaugeBar;
		// The content is offset half a unit so that one of its edges sits at the pivot; with Left,
		// the bar extends rightward from the pivot.
		lGaugeContent.localPosition = new Vector3( Direction == GaugeDirection.Left ? 0.5f : -0.5f, 0, 1.0f);
		lGaugeContent.localScale = Vector3.one;

		mGaugeBar.parent = mTransform;
		// With Left, the pivot is at -0.5 * GaugeBarWidthPx, the gauge's left end, so a pivot
		// scale of GaugeBarWidthPx covers the whole width.
		mGaugeBar.localPosition = new Vector3( (Direction == GaugeDirection.Left ? -0.5f : 0.5f) * GaugeBarWidthPx , 0, 0);
		mGaugeBar.localScale = new Vector3(DefaultValue == GaugeDefault.Full ? GaugeBarWidthPx : 0, 1, 1);
		
		Transform[] lTransforms = GetComponentsInChildren< Transform >();
		foreach(Transform lTrans in lTransforms) {
			lTrans.gameObject.layer = Game.LAYER_UI;
		}
		mTable = new System.Collections.Hashtable();
		
	}
	
	public void ChangeToValue(int iNewValue) {
		// The table is reused between calls, so it is cleared first to keep Add from throwing on
		// keys left from the previous call.
		mTable.Clear();
		// Example: GaugeBarWidthPx 200, a max of 50 and a value of 25 give an x scale of 100,
		// which is half the bar.
		float lScaleFactor = (float)iNewValue / (float)mMaxValue * GaugeBarWidthPx; 
		mTable.Add("x", lScaleFactor);
		mTable.Add("speed", GAUGE_SCALE_SPEED);
		mTable.Add("islocal", true);
		
		iTween.ScaleTo(mGaugeBar.gameObject, mTable);
		
	}
	
	public void ChangeToValueImmediate(int iNewValue) {
		Vector3 lScale = mGaugeBar.localScale;
		float lScaleFactor = (float)iNewValue / (float)mMaxValue * GaugeBarWidthPx; 
		lScale.x = lScaleFactor;
		
		mGaugeBar.localScale = lScale;
	}
	
	public void SetMaxValue(int iMaxValue) {
		mMaxValue = iMaxValue;
	}
}
