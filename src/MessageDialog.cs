/*
 * Fields only: a message's title, text, type and blur flag, read while its object is active.
 */
using UnityEngine;

public class MessageDialog : MonoBehaviour {
	public enum MessageType { OK }

	public string Message;
	public string Title;
	public MessageType Type;
	public bool BlurBg;
}
