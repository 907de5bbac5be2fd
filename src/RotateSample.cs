using UnityEngine;

public class RotateSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//starts the animation
		iTween.RotateBy(gameObject, iTween.Hash("x",.25, "easeType", "easeInOutBack", "loopType","pingPong", "delay",.4));
	}
}
