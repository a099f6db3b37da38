/*
 * Shows a square UI marker over a world point that shrinks to nothing over duration and then
 * removes itself. Start and each Update project the point to screen space, and UpdateColor picks
 * green for 0 or red for 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveCursor : MonoBehaviour {

    public Vector3 centerPoint;
    public float size;
    public float duration;
    public float remaining;
	public RectTransform rectTransform;
	public Image image;

	void Start () {
        transform.position = Camera.main.WorldToScreenPoint(centerPoint);
        rectTransform.sizeDelta = new Vector2(size, size);
        remaining = duration;
    }
	
	void Update () {

        // Dividing by timeScale counts real seconds rather than game seconds.
        remaining -= Time.deltaTime / Time.timeScale;
        if (remaining <= 0) {
            Destroy(gameObject);
        }

        transform.position = Camera.main.WorldToScreenPoint(centerPoint);
		rectTransform.sizeDelta = new Vector2 (size * remaining / duration, size * remaining / duration);

    }

	public void UpdateColor(int color) {
		if (color == 0) {
			image.color = Color.green;
		}
		if (color == 1) {
			image.color = Color.red;
		}
	}

}
