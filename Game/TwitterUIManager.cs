/*
 * A MonoBehaviour whose OnGUI callback draws nothing.
 */
using UnityEngine;

public class TwitterUIManager : MonoBehaviour {
	void  OnGUI (){
	}
}
