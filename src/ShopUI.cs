using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character shop: shows the coins, buys characters with them and chooses the one to play.
/// Characters up to GameManager.DataCharacterUnlock are bought.
/// </summary>
public class ShopUI : MonoBehaviour {

    [SerializeField] private Text coinText;
    [SerializeField] private int[] prices;
    [SerializeField] private GameObject[] buyButtons;
    [SerializeField] private GameObject[] chosenMarks;

    private GameManager gameManager;
    private System.Action<object> loadShop;

    private void Awake() {
        loadShop = parameter => LoadShop((GameManager)parameter);
        EventManager.Register(EventID.LoadShop, loadShop);
    }

    private void OnDestroy() {
        EventManager.Remove(EventID.LoadShop, loadShop);
    }

    private void Start() {
        EventManager.Trigger(EventID.LoadShopReceive, null);
    }

    private void LoadShop(GameManager manager) {
        gameManager = manager;
        coinText.text = gameManager.currentCoin.ToString();
        for (int i = 0; i < prices.Length; i++) {
            buyButtons[i].SetActive(i > gameManager.DataCharacterUnlock);
            chosenMarks[i].SetActive(i == gameManager.DataCharacterCurrent);
        }
    }

    public void BuyCharacter(int index) {
        if (index <= gameManager.DataCharacterUnlock || gameManager.currentCoin < prices[index]) {
            return;
        }
        EventManager.Trigger(EventID.MinusCoin, prices[index]);
        EventManager.Trigger(EventID.BuyCharacter, index);
        LoadShop(gameManager);
    }

    public void SelectCharacter(int index) {
        if (index > gameManager.DataCharacterUnlock) {
            return;
        }
        EventManager.Trigger(EventID.SelectCharacter, index);
        LoadShop(gameManager);
    }
}
