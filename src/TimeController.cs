/*
 * Combines named time-scale factors into Time.timeScale: each name holds one factor, setting a
 * name replaces it, and the applied scale is the product of all factors. A static instance is set
 * in Awake and cleared in OnDisable, and GetInstance searches the scene when it is unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeController : MonoBehaviour {

	public bool enableDebug = false;

	private Dictionary<string, float> timeScaleDictionary = new Dictionary<string, float>();
	private float timeScale;

	private static TimeController instance;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static TimeController GetInstance() {
		if (!instance) {
			instance = (TimeController) FindObjectOfType(typeof(TimeController));
			if (!instance) {
				Debug.Log("Can not find TimeController instance");
			}
		}
		return instance;
	}

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void OnDisable()
	{
		instance = null;
	}

	/// <summary>
	/// Sets the time scale.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="scaleFactor">Scale factor.</param>
	public void SetTimeScale(string name, float scaleFactor) {
		if (!timeScaleDictionary.ContainsKey(name)) {
			timeScaleDictionary.Add(name, scaleFactor);
		} else {
			timeScaleDictionary[name] = scaleFactor;
		}
		UpdateTimeScale();
	}

	/// <summary>
	/// Removes the time scale modifier.
	/// </summary>
	/// <param name="name">Name.</param>
	public void RemoveTimeScale(string name) {
		// Unknown names only log a warning and leave the scale unchanged.
		if (!timeScaleDictionary.ContainsKey(name)) {
			Debug.LogWarning("Unknown time scale name: " + name, gameObject);
			return;
		}
		timeScaleDictionary.Remove(name);
		UpdateTimeScale();

	}

	void UpdateTimeScale()
	{
		// Starts at 1, so with no entries time runs normally; pause 0 and slow 0.5 give 0, and
		// removing pause gives 0.5.
		timeScale = 1;
		foreach(KeyValuePair<string, float> item in timeScaleDictionary)
		{
			timeScale *= item.Value;
		}
		Time.timeScale = timeScale;
		if (enableDebug) {
			Debug.Log("TimeScale changed: " + timeScale, gameObject);
		}
	}

}
