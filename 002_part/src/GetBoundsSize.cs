using UnityEngine;

public class GetBoundsSize : MonoBehaviour{
	// Use this for initialization
	void Start () {
		
	}
}
