using UnityEngine;

/// <summary>
/// Flip-board text screen. It shows one text, or flips through several lines in turn.
/// </summary>
public class DisplayScreen : MonoBehaviour {

	public TextMesh textMesh;
	public float flipTime = 2f;		// seconds each line stays up

	private string[] lines = new string[0];
	private int line;

	public void NewText (string text) {
		SetFlipper(new string[] { text });
	}

	public void SetFlipper (string text) {
		SetFlipper(new string[] { text });
	}

	public void SetFlipper (string[] newLines) {
		CancelInvoke("Flip");
		lines = newLines;
		line = 0;
		Show(lines[0]);
		if (lines.Length > 1) InvokeRepeating("Flip", flipTime, flipTime);
	}

	void Flip () {
		line = (line + 1) % lines.Length;
		Show(lines[line]);
	}

	void Show (string text) {
		if (!textMesh) textMesh = GetComponent<TextMesh>();
		textMesh.text = text;
	}
}
