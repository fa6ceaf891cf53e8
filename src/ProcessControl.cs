/*
 * Shows progress through a species' action sequence. Init keeps only the actions that have an icon
 * in FarmManager.processConfig and fills one icon slot for each. EnterState sets a fill range from
 * the previous step's fraction to the current one. Update animates toward it, then hides the bar
 * after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Gravity;
using Gravity.DataBinding;
using Gravity.Farm;

/// <summary>
/// Serializable so a list of these can be edited in the Inspector as the action-to-icon table.
/// </summary>
[System.Serializable]
public class ProcessItem
{
    public SpeciesAction state;
    public Sprite sprite;
}
public class ProcessControl : MonoBehaviour
{
    public GameObject root;
    public Image slider;
    public List<GameObject> items;
    private List<SpeciesAction> stateList;
    private float targetValue;
    private float startValue;
    private Timer processTimer;
    private Timer delayTimer;
    void Awake()
    {
        processTimer = new Timer(1.5f, false);
        delayTimer = new Timer(1f, false);
        stateList = new List<SpeciesAction>();
        slider.fillAmount = 0;
        root.SetActive(false);
    }

    void Update()
    {
        // The bar only animates while root is shown; EnterState shows it.
        if (!root.activeSelf) return;

        // The fill lerps from startValue to targetValue over processTimer; once fillAmount equals
        // targetValue, the else branch runs delayTimer and then hides root.
        if (targetValue != slider.fillAmount)
        {
            processTimer.Update();
            slider.fillAmount = Mathf.Lerp(startValue, targetValue, processTimer.NormalizedTime);
            if (processTimer.IsEnd)
            {     
                processTimer.Reset();
            }
        }
        else
        {
            delayTimer.Update();
            if (delayTimer.IsEnd)
            {
                delayTimer.Reset();
                root.SetActive(false);
            }
        }
    }

    public void Init(List<SpeciesAction> actions)
    {
        List<ProcessItem> processList = FarmManager.Instance.processConfig;
        stateList.Clear();
        int index = 0;
        foreach (SpeciesAction action in actions)
        {
            foreach (ProcessItem item in processList)
            {
                // Each matching config entry adds the action and takes the next slot in items, so
                // items needs a slot for every match, duplicates included.
                if (item.state == action)
                {
                    stateList.Add(action);
                    items[index].transform.parent.gameObject.SetActive(true);
                    items[index].GetComponent<Image>().sprite = item.sprite;
                    index++;
                }
            }
        }
    }

    public void EnterState(SpeciesAction nextState)
    {
        // Actions without a configured icon are ignored.
        if (!stateList.Contains(nextState)) return;

        int index = stateList.IndexOf(nextState);
        if(index == 0)
        {
            slider.fillAmount = 0;
            return;
        }
        root.SetActive(true);
        // With 5 kept actions, entering index 2 animates from 0.25 to 0.5; index 0 only resets the
        // fill to 0 and returns early, so a one-action list never reaches this division.
        targetValue = (float)index / (stateList.Count - 1);
        startValue = (float)(index - 1) / (stateList.Count - 1);
    }
}
