/*
 * Forwards drag events from a UI widget to the selection handler and, on click, steps the
 * selection one vehicle left or right according to its configured action.
 */
using UnityEngine;

public class BikeSelectDragHandler: MonoBehaviour {

	public enum ClickAction { None = 0, MoveLeft = 1, MoveRight = 2 };

	public BikeSelectionHandler HandlerScript;
	public ClickAction ActionWhenClicked;

	private void OnDrag (Vector2 Delta) {	
		HandlerScript.DragSelection (Delta);
	}

	private void OnDragStart () {
		HandlerScript.OnDragStart ();
	}

	private void OnDragEnd () {
		HandlerScript.OnDragEnd ();
	}

	private void OnClick () {
		switch (ActionWhenClicked) {
			case ClickAction.MoveLeft:
				HandlerScript.ChangeSelection (-1);
				break;
			case ClickAction.MoveRight:
				HandlerScript.ChangeSelection (1);
				break;
			default:
				break;
		}
	}
}
