using UnityEngine;

public class GetWorldPosition : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log(this.transform.position);
	}
}
