/*
 * Shows and hides a window by tweening its CanvasGroup alpha between 0 and 1 over 0.1 seconds,
 * with FadeUpdate scaling the window in step. Passing direct jumps straight to the end state and
 * skips the tween. Hide stores its destroy argument in a field, and Deactivate reads that field
 * when the fade-out completes, so the choice between destroying and disabling survives until the
 * tween calls back.
 */
using UnityEngine;
using System.Collections;

public class WindowTween : MonoBehaviour {
	public void Show(bool direct = false) {
		CanvasGroup cg = GetComponent<CanvasGroup>();

		gameObject.SetActive(true);
		cg.interactable = true;

		if (direct) {
			Tween.Stop(gameObject);
			cg.alpha = 1.0f;
			cg.interactable = true;
			cg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		else {
			cg.alpha = 0.0f;
			Tween.Stop(gameObject);
			Tween.ValueTo(gameObject, new Hashtable() {
				{"from", 0},
				{"to", 1},
				{"time", 0.1f},
				{"onupdate", "FadeUpdate"},
			});
		}
	}

	private bool destroy;
	public void Hide(bool direct = false, bool destroy = false) {
		this.destroy = destroy;

		CanvasGroup cg = GetComponent<CanvasGroup>();
		cg.interactable = false;

		if (direct) {
			cg.alpha = 0.0f;
			Deactivate();
		}
		else {
			Tween.Stop(gameObject);
			Tween.ValueTo(gameObject, new Hashtable() {
				{"from", cg.alpha},
				{"to", 0},
				{"time", 0.1f},
				{"onupdate", "FadeUpdate"},
				{"oncomplete", "Deactivate"},
			});
		}
	}

	private void FadeUpdate(float value) {
		CanvasGroup cg = GetComponent<CanvasGroup>();
		cg.alpha = value;
		// Maps alpha 0..1 to scale 0.95..1.0; for example, a value of 0.5 gives 0.95 + 0.025 =
		// 0.975.
		float scale = 0.95f + value/20.0f;
		cg.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	private void Deactivate() {
		if (destroy) {
			Destroy(gameObject);
		}
		else {
			gameObject.SetActive(false);
		}
	}
}
