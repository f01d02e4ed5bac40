/*
 * Lets the user drag with the left mouse button from one object to another. It draws a
 * LineRenderer from the subject to the pointer and marks accepted targets with indicator objects.
 * Behaviour comes from the public delegates: isValidSubject decides what may start a drag,
 * isValidTarget and getTargetTransform decide which targets are accepted and which transforms get
 * indicators, and callback or cancel runs on release. Update acts as a state machine over
 * mouseDown, subject, line.enabled and lastTarget, and Stop resets all of them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public delegate bool IsValidSubject(GameObject subject);
public delegate bool IsValidTarget(GameObject subject, GameObject target);
public delegate void DraggedObject(GameObject subject, GameObject target);
public delegate Vector3 GetSubjectPosition(GameObject subject);
public delegate Transform[] GetTransform(GameObject subject, GameObject target);
public delegate void Cancel(GameObject subject, bool dragged);

[RequireComponent(typeof(LineRenderer))]
public class DraggableObject : MonoBehaviour {

    /// <summary>
    /// This is an optional UI Image that follows the pointer. Stop puts it back and then clears
    /// this reference.
    /// </summary>
    [HideInInspector] public GameObject cursor;
    public Color validTargetColor;
    /// <summary>
    /// When set, a drag may start over UI, and hit tests try UI raycasts before physics.
    /// </summary>
    public bool checkUI;
    public GameObject indicatorPrefab;

    [HideInInspector] public IsValidSubject isValidSubject = a => true;
    [HideInInspector] public IsValidTarget isValidTarget = (a, b) => true;
    [HideInInspector] public DraggedObject callback = (a, b) => { };
    /// <summary>
    /// By default the line starts just under half a unit above the subject.
    /// </summary>
    [HideInInspector] public GetSubjectPosition getSubjectPosition = (GameObject subject) => subject.transform.position + Vector3.up * 0.499f;
    [HideInInspector] public GetTransform getTargetTransform = (subject, target) => new Transform[] { target.transform };
    [HideInInspector] public Cancel cancel = (source, dragged) => { };

    LineRenderer line;
    /// <summary>
    /// This is true from the first moved frame of a press until Stop, even if no valid subject was
    /// found.
    /// </summary>
    bool mouseDown;
    GameObject subject;
    /// <summary>
    /// Holds the indicators currently shown, each parented to one target transform; it is null when
    /// there are none.
    /// </summary>
    List<GameObject> targetIndicators;
    /// <summary>
    /// The line's end colour at Awake, restored whenever the pointed object is not a valid target.
    /// </summary>
    Color invalidColor;
    
    /// <summary>
    /// The pointer position last seen; while the button is held, a frame with an unmoved pointer is
    /// skipped.
    /// </summary>
    Vector3 lastPosition;
    /// <summary>
    /// The cursor's position before the drag, restored by Stop.
    /// </summary>
    Vector3 cursorPos;

    /// <summary>
    /// The object pointed at on the last moved frame, so indicators are rebuilt only when that
    /// object changes.
    /// </summary>
    GameObject lastTarget;

    void Awake() {
        line = GetComponent<LineRenderer>();
        this.invalidColor = line.endColor;
    }

    void Update() {
        if (Input.GetMouseButton(0)) {
            // Skipping this frame also skips the line-end and cursor updates below.
            if (Input.mousePosition.Equals(lastPosition)) {
                return;
            }
            lastPosition = Input.mousePosition;
            RaycastHit hit;

            if (!mouseDown) {
                // Without checkUI, a press over UI does not start a drag. mouseDown stays false,
                // so a later moved frame tries again.
                if (checkUI || !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
                    mouseDown = true;
                    subject = GetClickedObject(out hit);
                    // An invalid press still sets mouseDown, so the rest of this hold does nothing
                    // until release runs Stop.
                    if (subject == null || !isValidSubject(subject)) {
                        subject = null;
                        if (targetIndicators != null) {
                            foreach (GameObject indicator in targetIndicators) {
                                indicator.SetActive(false);
                            }
                        }
                        return;
                    }
                    // Only the line's start is set here. The line stays disabled until the pointer
                    // leaves the subject.
                    line.SetPosition(0, this.getSubjectPosition(subject));
                    if (this.cursor != null) {
                        this.cursorPos = this.cursor.transform.position;
                        this.cursor.GetComponent<Image>().raycastTarget = false;
                    }
                }
            } else {
                if (line.enabled) {
                    GameObject target = GetClickedObject(out hit);

                    if (target != this.lastTarget) {
                        this.lastTarget = target;
                        if (target != null && this.isValidTarget(subject, target)) {
                            Transform[] targets = getTargetTransform(subject, target);
                            
                            // Indicators whose parent is not among the new target transforms are
                            // destroyed. The i-- keeps the index on the item that shifted into the
                            // removed slot.
                            for (int i = 0; targetIndicators != null && i < targetIndicators.Count; i++) {
                                GameObject targetIndicator = targetIndicators[i];
                                if (Array.IndexOf(targets, targetIndicator.transform.parent) == -1) {
                                    Destroy(targetIndicator);
                                    targetIndicators.RemoveAt(i);
                                    i--;
                                }
                            }
                            if (targetIndicators == null) {
                                targetIndicators = new List<GameObject>();
                            }
                            foreach (Transform transform in targets) {
                                // A transform gets a new indicator only if none is already
                                // parented to it, so an indicator shared by the old and new
                                // targets stays put.
                                if (targetIndicators.Where(indicator => indicator.transform.parent == transform).Count() == 0) {
                                    GameObject newTargetIndicator = GameObject.Instantiate(indicatorPrefab, transform);
                                    // Setting the world rotation to identity keeps the indicator
                                    // from taking its target's rotation.
                                    newTargetIndicator.transform.rotation = Quaternion.identity;
                                    targetIndicators.Add(newTargetIndicator);
                                }
                            }
                            line.endColor = this.validTargetColor;
                        } else {
                            // An empty or invalid target clears all indicators and restores the
                            // original line colour.
                            if (targetIndicators != null) {
                                foreach (GameObject indicator in targetIndicators) {
                                    Destroy(indicator);
                                }
                            }
                            targetIndicators = null;
                            line.endColor = this.invalidColor;
                        }
                    }
                } else {
                    if (subject != null) {
                        GameObject target = GetClickedObject(out hit);

                        // The line appears once the pointer is over anything other than the
                        // subject, including empty space, where the hit test returns null.
                        if (target != subject) {
                            line.enabled = true;
                        }
                    }
                }
            }

            if (cursor != null) {
                cursor.transform.position = Input.mousePosition;
            }

            // The line end is the pointer converted to world space, with its height flattened to
            // the line start.
            Vector3 lineEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            lineEnd.y = line.GetPosition(0).y;
            line.SetPosition(1, lineEnd);
        } else {
            // On release, a visible line over a valid target runs callback, and a visible line
            // anywhere else calls cancel with dragged true. A subject released before the line
            // appeared calls cancel with dragged false.
            if (line.enabled && subject != null) {
                RaycastHit hit;
                GameObject target = GetClickedObject(out hit);
                
                if (target != null && this.isValidTarget(subject, target)) {
                    callback(subject, target);
                } else {
                    cancel(subject, true);
                }
            } else if (subject != null) {
                cancel(subject, false);
            }
            // Stop also runs on each frame the button is up, so it clears cursor on each of those
            // frames.
            Stop();
        }
    }

    public void Stop() {
        line.enabled = false;
        mouseDown = false;
        subject = null;
        this.lastTarget = null;
        if (this.cursor != null) {
            this.cursor.transform.position = this.cursorPos;
            this.cursor.GetComponent<Image>().raycastTarget = true;
        }
        cursor = null;
        if (targetIndicators != null) {
            foreach (GameObject indicator in targetIndicators) {
                Destroy(indicator);
            }
            targetIndicators = null;
        }
    }

    /// <summary>
    /// When checkUI is set and any UI element is under the pointer, it returns the last entry of
    /// the EventSystem raycast list with an empty hit. Otherwise it casts a physics ray from the
    /// main camera through the pointer.
    /// </summary>
    GameObject GetClickedObject(out RaycastHit hit) {
        if (checkUI) {
            UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current) {
                position = Input.mousePosition
            };
     
            List < UnityEngine.EventSystems.RaycastResult> raycastResults = new List < UnityEngine.EventSystems.RaycastResult >();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, raycastResults);
            if (raycastResults.Count > 0) {
                hit = new RaycastHit();
                return raycastResults[raycastResults.Count - 1].gameObject;
            }
        }
        GameObject target = null;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Returns the nearest collider along the ray at any distance, or null if none is hit.
        if (Physics.Raycast(ray.origin, ray.direction * 10, out hit)) {
            target = hit.collider.gameObject;
        }
        return target;
    }
}
