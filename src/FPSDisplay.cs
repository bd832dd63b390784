/*
 * Component holding only a private frame-time field and no methods.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {

	private float deltaTime;
}
