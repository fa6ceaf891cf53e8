/*
 * Loads a skin prefab under this object for its SkinPosition: Start registers with FarmSkinControl
 * and applies the skin once. UpdateSkin picks the rail skin from the nest state, or the first
 * matching asset path for the current farm type when this position is enabled. An empty choice
 * leaves existing children alone; otherwise they are destroyed and the prefab from Resources/Skin
 * is added with a reset local transform.
 */
using UnityEngine;
using Gravity.Farm;

public class SkinLoad: MonoBehaviour {
    public SkinPosition pos;

    RectTransform rect;
    public RectTransform Rect {
        get { return rect; }
    }

    // Use this for initialization
    void Start () {
        rect = GetComponent<RectTransform>();
        FarmSkinControl.Instance.AddSkinLoad(this);
        UpdateSkin();
    }
    
    public void UpdateSkin()
    {
        string skin = "";
        FarmSystemState state = FarmManager.Instance.NestState;
        if (pos == SkinPosition.Rail)
        {// 除了pos为0之外，其他的pos都可以装饰
            skin = state.RailSkin;
        }
        else if ((state.DecorateFlag & pos)!= 0)
        {
            foreach(FarmSkinItemData skinItem in GameDataSet.Instance.GetFarmSkinData(FarmManager.Instance.farmSystemType))
            {
                if (skinItem.position == pos)
                {
                    skin = skinItem.assetPath;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(skin))
        {
            return;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        GameObject skinGameObject = Instantiate (Resources.Load<GameObject> (string.Format("Skin/{0}", skin)));
		skinGameObject.transform.SetParent (transform, false);
		skinGameObject.transform.localPosition = Vector3.zero;
		skinGameObject.transform.localRotation = Quaternion.identity;
		skinGameObject.transform.localScale = Vector3.one;
    }
}
