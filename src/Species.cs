/*
 * The base component for one farm plot, bound to its view through DataContext. SetData supplies
 * the plot's SpeciesState and subscribes to its changes. The current and next actions are read
 * from the GameDataSet sequence at CurrentState. Clicks toggle the species picker or claim the
 * harvest. A pick goes to the server, and the reply event refreshes the picker, rebuilds the
 * progress bar and completes the current action. Subclasses fill in InitState, DoCurrentAction,
 * OnSelectSpecies and Refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.Farm;
using Gravity;
using Gravity.DataBinding;

public class Species : BindableMonoBehaviour, ISpeciesActionReceive
{
    private SpeciesItemData nestData;
    private SpeciesState nestState;

    private bool canDoAction;
    private bool enableActionHint;
    private int addButton;
    private int finishClaim;
    private bool claimDelay;
    private bool selectPanel;
    private ObservableList<SpeciesSelectItemModel> selectList;
    private ProcessControl process;

    public SpeciesItemData NestData{get { return nestData; } }
    public SpeciesState NestState { get { return nestState; } }
    public SpeciesAction CurrentAction { get { return GameDataSet.Instance.GetSequence(nestState.SeqID).actions[nestState.CurrentState]; } }
    public SpeciesAction NextAction {
        get
        {
            SpeciesSequenceItemData sequenceData = GameDataSet.Instance.GetSequence(nestState.SeqID);
            int state = nestState.CurrentState + 1;
            // Wraps around: with 4 actions and CurrentState 3, the next action is actions[0].
            if (state >= sequenceData.actions.Count) return sequenceData.actions[0];
            return sequenceData.actions[state];
        }
    }
    public List<SpeciesProductItemData> ProductData { get { return GameDataSet.Instance.GetSpeciesProduct(nestState.SpeciesType); } }

    public bool CanDoAction
    {
        get { return canDoAction; }
        set { SetProperty(ref canDoAction, value); }
    }

    public bool EnableActionHint
    {
        get { return enableActionHint; }
        set { SetProperty(ref enableActionHint, value); }
    }

    public int ID { get { return nestState.Id; } }
    public float StateDuration { get { return nestData.idleDuration; } }
    public bool IsUnlock { get { return nestState.IsUnlock; } }
    public int AddButton { get { return addButton; } set { SetProperty(ref addButton, value); } }
    public int FinishClaim { get { return finishClaim; } set { SetProperty(ref finishClaim, value); } }
    public bool SelectPanel { get { return selectPanel; } set { SetProperty(ref selectPanel, value); } }
    public ObservableList<SpeciesSelectItemModel> SelectList { get { return selectList; } set { selectList = value; } }
    /// <summary>
    /// Assigning a bar rebuilds its icons at once from the current sequence.
    /// </summary>
    public ProcessControl Process { get { return process; } set { process = value; InitProcess(); } }
    public ICommand ClickCommand { get; set; }

    public virtual void InitState() { }

    public virtual void DoCurrentAction() { }

    public virtual void OnSelectSpecies(SpeciesType speciesType) { }
    /// <summary>
    /// Only raises the change notice so bound views re-read IsUnlock.
    /// </summary>
    public virtual void OnUnlock() { NotifyPropertyChanged("IsUnlock"); }
    public virtual void Refresh() { }
 
    void Start()
    {
        // The progress bar is a child of the species' view; nothing else assigns it.
        if (Process == null) Process = GetComponentInChildren<ProcessControl>();
        // The Process assignment above reads nestState, so SetData must have been called before
        // Start.
        InitState();
        selectList = new ObservableList<SpeciesSelectItemModel>();
        var models = GameDataSet.Instance.GetSpeciesItemData(FarmManager.Instance.farmSystemType);
        foreach (var model in models)
        {
            SpeciesSelectItemModel itemModel = new SpeciesSelectItemModel(model);
            selectList.Add(itemModel);
            // Each item gets its own command closing over its own model.
            itemModel.ClickCommand = new RelayCommand(()=>{ SelectSpecies(itemModel); });
        }

        ClickCommand = new RelayCommand(OnClick);
        GetComponent<DataContext>().Source = this;
        ClientService.Instance.ReplyChooseSpeciesTypeEvent += OnChooseSpeciesTypeEvent;
    }

    private void OnChooseSpeciesTypeEvent(FarmResult result, int id, SpeciesType speciesType)
    {
        OnGoldChange();
        // Every plot receives this reply; all of them refresh gold, but only the plot whose ID
        // matches, on success, advances.
        if (result == FarmResult.Success && id == ID)
        {
            // SelectButton is stepped as a change signal for bound views.
            foreach (var selectItem in selectList) selectItem.SelectButton++;
            InitProcess();
            OnSelectSpecies(speciesType);
            CompleteCurrentAction();
        }
    }

    private void StateMsg_PropertyChanged(object obj, string propertyName)
    {
        switch (propertyName)
        {
            // A new species type reloads nestData, and a state change tells bindings to re-read
            // CurrentAction.
            case "SpeciesType":
                InitNestData();
                break;
            case "CurrentState":
                NotifyPropertyChanged("CurrentAction");
                break;
        }
    }

    private void OnClick()
    {
        // A click while the picker is open only closes it.
        if (SelectPanel)
        {
            SelectPanel = false;
            return;
        }
        // AddButton is stepped as a view signal, and any shared picker is closed before this plot
        // decides what the click means.
        AddButton++;
        FarmManager.Instance.CloseSpeciesSelect();
        // Every sequence starts with ChooseSpecies: that is when the species picker opens.
        if (CurrentAction == SpeciesAction.ChooseSpecies)
        {
            SelectPanel = true;
            return;
        }

        // A ready claim completes at once for a Garden, while a Pond first runs the cooking
        // mini-game.
        if (CurrentAction == SpeciesAction.Claim && CanDoAction)
        {
            FinishClaim++;
            if (this is Garden)
            {
                CompleteCurrentAction();
            }
            else if(this is Pond)
            {
                FishpondManager.Instance.StartCooking();
            }               
        }
    }

    private void SelectSpecies(SpeciesSelectItemModel selectItem)
    {
        // Unaffordable picks are ignored; the panel closes before the server replies.
        if (!selectItem.CanAfford) return;
        SelectPanel = false;
        ClientService.Instance.ServerService.ChooseSpeciesType(ID, selectItem.ItemType);
    }

    private void InitNestData()
    {
        var gameData = GameDataSet.Instance;

        // With species None, the previous nestData is kept, e.g. the empty one set in SetData.
        if (nestState.SpeciesType == SpeciesType.None) return;
        nestData = gameData.GetSpeciesItemData(nestState.SpeciesType);
    }

    private void InitProcess()
    {
        if (Process != null)
        {
            var sequenceData = GameDataSet.Instance.GetSequence(nestState.SeqID);
            Process.Init(sequenceData.actions);
        }

    }

    public void NotifyAction(SpeciesAction action)
    {
        // Notifications for any action other than the current one are ignored.
        if (action != CurrentAction) return;
        DoCurrentAction();
    }

    public void SetData(SpeciesState stateData)
    {
        // A fresh empty value stands in until InitNestData finds a species, so StateDuration has
        // data to read.
        nestData = new SpeciesItemData();
        nestState = stateData;
        nestState.PropertyChanged += StateMsg_PropertyChanged;
        InitNestData();
    }

    public void DebugInfo()
    {
        
    }
    public void CompleteCurrentAction()
    {
        // In Fruiter farms a Claim is sent only when CanDoAction is set; every other action or
        // farm type is sent unconditionally.
        if(FarmManager.Instance.farmSystemType == FarmSystemType.Fruiter && CurrentAction == SpeciesAction.Claim)
        {
            if (CanDoAction)
            {
                ClientService.Instance.ServerService.CompleteCurrentAction(ID);
            }
        }
        else
        {
            ClientService.Instance.ServerService.CompleteCurrentAction(ID);
        }
    }

    public void OnGoldChange()
    {
        foreach (var selectItem in selectList) selectItem.OnGoldChange();
    }

    void OnDestroy()
    {
        // Pairs with the subscription in Start so a destroyed plot no longer receives replies.
        ClientService.Instance.ReplyChooseSpeciesTypeEvent -= OnChooseSpeciesTypeEvent;
    }
}
