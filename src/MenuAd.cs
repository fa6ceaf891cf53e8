/*
 * Handles the Escape key on the menu: it asks the service provider to exit the game and shows the
 * exit_game advertisement, then ignores further presses through canClick. When the provider
 * reports the exit step complete, it opens the quit message box. PlayAd shows a splash ad only
 * while the global isPopMenuAd flag is set, then clears it.
 */
using UnityEngine;
using DG.Tweening;
using Gravity;
using Gravity.Farm;
using Gravity.Platform;

public class MenuAd : MonoBehaviour {

	private static MenuAd instance;
	public bool canClick;
	private ServiceProviderManager providerManager;

	public static MenuAd Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(MenuAd)) as MenuAd;
			}
			return instance;
		}
	}

	// Use this for initialization
	void Start () {
		canClick = true;
		providerManager = ServiceProviderManager.Instance;
		if (providerManager != null) {
			// Subscribed only when a manager exists; OnDestroy unsubscribes under the same check.
			providerManager.OnShowGameExitComplete += OnShowGameExitComplete;
		}
	}

	void OnDestroy()
	{
		if (providerManager != null) {
			providerManager.OnShowGameExitComplete -= OnShowGameExitComplete;
		}
	}

	void OnShowGameExitComplete()
	{
		canClick = false;
		MessageBoxManager.Instance.Open("QuitMessagebox", new MessageBoxManager.MessageBoxArgs());
	}

	void PlayAd()
	{
		if (GlobalManager.Instance.isPopMenuAd)
		{
			AdvertisementViewModel.PlayAd(AdCategory.GameSplash);
			GlobalManager.Instance.isPopMenuAd = false;
		}
	}

	// Update is called once per frame
	void Update () {
		if (!canClick) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameExit();
			OpenSplash();
		}
	}

	void OpenSplash() {
		AdvertisementManager.Instance.ShowImmediately("exit_game", AdsType.None);
	}

	public void CloseSplash() {
		AdvertisementManager.Instance.CloseImmediately("exit_game");
	}

	void GameExit()
	{
		ServiceProviderManager.Instance.ExitGame();
		canClick = false;
	}
}
