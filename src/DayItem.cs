/*
 * A selectable day cell whose State decides whether its button is clickable and whether it shows
 * its number or a token. Selecting it plays a wave animation, and the last frame of the
 * TurnToAchieved animation is passed on to a callback.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class DayItem : MonoBehaviour {
	public enum State {
		UNAVAILABLE,
		AVAILABLE,
		ACHIEVED
	}

	[SerializeField]
	private Button button;
	[SerializeField]
	private Text text;
	[SerializeField]
	private Image token;
	[SerializeField]
	private Graphic selectedImg;
	private Animator animator;
	private State mState;

	private void Awake () {
		animator = base.GetComponent<Animator> ();
		selectedImg.gameObject.SetActive(false);
	}

	public State state {
		get{ return mState; }
		set {
			mState = value;
			// Clickable in every state but UNAVAILABLE; the day number shows until ACHIEVED, and
			// from then on the token replaces it.
			button.interactable = State.UNAVAILABLE != state;
			text.gameObject.SetActive (State.ACHIEVED != value);
			token.gameObject.SetActive (State.ACHIEVED == value);
		}
	}

	public int day {
		// Reads the day back from the label, so int.Parse throws a FormatException if the label
		// holds anything but an integer.
		get { return int.Parse (text.text); }
		set { text.text = value.ToString (); }
	}

	public bool selected {
		set {
			animator.Play (value? "WaveOut": "NoWave", 0, 0);
            selectedImg.gameObject.SetActive (value && State.AVAILABLE == state);
			// A selected cell is never clickable; deselecting restores the same rule the state
			// setter applies.
			if (value) {
				button.interactable = false;
			} else {
				button.interactable = State.UNAVAILABLE != state;
			}
		}
	}

	public void TurnToAchieved () {
		animator.Play ("TurnToAchieved", 0, 0);
	}

	/// <summary>
	/// Passes this cell to onLastFrameOfTurnToAchievedAnim if a handler is set; with none set, the
	/// animation end is ignored.
	/// </summary>
	public void OnLastFrameOfAnim () {
		if (onLastFrameOfTurnToAchievedAnim != null) {
			onLastFrameOfTurnToAchievedAnim (this);
		}
	}

	public Action<DayItem> onLastFrameOfTurnToAchievedAnim { get; set;}
}
