/*
 * Keeps a static reference to the active InGameData: Awake sets it, OnDisable clears it, and
 * Instance otherwise searches the scene, logging and returning null when none exists.
 */
using UnityEngine;

public class InGameData : MonoBehaviour {
    public bool UseExternalData = false;
    private static InGameData instance;

    public static InGameData Instance {
        get {
            if (!instance) {
                instance = (InGameData) FindObjectOfType(typeof(InGameData));
                if (!instance) {
                    Debug.Log("Can not find GameData instance");
                }
            }
            return instance;
        }
    }

    // Use this for initialization
    void Awake () {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

	public void Reset () {
	}
}
