/*
 * Wraps one SpeciesItemData for a species selection entry, with Price and CanAfford computed on
 * each read. Until the ChoosePond guide stage is complete, a Lobster entry shows price "0" and is
 * always affordable. Otherwise Price is the data's price, and CanAfford compares that price with
 * the player's gold. OnGoldChange raises change notifications for both, so bindings read them
 * again.
 */
using Gravity.Farm;
using Gravity.DataBinding;


public class SpeciesSelectItemModel : BindableObject
{
    private SpeciesItemData nestData;

    public string Icon { get { return nestData.selectIcon; } }

    public string Price
    {
        get
        {
            if (!TutorialGuideManager.Instance.CheckStageComplete(GuideStageType.ChoosePond) &&
                nestData.type == SpeciesType.Lobster)
            {
                return "0";
            }
            return nestData.price.ToString();
        }

    }

    public bool CanAfford
    {
        get
        {
            if (!TutorialGuideManager.Instance.CheckStageComplete(GuideStageType.ChoosePond) &&
                nestData.type == SpeciesType.Lobster)
            {
                return true;
            }

            // Example: with 100 gold, a price of 100 is affordable and a price of 101 is not.
            return PlayerCharacter.Instance.Gold >= nestData.price;
        }
    }

    public SpeciesType ItemType { get { return nestData.type; } }

    private int selectButton;
    public int SelectButton
    {
        get { return selectButton; }
        set { SetProperty(ref selectButton, value); }
    }

    public ICommand ClickCommand { get; set; }

    public SpeciesSelectItemModel(Gravity.Farm.SpeciesItemData data)
    {
        nestData = data;
    }

    public void OnGoldChange()
    {
        NotifyPropertyChanged("CanAfford");
        NotifyPropertyChanged("Price");
    }
}
