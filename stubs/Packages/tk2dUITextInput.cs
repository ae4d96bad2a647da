// Stand-in for the 2D toolkit package's text input field: the text typed so far (the host types by setting it).
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public string Text = "";
}
