/*
 * Drives the in-game HUD both ways. It listens on EventManager for game state (level, coins, enemy
 * counts, health, fury, the ultimate and hold buttons, skill cooldowns, win and loss) and updates
 * texts, sliders and dialogs. Its public button handlers fire player-input events back. Input is
 * gated by two local states: holding, set by UpdateHoldingStatus, blocks attacks and skills, and
 * skillEnable, cleared and restored by CountDown, blocks a skill while it cools down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {

    [SerializeField] private Text coinText;
    [SerializeField] private Text levelText;
    [SerializeField] private AudioClip click;
    [SerializeField] private Text totalEnemyText;
    [SerializeField] private GameObject winDialog;
    [SerializeField] private GameObject loseDialog;
    [SerializeField] private Slider playerFuryBar;
    [SerializeField] private Image playerRibbon;
    [SerializeField] private Sprite[] playerRibbons;
    [SerializeField] private Slider playerFury;
    [SerializeField] private Slider playerHealthBar;
    [SerializeField] private GameObject ultimateButton;
    [SerializeField] private GameObject pauseDialog;
    [SerializeField] private Image[] cooldownLayerMask;
    [SerializeField] private GameObject effectFullscreen;
    [SerializeField] private GameObject holdButton;

    private int totalEnemy;
    private int currentEnemy;
    private int currentPlayer;
    private bool holding;
    private bool pause;
    private bool[] skillEnable;
    private IEnumerator countDown;

    private void Awake() {
        // Every Awake runs before any Start, so subscribing here lets the HUD catch events that
        // other objects raise in their Start.
        EventRegister();
        Initialize();
    }

    // Khởi tạo mặc định cho các đối tượng
    private void Initialize() {
        // There is one flag per cooldown mask, and both arrays use the same skill index. An index
        // at or past cooldownLayerMask.Length throws in PlayerCastSkill and CountDown.
        skillEnable = new bool[cooldownLayerMask.Length];
        for (int i = 0; i < skillEnable.Length; i++) {
            skillEnable[i] = true;
        }
    }

    // Đăng ký lắng nghe và đáp trả sự kiện
    private void EventRegister() {
        // Each lambda unboxes the object payload into the type its handler needs; a payload of
        // another type, such as a boxed int for UpdateFuryBar, throws InvalidCastException.
        winRound = parameter => WinRound();
        loseRound = parameter => LoseRound();
        updateHoldingStatus = parameter => UpdateHoldingStatus((bool)parameter);
        triggerUltimate = parameter => TriggerUltimate((bool)parameter);
        updateFuryBar = parameter => UpdateFuryBar((float)parameter);
        loadLevel = parameter => LoadLevel((GameManager)parameter);
        loadTotalEnemy = parameter => LoadTotalEnemy((int)parameter);
        updateCoinText = parameter => UpdateCoinText((int)parameter);
        updateEnemyText = parameter => UpdateEnemyText((int)parameter);
        triggerHoldButton = parameter => TriggerHoldButton((bool)parameter);
        updatePlayerHealth = parameter => UpdatePlayerHealth((float)parameter);
        coolDownSkill = parameter => CoolDownSkill((PlayerController)parameter);

        EventManager.Register(EventID.WinRound, winRound);
        EventManager.Register(EventID.LoseRound, loseRound);
        EventManager.Register(EventID.LoadLevel, loadLevel);
        EventManager.Register(EventID.UpdateHoldingStatus, updateHoldingStatus);
        EventManager.Register(EventID.TriggerUltimate, triggerUltimate);
        EventManager.Register(EventID.UpdateFuryBar, updateFuryBar);
        EventManager.Register(EventID.CoolDownSkill, coolDownSkill);
        EventManager.Register(EventID.LoadTotalEnemy, loadTotalEnemy);
        EventManager.Register(EventID.UpdateCoinText, updateCoinText);
        EventManager.Register(EventID.UpdateEnemyText, updateEnemyText);
        EventManager.Register(EventID.TriggerHoldButton, triggerHoldButton);
        EventManager.Register(EventID.UpdatePlayerHealth, updatePlayerHealth);
    }

    private void OnDestroy() {
        // Remove gets the same delegate instances that were registered; new lambdas here would not
        // match, and the old ones would stay subscribed.
        EventManager.Remove(EventID.WinRound, winRound);
        EventManager.Remove(EventID.LoseRound, loseRound);
        EventManager.Remove(EventID.LoadLevel, loadLevel);
        EventManager.Remove(EventID.UpdateHoldingStatus, updateHoldingStatus);
        EventManager.Remove(EventID.TriggerUltimate, triggerUltimate);
        EventManager.Remove(EventID.UpdateFuryBar, updateFuryBar);
        EventManager.Remove(EventID.CoolDownSkill, coolDownSkill);
        EventManager.Remove(EventID.UpdateCoinText, updateCoinText);
        EventManager.Remove(EventID.LoadTotalEnemy, loadTotalEnemy);
        EventManager.Remove(EventID.UpdateEnemyText, updateEnemyText);
        EventManager.Remove(EventID.TriggerHoldButton, triggerHoldButton);
        EventManager.Remove(EventID.UpdatePlayerHealth, updatePlayerHealth);
    }

    // distinct EventManager
    #region EventRegister
    private void UpdateHoldingStatus(bool value) {
        holding = value;
    }

    private System.Action<object> winRound;
    private System.Action<object> loseRound;
    private System.Action<object> loadLevel;
    private System.Action<object> playerUltimate;
    private System.Action<object> triggerUltimate;
    private System.Action<object> coolDownSkill;
    private System.Action<object> loadTotalEnemy;
    private System.Action<object> updateFuryBar;
    private System.Action<object> updateCoinText;
    private System.Action<object> updateEnemyText;
    private System.Action<object> updateHoldingStatus;
    private System.Action<object> triggerHoldButton;
    private System.Action<object> updatePlayerHealth;
    #endregion

    // Sử dụng Ulti
    public void PlayerUltimate() {
        ultimateButton.SetActive(false);
        // The button is hidden at once so the ultimate can't fire twice before a later
        // TriggerUltimate(true) shows it again.
        EventManager.Trigger(EventID.PlayerUltimate, null);
    }

    // Hiện nút Ulti
    private void TriggerUltimate(bool value) {
        ultimateButton.SetActive(value);
    }

    // Hiện nút Hold
    private void TriggerHoldButton(bool value) {
        holdButton.SetActive(value);
    }

    // Thiết lập level và ảnh nhân vật đang chọn trước khi vào màn
    private void LoadLevel(GameManager gameManager) {
        // currentLevel starts at zero, so level 0 shows "Lv: 1".
        levelText.text = "Lv: " + (gameManager.currentLevel + 1).ToString();
        coinText.text = gameManager.DataCoinTotal.ToString();
        currentPlayer = gameManager.DataCharacterCurrent;

        // Thiết lập ảnh nhân vật đang chọn
        if (currentPlayer > 0) {
            playerRibbon.sprite = playerRibbons[1];
        }
        else {
            playerRibbon.sprite = playerRibbons[0];
        }
    }

    // Thiết lập số lượng quái có trong level
    private void LoadTotalEnemy(int value) {
        // Both counts start at the total; for example, 12 shows "12 / 12".
        totalEnemy = currentEnemy = value;
        totalEnemyText.text = currentEnemy.ToString() + " / " + totalEnemy.ToString();
    }

    // Cập nhật thanh nộ
    private void UpdateFuryBar(float value) {
        playerFury.value = value;
    }

    // Cập nhật số lượng quái bị diệt
    private void UpdateEnemyText(int value) {
        // The received value replaces the left number, and the right number stays the total from
        // LoadTotalEnemy.
        totalEnemyText.text = value.ToString() + " / " + totalEnemy.ToString();
    }

    // Cập nhật số Coin
    private void UpdateCoinText(int coin) {
        coinText.text = coin.ToString();
    }

    //Cập nhật thanh máu nhân vật
    private void UpdatePlayerHealth(float amount) {
        playerHealthBar.value = amount;
    }

    // Đếm lùi thời gian hồi chiêu
    private void CoolDownSkill(PlayerController playerController) {
        // Index and duration are read from the player when the event arrives. Each call overwrites
        // countDown, but a coroutine that is already running keeps going.
        countDown = CountDown(playerController.skillIndex, playerController.timeCoolDown);
        StartCoroutine(countDown);
    }

    // Chiến thắng
    private void WinRound() {
        effectFullscreen.SetActive(true);
        winDialog.SetActive(true);
    }

    // Thất bại
    private void LoseRound() {
        effectFullscreen.SetActive(true);
        loseDialog.SetActive(true);
    }

    // Tạm dừng game
    public void PauseGame() {
        pause = !pause;
        // At a time scale of 0, scaled-time waits also halt, so skill cooldowns in CountDown
        // freeze while paused.
        Time.timeScale = pause ? 0 : 1;
        pauseDialog.SetActive(pause);
    }

    // Nhân vật đánh thường
    public void PlayerComboAttack() {
        // While an obstacle is held, the attack button does nothing.
        if (!holding) { 
            EventManager.Trigger(EventID.PlayerComboAttack, null);
        }
    }

    // Nhân vật cầm chướng ngại vật
    public void PlayerHolding() {
        EventManager.Trigger(EventID.HoldingObstacle, null);
    }

    // Nhân vật dùng skill
    public void PlayerCastSkill(int value) {
        // A skill fires only when its cooldown flag is set and nothing is held.
        if (skillEnable[value] && !holding) {
            EventManager.Trigger(EventID.PlayerCastSkill, value);
        }
    }

    // Di chuyển nhân vật
    public void PlayerMovement(int direction) {
        EventManager.Trigger(EventID.PlayerMovement, direction);
    }

    // Bắn âm thanh click
    public void ClickSound() {
        // The clip goes out as the event payload for whichever listener plays sound effects.
        EventManager.Trigger(EventID.PlaySoundEffect, click);
    }

    //Giảm số đếm trên clock skill
    private IEnumerator CountDown(int skillIndex, int timeCoolDown) {
        // The skill is locked and its mask fully covered before the first wait.
        skillEnable[skillIndex] = false;
        cooldownLayerMask[skillIndex].fillAmount = 1f;

        int coolDownTimeLeft = timeCoolDown;
        while (coolDownTimeLeft > 0) {
            yield return new WaitForSeconds(1f);

            coolDownTimeLeft -= 1;
            // With a 5-second cooldown, the fill goes to 0.8, 0.6, 0.4, 0.2 and then 0, one step
            // each second. With 0 the loop is skipped, so the skill unlocks at once and the fill
            // stays at 1.
            cooldownLayerMask[skillIndex].fillAmount = (float)coolDownTimeLeft / timeCoolDown;
        }
        skillEnable[skillIndex] = true;
    }
}
