using UnityEngine;
using UnityEngine.UI;

public class HomeUI : MonoBehaviour {

    [SerializeField] private AudioClip click;
    [SerializeField] private Slider musicVolume;
    [SerializeField] private Slider soundVolume;
    [SerializeField] private GameObject quitDialog;
    [SerializeField] private GameObject settingDialog;
	
    /// <summary>
    /// AudioManager's receive delegates must already be assigned here, because Invoke on a null
    /// delegate throws.
    /// </summary>
    private void Start() {
        musicVolume.value = AudioManager.musicVolumeReceive.Invoke(); 
        soundVolume.value = AudioManager.soundVolumeReceive.Invoke();
    }
    // Thay đổi âm lượng nhạc nền & âm thanh hiệu ứng
    public void UpdateVolumeMusic() {
        EventManager.Trigger(EventID.ChangeMusicVolume, musicVolume.value);
    }
    public void UpdateVolumeSound() {
        EventManager.Trigger(EventID.ChangeSoundVolume, soundVolume.value);
    }

    // Hiện, ẩn hộp thoại thông báo Quit, Setting
    public void ShowQuitDialog(bool value) {
        quitDialog.SetActive(value);
    }
    public void ShowSettingDialog(bool value) {
        settingDialog.SetActive(value);
    }

    // Thoát game
    public void QuitGame() {
        // Application.Quit has no effect inside the editor.
        Application.Quit();
    }
    
    // bắn âm thanh cho nút bấm
    public void ClickSound() {
        EventManager.Trigger(EventID.PlaySoundEffect, click);
    }
}
