/*
 * Sends a click on a die to callback with its DieState, on press when onDown is set and otherwise
 * on release over the same collider, skipping clicks made over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public delegate void Callback(DieState state);

[RequireComponent(typeof(DieState))]
public class Selectable : MonoBehaviour {
	
	public Callback callback;
	public bool onDown = false;

	private DieState state;

	private void Awake() {
		state = GetComponent<DieState>();
	}

	private void OnMouseDown() {
		if (onDown && !EventSystem.current.IsPointerOverGameObject()) callback(state);
	}

	private void OnMouseUpAsButton() {
		if (!onDown && !EventSystem.current.IsPointerOverGameObject()) callback(state);
	}
}
