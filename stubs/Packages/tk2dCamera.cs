// Stand-in for the 2D toolkit package's camera: it keeps the zoom it is given (nothing is drawn).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public float ZoomFactor = 1f;
}
