using UnityEngine;

public class SampleInfo : MonoBehaviour
{
	// Provides information about the current sample, as well as a way back. This 
	// script has nothing to do with the actual iTween demonstration, it's here
	// to help you find your way back to the project's examples.
	
	private void OnGUI() {
		// This is immediate-mode GUI, so it is drawn again on every OnGUI call.
		GUILayout.Label ("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		
		// The label and the button must stay between BeginHorizontal and EndHorizontal, or the
		// layout groups become unbalanced.
		GUILayout.BeginHorizontal();
		GUILayout.Label ("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		if(GUILayout.Button("http://itween.pixelplacement.com")){
			// Opens the page in the platform's default browser.
			Application.OpenURL("http://itween.pixelplacement.com");
		}
		GUILayout.EndHorizontal();
	}
}
