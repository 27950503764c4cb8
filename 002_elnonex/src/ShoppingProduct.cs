/*
 * A Unity component whose Start and Update callbacks run no code.
 */
using UnityEngine;

public class ShoppingProduct : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}
}
