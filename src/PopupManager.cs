/*
 * Counts open popups; PopupClosed throws InvalidOperationException when the count is already zero,
 * so each close needs a matching open.
 */
using System;
using UnityEngine;

public class PopupManager : MonoBehaviour {

	private int mOpenPopups;

	void Awake() {
		mOpenPopups = 0;
	}

	public void PopupOpened() {
		mOpenPopups++;
	}

	public void PopupClosed() {
		if (mOpenPopups <= 0) {
			throw new System.InvalidOperationException();
		}
		mOpenPopups--;
	}

	public bool IsPopupOpen() {
		return mOpenPopups > 0;
	}
}
