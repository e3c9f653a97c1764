/// <summary>
/// Flashes the Damage overlay, which Awake hides, through an iTween color tween. SetStart maps
/// iPercentage to a start alpha and a duration, so a lower percentage gives a stronger and shorter
/// flash. With the defaults, 1.0 gives alpha 0.4 over 1.0 s and 0.0 gives alpha 0.8 over 0.6 s. The
/// tween ping-pongs, calling ColorChange on each update, and names EndDamage, which destroys the
/// object, as its completion call.
/// </summary>
public class Effect_UserDamager : UnityEngine.MonoBehaviour
{
public UIButton Damage;
	
public float MinDamagerAlpha = 0.4f;
public float MaxDamagerAlpha = 0.8f;
	
public float ShortDamagerTime = 0.6f;
public float LongDamagerTime = 1.0f;

	// Use this for initialization
	void Awake ()
	{
		this.Damage.SetColor(new UnityEngine.Color(1.0f,1.0f,1.0f,0.0f));
	}

	public void  SetStart(float iPercentage)
	{
		float damagerAlpha = (this.MaxDamagerAlpha - this.MinDamagerAlpha)*(1.0f - iPercentage) + this.MinDamagerAlpha;
		float damagerTime = this.LongDamagerTime - (this.LongDamagerTime-this.ShortDamagerTime)*(1.0f - iPercentage);
		
		iTween.ValueTo
				(this.gameObject,
						iTween.Hash
						("from", new UnityEngine.Color(1.0f,1.0f,1.0f,damagerAlpha),
						 "to", new UnityEngine.Color(1.0f,1.0f,1.0f,0.0f),
						 "time", damagerTime,
						 "easeType", iTween.EaseType.easeOutBounce,
						 "loopType", iTween.LoopType.pingPong,
						 "onupdate", "ColorChange",
						 "oncomplete", "EndDamage"
						));
	}

	void ColorChange(UnityEngine.Color iNewValue)
	{
		this.Damage.SetColor(iNewValue);
	}

	void EndDamage()
	{
		UnityEngine.GameObject.Destroy(this.gameObject);
	}
}
