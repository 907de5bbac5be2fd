using UnityEngine;

public class MoveSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//starts the animation
		iTween.MoveBy(gameObject, iTween.Hash("x",2, "easeType", "easeInOutExpo", "loopType","pingPong", "delay",.1));
	}
}
