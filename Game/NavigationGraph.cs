/*
 * Builds a directional neighbour map over the BoxColliders under this object. In Start each
 * collider is compared with every collider in the list, each offset is classified as left, right,
 * top, bottom or stay from its slope, and the nearest collider per direction is stored under the
 * (collider, direction) pair. OnDrawGizmos draws those links in the editor with one colour per
 * direction. CreateXML rebuilds the map by calling Start, and LoadXML does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NavigationGraph : MonoBehaviour {
    enum EDirection {
        E_LEFT,
        E_RIGHT,
        E_TOP,
        E_BOT,
        E_STAY
    }

    /// <summary>
    /// Maps (collider, direction) to the nearest collider in that direction. Because each collider
    /// is also compared with itself at offset (0, 0), it gets an E_STAY entry pointing to itself.
    /// </summary>
    private Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider> directions;
    private BoxCollider[] buttons;

    void Start() {
        directions = new Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider>();
        // Collects BoxColliders on this GameObject and its active children.
        buttons = GetComponentsInChildren<BoxCollider>();

        foreach(BoxCollider button in buttons) {
            float xCurrent = button.transform.position.x;
            float yCurrent = button.transform.position.y;

            AllDirection(xCurrent, yCurrent, button);
        }
    }

    public void CreateXML(string filename) {
        // Start allocates a new dictionary, so each call replaces the whole map; the filename is
        // not used.
        Start();
    }

    public void LoadXML(string filename) {

    }

    private BoxCollider getButton(string name) {
        foreach(BoxCollider button in buttons) {
            // Matches against the collider's ToString() text, not against its GameObject name
            // field.
            if(button.ToString() == name) {
                return button;
            }
        }
        return null;
    }

    private EDirection GetEDirection(String name) {
        // Any unrecognised name maps to E_STAY.
        if("E_LEFT" == name) {
            return EDirection.E_LEFT;
        }
        if("E_RIGHT" == name) {
            return EDirection.E_RIGHT;
        }
        if("E_TOP" == name) {
            return EDirection.E_TOP;
        }
        if("E_BOT" == name) {
            return EDirection.E_BOT;
        }
        return EDirection.E_STAY;
    }

    void OnDrawGizmos() {
        if(buttons == null) {
            return;
        }

        foreach(BoxCollider button in buttons) {
            // Only the four moving directions are drawn; E_STAY entries get no line.
            EDirection d = EDirection.E_RIGHT;
            KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection>(button, d);

            if(directions.ContainsKey(key)) {
                Gizmos.color = Color.red;
                // The 0.015 offset on right and top lines keeps them apart from the matching left
                // and bottom lines drawn between the same pair.
                Gizmos.DrawLine(TranslatePositionRight(button) + new Vector3(.015f, .015f, .015f), TranslatePositionLeft(directions[key]) + new Vector3(.015f, .015f, .015f));
            }

            d = EDirection.E_LEFT;
            key = new KeyValuePair<BoxCollider, EDirection>(button, d);

            if(directions.ContainsKey(key)) {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(TranslatePositionLeft(button), TranslatePositionRight(directions[key]));
            }

            d = EDirection.E_TOP;
            key = new KeyValuePair<BoxCollider, EDirection>(button, d);

            if(directions.ContainsKey(key)) {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(TranslatePositionTop(button) + new Vector3(.015f, .015f, .015f), TranslatePositionBot(directions[key]) + new Vector3(.015f, .015f, .015f));
            }

            d = EDirection.E_BOT;
            key = new KeyValuePair<BoxCollider, EDirection>(button, d);

            if(directions.ContainsKey(key)) {
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(TranslatePositionBot(button), TranslatePositionTop(directions[key]));
            }
        }
    }

    private Vector3 TranslatePositionRight(BoxCollider button) {
        Vector3 res = button.transform.position;
        // Set is called with the current components, so all four Translate helpers return the
        // collider's world position unchanged.
        if(button.size.x < 1000f || button.size.y < 1000f) {
            res.Set(res.x, res.y, res.z);
        }
        return res;
    }

    private Vector3 TranslatePositionLeft(BoxCollider button) {
        Vector3 res = button.transform.position;

        if(button.size.x < 1000f || button.size.y < 1000f) {
            res.Set(res.x, res.y, res.z);
        }
        return res;
    }


    private Vector3 TranslatePositionTop(BoxCollider button) {
        Vector3 res = button.transform.position;
        if(button.size.x < 1000f || button.size.y < 1000f) {
            res.Set(res.x, res.y, res.z);
        }
        return res;
    }

    private Vector3 TranslatePositionBot(BoxCollider button) {
        Vector3 res = button.transform.position;

        if(button.size.x < 1000f || button.size.y < 1000f) {
            res.Set(res.x, res.y, res.z);
        }
        return res;
    }

    private void AllDirection(float xCurrent, float yCurrent, BoxCollider buttonCurrent) {
        // Nearest distance found so far per direction for this one collider. The first match in a
        // direction is stored, and a later one replaces it only when strictly closer, so on a tie
        // the earlier collider in the array wins.
        Dictionary<EDirection, double> distances = new Dictionary<EDirection, double>();

        foreach(BoxCollider buttonToCompare in buttons) {
            float xCompare = buttonToCompare.transform.position.x - xCurrent;
            float yCompare = buttonToCompare.transform.position.y - yCurrent;

            double d = Distance(xCompare, yCompare);
            // Distance and slope use x and y only; z is ignored.
            double slope = Slope(xCompare, yCompare);

            EDirection direction = GetDirection(slope, xCompare, yCompare);

            KeyValuePair<BoxCollider, EDirection> key = new KeyValuePair<BoxCollider, EDirection>(buttonCurrent, direction);

            if(distances.ContainsKey(direction)) {
                if(d < distances[direction]) {
                    distances[direction] = d;
                    directions[key] = buttonToCompare;
                }
            }
            else {
                directions.Add(key, buttonToCompare);
                distances.Add(direction, d);
            }
        }
    }

    private double Distance(float x, float y) {
        float temp = x * x + y * y;
        return Mathf.Sqrt(temp);
    }

    private double Slope(float x, float y) {
        double res = 0;

        if(x != 0) {
            // The slope stays 0 when x is 0; GetDirection handles that case through its own x == 0
            // check.
            res = y / x;
        }

        return res;
    }

    private EDirection GetDirection(double slope, float x, float y) {
        // "vertical" holds when the offset is at least as wide as tall (|slope| <= 1) and leads to
        // right or left. Offset (3, 1) gives E_RIGHT, (1, 3) gives E_TOP, and (-2, -2) has slope
        // 1, sets both flags and falls to E_LEFT.
        bool vertical = slope <= 1 && slope >= -1;
        bool horizontal = slope >= 1 || slope <= -1;

        // A purely vertical offset always goes to top or bottom, and a purely horizontal one to
        // right or left.
        if(x == 0) {
            vertical = false;
            horizontal = true;
        }
        else if(y == 0) {
            vertical = true;
            horizontal = false;
        }

        // A collider at the same x and y, including the collider itself, is classified as E_STAY.
        if(x == 0 && y == 0) {
            return EDirection.E_STAY;
        }
        else if(x >= 0 && vertical) {
            return EDirection.E_RIGHT;
        }
        else if(y >= 0 && horizontal) {
            return EDirection.E_TOP;
        }
        else if(x <= 0 && vertical) {
            return EDirection.E_LEFT;
        }
        else if(y <= 0 && horizontal) {
            return EDirection.E_BOT;
        }

        return EDirection.E_STAY;
    }

    void Update() {

    }
}
