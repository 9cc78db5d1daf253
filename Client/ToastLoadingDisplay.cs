using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what MGUI posts in its statics: the toast (MGUI.Toast, ClearToast) and the loading
/// overlay (MGUI.Loading, LoadingDone). A toast is taken when MGUI.CurToast changes; an empty
/// message hides the toast group.
/// </summary>
public class ToastLoadingDisplay : MonoBehaviour {
	public GameObject grToast;
	public UILabel lbToast;
	public GameObject grLoading;
	public UILabel lbLoading;

	AToast lastPosted;
	AToast current;
	float currentEnd;
	readonly Queue<AToast> waiting = new Queue<AToast>();

	void Update() {
		TakeToast();
		// A timed toast ends after its duration of real time, and the next waiting one follows.
		if (current != null && current.type != ToastType.KeepOn && RealTime.time >= currentEnd)
			ShowToast(waiting.Count > 0 ? waiting.Dequeue() : null);

		// A LoadingDone and a Loading posted in the same frame leave the loading text shown.
		if (MGUI.StopLoading) {
			MGUI.StopLoading = false;
			grLoading.SetActive(false);
		}
		if (MGUI.NewLoading) {
			MGUI.NewLoading = false;
			lbLoading.text = MGUI.CurLoading;
			grLoading.SetActive(true);
		}
	}

	void TakeToast() {
		AToast posted = MGUI.CurToast;
		MGUI.NewToast = false;
		if (posted == null || posted == lastPosted) return;
		lastPosted = posted;
		if (posted.type == ToastType.Overide) {
			waiting.Clear();
			ShowToast(posted);
		}
		else if (current == null || current.type == ToastType.KeepOn)
			ShowToast(posted);
		else
			waiting.Enqueue(posted);
	}

	void ShowToast(AToast toast) {
		current = toast != null && !string.IsNullOrEmpty(toast.message) ? toast : null;
		currentEnd = current != null ? RealTime.time + current.duration : 0;
		lbToast.text = current != null ? current.message : string.Empty;
		grToast.SetActive(current != null);
	}
}
