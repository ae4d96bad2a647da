/*
 * Drives the in-app purchase panel. Show sets up the four purchase buttons with SKU, title and
 * description, closes the wrapper menu and activates the panel; Hide deactivates it. Purchases and
 * restores are started through Purchasing and then polled every frame until its result is no
 * longer none, and the outcome appears in an info box for a few seconds. The restore button is
 * shown only on iPhone.
 */
using UnityEngine;
using System.Collections;
using System;

public class GUIPurchasing : MonoBehaviour {

  private GameObject m_infoBox;
  public PurchaseButton m_BuyButtonWarPatrol;
  public PurchaseButton m_BuyButtonRandomMission;
  public PurchaseButton m_BuyButtonChallenge2;
  public PurchaseButton m_BuyButtonChallenge3;

  private GameObject m_restorePurchasesButton;

  // pattern instance
  private static GUIPurchasing instance;
  public static GUIPurchasing Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUIPurchasing");
        if (go) {
          instance = go.GetComponent<GUIPurchasing>();
        }
      }
      return instance;
    }
  }

  /// <summary>
  /// Hide here runs Instance while the object is still active, which caches the reference;
  /// GameObject.Find skips inactive objects, so a later first lookup would return null.
  /// </summary>
  void Awake() {
    m_infoBox = transform.FindChild("InfoBox").gameObject;
    m_infoBox.SetActive(false);
    m_restorePurchasesButton = transform.FindChild("Restore").gameObject;
    // The restore button is active only when running on iPhone.
    m_restorePurchasesButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    Hide();
  }

  void Start() {
  }

  public static void Show() {

    // set up each button....
    Instance.m_BuyButtonWarPatrol.Init("com.ralvalia.crashdivelite.warpatrol01", "War Patrol", "Take your u-boat on an extended patrol of the North Atlantic.");
    Instance.m_BuyButtonRandomMission.Init("com.ralvalia.crashdivelite.randommission01", "Random Mission Generator", "Create an unlimited number of random convoy encounters.");
    Instance.m_BuyButtonChallenge2.Init("com.ralvalia.crashdivelite.challenge02", "Challenge Mission 2", "Unlocks Challenge Mission 2: \"Give Me Liberty\".");
    Instance.m_BuyButtonChallenge3.Init("com.ralvalia.crashdivelite.challenge03", "Challenge Mission 3", "Unlocks Challenge Mission 3: \"Whale Country\".");

    MenuWrapper.Instance.CloseMenu(false);
    Instance.gameObject.SetActive(true);
  }

  public static void Hide() {
    Instance.gameObject.SetActive(false);
  }

  /// <summary>
  /// Requests product details, hides the panel, and reopens the wrapper menu in Play mode.
  /// </summary>
  public void CloseButtonClicked() {
    Purchasing.GetProductDetails();
    Hide();
    MenuWrapper.Instance.m_mode = MenuWrapper.Mode.Play;
    MenuWrapper.Instance.ShowMenu(false);
  }

  public void RestoreButtonClicked() {
    StartCoroutine(iRestore());
  }

  /// <summary>
  /// Waits until Purchasing reports a restore result. On success it shows a message and calls Show
  /// again so the buttons are set up afresh; on failure it only shows the message.
  /// </summary>
  private IEnumerator iRestore() {
    Purchasing.RestorePurchases();
    while (Purchasing.RestoreResult == Purchasing.e_result.none) { // blocking
      yield return 0;
    }
    if (Purchasing.RestoreResult == Purchasing.e_result.success) {
      yield return StartCoroutine(iShowResult("Purchases Restored!"));
      Show();
    }
    else {
      yield return StartCoroutine(iShowResult("Restore failed; Check network connection and iTunes account."));
    }
  }

  /// <summary>
  /// Refuses early with a message when in-app purchases are disabled on the device; otherwise it
  /// starts the purchase coroutine on the panel.
  /// </summary>
  public static void BuyItem(PurchaseButton button) {
    if (!SA.IOSNative.StoreKit.PaymentManager.Instance.IsInAppPurchasesEnabled) {
      Instance.StartCoroutine(Instance.iShowResult("In-App Purchases are disabled on this device.\n(Settings: General -> Restrictions)"));
      return;
    }
    Instance.StartCoroutine(Instance.iBuyItem(button));
  }

  /// <summary>
  /// Waits for a purchase result; only on success does the button update its state. A failure shows
  /// nothing here.
  /// </summary>
  private IEnumerator iBuyItem(PurchaseButton button) {
    Purchasing.PurchaseSKU(button.m_SKU);
    while(Purchasing.PurchaseResult == Purchasing.e_result.none) { // blocking
      yield return 0;
    }
    if (Purchasing.PurchaseResult == Purchasing.e_result.success) {
      button.SetState();
    }
  }

  /// <summary>
  /// Shows the message in the info box for 3 seconds. WaitForSeconds runs on scaled time, so the
  /// box stays up for as long as the time scale is zero.
  /// </summary>
  IEnumerator iShowResult(string message) {
    m_infoBox.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = message;
    m_infoBox.SetActive(true);
    yield return new WaitForSeconds(3.0f);
    m_infoBox.SetActive(false);
  }
}
