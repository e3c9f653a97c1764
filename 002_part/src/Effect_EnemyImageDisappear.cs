/// <summary>
/// Fades the UIButton on this object from opaque white to transparent black over DisappearTime with
/// iTween. iTween calls ColorChange each update and EndDamage at the end, which destroys the
/// object. Start must run before SetStart so that mEnemyImage is set.
/// </summary>
public class Effect_EnemyImageDisappear : UnityEngine.MonoBehaviour
{
	UIButton mEnemyImage;
	
public  float DisappearTime = 0.8f;
	
	// Use this for initialization
	void Start ()
	{
		this.mEnemyImage = this.GetComponent<UIButton>();
	}

	public void  SetStart()
	{
		iTween.ValueTo
		
				(this.gameObject,
						iTween.Hash
						("from", new UnityEngine.Color(1.0f,1.0f,1.0f,1.0f),
						 "to", new UnityEngine.Color(0.0f,0.0f,0.0f,0.0f),
						 "time", this.DisappearTime,
						 "easeType", iTween.EaseType.easeInExpo,
						 "loopType", iTween.LoopType.none,
						 "onupdate", "ColorChange",
						 "oncomplete", "EndDamage"
						));
	}
	
	void ColorChange(UnityEngine.Color iNewValue)
	{
		this.mEnemyImage.SetColor(iNewValue);
	}

	void EndDamage()
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}
}
